/*
 * Holds one status feed entry; ToString shows the title followed by the date as day, abbreviated
 * month and four-digit year in parentheses.
 */
using System;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    public class StatusListItem
    {
        public string Description { get; set; }

        public string Link { get; set; }

        public DateTime Time { get; set; }

        public string Title { get; set; }

        public override string ToString()
        {
            return $"{Title} ({Time:dd MMM yyyy})";
        }
    }
}
