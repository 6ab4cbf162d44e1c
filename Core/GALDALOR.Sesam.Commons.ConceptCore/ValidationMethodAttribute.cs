/*
 * Validates a property by calling a method, named by MethodName, on the object being validated,
 * and returns that method's ValidationResult. IsValid resolves the method through reflection on
 * first use and caches it together with the object type. It resolves again whenever the object
 * type differs from the cached one. Resolve requires a ValidationResult return type and a string
 * first parameter.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

[AttributeUsage(AttributeTargets.Property)]
public class ValidationMethodAttribute(string methodName) : LocalizedValidationAttribute
{
	/// <summary>
	/// Holds one resolution, for the last object type seen, so alternating between two types
	/// re-resolves on each switch; volatile so every thread reads the latest stored reference.
	/// </summary>
	private volatile ResolvedMethod? resolvedMethod;

	public string MethodName { get; } = methodName;

	protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
	{
		var cached = resolvedMethod;
		if (cached == null || cached.ObjectType != validationContext.ObjectType)
		{
			cached = Resolve(validationContext);
			resolvedMethod = cached;
		}

		// A method with two parameters gets the member name and then the value. Otherwise it gets
		// only the member name, the string that Resolve requires as the first parameter.
		if (cached.ParameterCount == 2)
		{
			return (cached.Method.Invoke(validationContext.ObjectInstance, [validationContext.MemberName, value]) as ValidationResult)!;
		}
		return (cached.Method.Invoke(validationContext.ObjectInstance, [validationContext.MemberName]) as ValidationResult)!;
	}

	private ResolvedMethod Resolve(ValidationContext validationContext)
	{
		var objectType = validationContext.ObjectType;

		// Both public and non-public instance methods are searched; Type.GetMethod throws
		// AmbiguousMatchException when several overloads share the name.
		var method = objectType.GetMethod(MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (method == null)
		{
			throw new InvalidOperationException($"Validation method not found: {objectType}.{MethodName}");
		}

		if (method.ReturnType != typeof(ValidationResult))
		{
			throw new InvalidOperationException($"{objectType}.{MethodName} should return a ValidationResult.");
		}

		var parameters = method.GetParameters();
		if (parameters.Length == 0 || parameters[0].ParameterType != typeof(string))
		{
			throw new InvalidOperationException($"The first parameter of {objectType}.{MethodName} should be a string.");
		}

		return new ResolvedMethod(method, objectType, parameters.Length);
	}

	private sealed class ResolvedMethod(MethodInfo method, Type objectType, int parameterCount)
	{
		public Type ObjectType { get; } = objectType;

		public MethodInfo Method { get; } = method;

		public int ParameterCount { get; } = parameterCount;
	}
}
