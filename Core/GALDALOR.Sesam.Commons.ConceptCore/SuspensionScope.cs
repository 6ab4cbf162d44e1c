using System;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	/// <summary>
	/// Pairs one suspend call with exactly one resume call on a single target. Suspension happens
	/// in the constructor, so the scope must be disposed or the target stays suspended.
	/// </summary>
	public class SuspensionScope<T> : IDisposable
	{
		private readonly T                                                    target;
		private readonly Action<T>                                            resumeAction;
		private          bool                                                 isDisposed;
		
		/// <summary>
		/// suspendAction may be null, in which case only resumption is managed; target and
		/// resumeAction must not be null.
		/// </summary>
		public SuspensionScope(T target, Action<T>? suspendAction, Action<T> resumeAction)
		{
			this.target = target ?? throw new ArgumentNullException(nameof(target));
			this.resumeAction = resumeAction ?? throw new ArgumentNullException(nameof(resumeAction));
			
			// Suspend immediately on construction - don't wait for using/try-finally
			suspendAction?.Invoke(target);
		}

		public void Dispose()
		{
			// Guards against double disposal so the resume action runs at most once, even if
			// Dispose is called again.
			if (!isDisposed)
			{
				// If resumeAction throws, isDisposed stays false and a later Dispose will try to
				// resume again.
				resumeAction(target);
				isDisposed = true;
			}
		}
	}

	/// <summary>
	/// Extension methods for creating suspension scopes on workspace objects
	/// </summary>
	public static class SuspensionScopeExtensions
	{
		/// <summary>
		/// Suspends validation for this object within a using scope
		/// </summary>
		/// <typeparam name="T">Type of validatable object</typeparam>
		/// <param name="target">Target object to suspend validation on</param>
		/// <returns>Disposable scope that resumes validation when disposed</returns>
		/// <example>
		/// <![CDATA[
		/// using var _ = concept.BeginValidationScope();
		/// // Modify concept without triggering validation
		/// concept.Name = "NewName";
		/// concept.Parameters.Add(newParameter);
		/// // Validation automatically resumes and validates when scope exits
		/// ]]>
		/// </example>
		public static IDisposable BeginValidationScope<T>(this T target) where T : ValidatableObject
		{
			// Validation resumes when the returned scope is disposed, so keep it in a using block.
			return SuspensionScopeFactory.ForValidation(target);
		}

		/// <summary>
		/// Suspends notifications for this list within a using scope
		/// </summary>
		/// <typeparam name="T">Type of relational objects in list</typeparam>
		/// <param name="target">Target list to suspend notifications on</param>
		/// <returns>Disposable scope that resumes notifications when disposed</returns>
		/// <example>
		/// <![CDATA[
		/// using var _ = concept.Parameters.BeginNotificationScope();
		/// // Add/remove parameters without triggering events
		/// concept.Parameters.Add(param1);
		/// concept.Parameters.Add(param2);
		/// // Single consolidated notification fires when scope exits
		/// ]]>
		/// </example>
		public static IDisposable BeginNotificationScope<T>(this RelationalList<T> target) where T : RelationalObject
		{
			// Resumption calls NotifyCollectionChanged, so one collection notification fires on
			// dispose even if nothing changed.
			return SuspensionScopeFactory.ForNotifications(target);
		}

		/// <summary>
		/// Suspends property changed notifications within a using scope
		/// </summary>
		/// <typeparam name="T">Type of workspace object</typeparam>
		/// <param name="target">Target object to suspend property notifications on</param>
		/// <returns>Disposable scope that resumes notifications when disposed</returns>
		/// <example>
		/// <![CDATA[
		/// using var _ = concept.BeginPropertyChangedScope();
		/// // Set multiple properties without triggering PropertyChanged events
		/// concept.Name = "NewName";
		/// concept.Description = "New Description";
		/// // Single consolidated notification fires when scope exits
		/// ]]>
		/// </example>
		public static IDisposable BeginPropertyChangedScope<T>(this T target) where T : WorkspaceObject
		{
			return SuspensionScopeFactory.ForPropertyChanged(target);
		}

		/// <summary>
		/// Suspends content changed notifications for all workspace objects in a list
		/// </summary>
		/// <typeparam name="T">Type of workspace objects in list</typeparam>
		/// <param name="target">Target list of workspace objects</param>
		/// <returns>Disposable scope that resumes content notifications for all items when disposed</returns>
		public static IDisposable BeginContentNotificationScope<T>(this RelationalList<T> target) where T : WorkspaceObject
		{
			// The null check must come before Create so the exception names this method's
			// argument.
			if (target == null) throw new ArgumentNullException(nameof(target));
			
			// Only items present in the list at each moment are touched; items added or removed
			// inside the scope get a resume without a suspend, or a suspend without a resume.
			return SuspensionScopeFactory.Create(target,
				t =>
				{
					// Suspend content notifications for all workspace objects in the list
					foreach (var item in t)
					{
						item.SuspendPropertyChangedNotifications();
					}
				},
				t =>
				{
					// Resume content notifications for all workspace objects in the list
					foreach (var item in t)
					{
						item.ResumePropertyChangedNotifications();
					}
				});
		}
	}
}
