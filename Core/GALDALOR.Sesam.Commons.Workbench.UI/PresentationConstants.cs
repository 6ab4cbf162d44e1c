namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// PresentationConstants contains workbench presentation constants.
    /// </summary>
    public static class PresentationConstants
    {
        /// <summary>
        /// Default screen layout file name for DockingView.
        /// </summary>
        public const string DefaultLayout = "Layouts.DefaultLayout.Actipro.xml";

        /// <summary>
        /// The maximum ShellWindow scaling factor.
        /// </summary>
        public const double MaximumShellWindowScale = 4;

        /// <summary>
        /// The minimum ShellWindow scaling factor.
        /// </summary>
        public const double MinimumShellWindowScale = 0.5;
    }
}
