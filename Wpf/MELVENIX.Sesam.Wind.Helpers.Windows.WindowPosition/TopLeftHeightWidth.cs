/*
 * Clamps a window's position and size so it stays within the virtual screen's extent, measured
 * from zero.
 */
namespace MELVENIX.Sesam.Wind.Helpers.Windows.WindowPosition
{
    public static class TopLeftHeightWidth
    {
        /// <summary>
        /// E.g. top 900, height 300, screen 1080: 1200 overflows, so 780 is returned; a window
        /// taller than the screen gets 0 so its top edge stays visible.
        /// </summary>
        public static double SnapMainWindowTopValueInsideWindow(double desiredTop, double windowHeight,
            double virtualScreenHeight)
        {
            if (desiredTop < 0)
                return 0;

            if (desiredTop + windowHeight <= virtualScreenHeight)
                return desiredTop;

            if ((virtualScreenHeight - windowHeight) < 0)
                return 0;

            return (virtualScreenHeight - windowHeight);
        }

        /// <summary>
        /// Same rule for the horizontal axis, but the screen width is the second argument and the
        /// window width the third.
        /// </summary>
        public static double SnapMainWindowLeftValueInsideWindow(double desiredLeft, double virtualScreenWidth,
            double windowWidth)
        {
            if (desiredLeft < 0)
                return 0;

            if (desiredLeft + windowWidth <= virtualScreenWidth)
                return desiredLeft;

            if ((virtualScreenWidth - windowWidth) < 0)
                return 0;

            return (virtualScreenWidth - windowWidth);
        }

        /// <summary>
        /// Returns the smaller of the two, so a saved size larger than the screen shrinks to fit.
        /// </summary>
        public static double GetMainWindowHeightValue(double mainWindowSizeHeight, double virtualScreenHeight)
        {
            if (mainWindowSizeHeight <= virtualScreenHeight)
            {
                return mainWindowSizeHeight;
            }

            return virtualScreenHeight;
        }

        public static double GetMainWindowWidthValue(double mainWindowSizeWidth, double virtualScreenWidth)
        {
            if (mainWindowSizeWidth <= virtualScreenWidth)
            {
                return mainWindowSizeWidth;
            }

            return virtualScreenWidth;
        }
    }
}
