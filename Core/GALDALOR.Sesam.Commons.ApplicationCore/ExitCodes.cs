/*
 * Process exit codes; 1 marks an exit caused by an invalid licence.
 */
namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public static class ExitCodes {
        public const int InvalidLicence = 1;
    }
}
