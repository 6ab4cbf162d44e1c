/*
 * Display settings for the output font and the status list addresses, plus a shell window scale
 * that can be set.
 */
namespace GALDALOR.Sesam.Commons.PresentationCore
{
    public interface IPresentationPreferences
    {
        string OutputViewFontFamily { get; }

        double OutputViewFontSize { get; }

        double ShellWindowScale { get; set; }

        string StatusListFeedUri { get; }

        string StatusListUri { get; }
    }
}
