/*
 * Pairs an IJournalService's BeginSuspend call at construction with its EndSuspend call on
 * Dispose, so a using block over Suspend() brackets its body; a null service turns both calls into
 * no-ops.
 */
using System;

namespace GALDALOR.Commons.ModelCore
{
    public static class JournalServiceExtensions
    {
        public static JournalSuspensionScope Suspend(this IJournalService journalService)
        {
            return new JournalSuspensionScope(journalService);
        }
    }

    public class JournalSuspensionScope : IDisposable
    {
        private readonly IJournalService journalService;

        public JournalSuspensionScope(IJournalService journalService)
        {
            this.journalService = journalService;
            // Suspension begins here in the constructor, so create the scope at the start of the
            // region it should cover and dispose it once at the end.
            journalService?.BeginSuspend();
        }

        public void Dispose()
        {
            journalService?.EndSuspend();
        }
    }
}
