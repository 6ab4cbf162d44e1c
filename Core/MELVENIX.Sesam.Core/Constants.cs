/*
 * Process exit codes: zero for success and a distinct negative value for each failure kind.
 */
namespace MELVENIX.Sesam.Core
{
    public static class Constants
    {
        public static class ExitCodes
        {
            public const int Success = 0;
            public const int UnhandledException = -1;
            public const int ScoreErrorExit = -100;
            public const int InvalidLicense = -200;
        }
    }
}
