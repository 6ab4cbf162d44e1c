/*
 * Disposable host for a code-check service that callers start on demand through EnsureStarted.
 */
using System;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Utilities.CodeCheckGrpcAPI
{
    public interface ICodeCheckServiceHost : IDisposable
    {
        void EnsureStarted();
    }
}
