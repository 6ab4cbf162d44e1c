using System;
using System.Collections.Generic;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	/// <summary>
	/// Factory class for creating specialized suspension scopes
	/// </summary>
	public static class SuspensionScopeFactory
	{
		/// <summary>
		/// Creates a suspension scope specifically for validation operations
		/// </summary>
		/// <typeparam name="T">Type of validatable object</typeparam>
		/// <param name="target">Target object to suspend validation on</param>
		/// <returns>Disposable scope that resumes validation when disposed</returns>
		public static IDisposable ForValidation<T>(T target) where T : ValidatableObject
		{
			if (target == null) throw new ArgumentNullException(nameof(target));
			
			return new SuspensionScope<T>(target,
				t => t.SuspendValidation(),
				t => t.ResumeValidation());
		}

		/// <summary>
		/// Creates a suspension scope for property changed notifications
		/// </summary>
		/// <typeparam name="T">Type of workspace object</typeparam>
		/// <param name="target">Target object to suspend property notifications on</param>
		/// <returns>Disposable scope that resumes notifications when disposed</returns>
		public static IDisposable ForPropertyChanged<T>(T target) where T : WorkspaceObject
		{
			if (target == null) throw new ArgumentNullException(nameof(target));
			
			return new SuspensionScope<T>(target,
				t => t.SuspendPropertyChangedNotifications(),
				t => t.ResumePropertyChangedNotifications());
		}

		/// <summary>
		/// Creates a suspension scope for collection notifications
		/// </summary>
		/// <typeparam name="T">Type of relational objects in collection</typeparam>
		/// <param name="target">Target list to suspend notifications on</param>
		/// <returns>Disposable scope that resumes notifications when disposed</returns>
		public static IDisposable ForNotifications<T>(RelationalList<T> target) where T : RelationalObject
		{
			// Suspending maps to SuppressNotifications and resuming maps to
			// NotifyCollectionChanged, so disposal always raises a collection change.
			return new SuspensionScope<RelationalList<T>>(target ?? throw new ArgumentNullException(nameof(target)),
				t => t.SuppressNotifications(),
				t => t.NotifyCollectionChanged());
		}

		/// <summary>
		/// Creates a generic suspension scope with custom actions
		/// </summary>
		/// <typeparam name="T">Type of target object</typeparam>
		/// <param name="target">Target object to suspend</param>
		/// <param name="suspendAction">Action to execute on suspension</param>
		/// <param name="resumeAction">Action to execute on resumption</param>
		/// <returns>Disposable scope that resumes when disposed</returns>
		public static IDisposable Create<T>(T target, Action<T> suspendAction, Action<T> resumeAction) where T : class
		{
			// Unlike the SuspensionScope constructor, this requires a non-null suspendAction, so
			// callers always get a real suspend.
			if (target == null) throw new ArgumentNullException(nameof(target));
			if (suspendAction == null) throw new ArgumentNullException(nameof(suspendAction));
			if (resumeAction == null) throw new ArgumentNullException(nameof(resumeAction));
			
			return new SuspensionScope<T>(target, suspendAction, resumeAction);
		}

		/// <summary>
		/// Creates a composite suspension scope that manages multiple scopes
		/// </summary>
		/// <param name="scopes">Scopes to manage as a group</param>
		/// <returns>Disposable scope that disposes all provided scopes</returns>
		public static IDisposable Composite(params IDisposable[] scopes)
		{
			// The array is kept by reference, so changing it after this call changes which scopes
			// get disposed.
			return new CompositeSuspensionScope(scopes);
		}

		/// <summary>
		/// Composite scope that manages multiple disposable scopes as one
		/// </summary>
		private class CompositeSuspensionScope : IDisposable
		{
			private readonly IEnumerable<IDisposable> scopes;
			private          bool                      isDisposed;

			public CompositeSuspensionScope(IEnumerable<IDisposable> scopes)
			{
				this.scopes = scopes ?? throw new ArgumentNullException(nameof(scopes));
			}

			public void Dispose()
			{
				if (!isDisposed)
				{
					foreach (var scope in scopes)
					{
						// If one scope throws, the ones after it are not disposed and isDisposed
						// stays false.
						scope.Dispose();
					}
					isDisposed = true;
				}
			}
		}
	}
}
