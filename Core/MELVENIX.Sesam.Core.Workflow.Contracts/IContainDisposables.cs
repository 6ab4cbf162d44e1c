using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Workflow.Contracts;

/// <summary>
/// Interface to be implemented by products that may have disposable objects.
/// </summary>
public interface IContainDisposables
{
    /// <summary>
    /// Gets disposable objects.
    /// </summary>
    /// <returns>IEnumerable disposables.</returns>
    IEnumerable<IDisposable> GetDisposables();
}
