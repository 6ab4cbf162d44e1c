/*
 * Loads an RSS status feed from the preferred feed address on a background task started by the
 * constructor, turns each dated item into a StatusListItem with a cleaned title and description,
 * and publishes them newest first through Items. Items stays null until the download finishes and
 * remains null if it fails or the feed has no item nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    public class StatusListViewModel : ToolViewModel
    {
        private IList<StatusListItem> items;

        public StatusListViewModel(ILocalizationService localizationService, IPresentationPreferences presentationPreferences)
            : base(localizationService)
        {
            Title = this.GetLocalizedString(LocalizationKeys.Title);
            // Fire-and-forget: the constructor returns before the feed is read, and bindings learn
            // of the result through the Items change notification.
            DownloadAsync(presentationPreferences.StatusListFeedUri);
        }

        public IList<StatusListItem> Items
        {
            get
            {
                return items;
            }

            set
            {
                items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// Only WebException is caught and traced; any other exception, such as an unparsable date,
        /// ends the task before Items is set.
        /// </summary>
        private void Download(string url)
        {
            try
            {
                using (var reader = new XmlTextReader(url))
                {
                    reader.DtdProcessing = DtdProcessing.Ignore;
                    var d = new XmlDocument();
                    d.Load(reader);
                    XmlNodeList nodes = d.SelectNodes("/rss/channel/item");
                    if (nodes == null)
                    {
                        return;
                    }

                    var itemsList = new List<StatusListItem>();
                    foreach (XmlNode node in nodes)
                    {
                        XmlNode pubDateNode = node.SelectSingleNode("pubDate");
                        XmlNode titleNode = node.SelectSingleNode("title");
                        XmlNode descriptionNode = node.SelectSingleNode("description");
                        if (pubDateNode != null)
                        {
                            // Items without a pubDate are skipped; the date is parsed with the
                            // current culture.
                            DateTime time = DateTime.Parse(pubDateNode.InnerText);
                            string title = titleNode != null ? titleNode.InnerText : string.Empty;
                            string description = descriptionNode != null ? descriptionNode.InnerText : string.Empty;
                            string applicationName = ApplicationUtilities.GetApplicationName();
                            // Example: with application name App, the title "App: Service:
                            // Restored" loses "App: " and then everything up to the first ": ",
                            // leaving "Restored"; a ": " at position zero is not stripped.
                            title = title.Replace(applicationName + ": ", string.Empty).Trim();
                            int pos = title.IndexOf(": ", StringComparison.InvariantCulture);
                            if (pos > 0)
                            {
                                title = title.Substring(pos + 2);
                            }

                            // The order matters: bullet breaks are kept as new lines first and
                            // double breaks become paragraph breaks before any remaining single
                            // break turns into a space, which would otherwise split double breaks
                            // into two spaces.
                            description = description.Replace("\r\n", string.Empty);
                            description = description.Replace("<br />- ", "\n- ").Trim();
                            description = description.Replace("<br /><br />", "\n\n").Trim();
                            description = description.Replace("<br />", " ").Trim();
                            itemsList.Add(new StatusListItem { Description = description, Time = time, Title = title });
                        }
                    }

                    // Assigned from the worker thread, after sorting with the newest item first.
                    Items = itemsList.OrderByDescending((StatusListItem item) => item.Time).ToList();
                }
            }
            catch (WebException e)
            {
                this.TraceLocalizedLine(LocalizationKeys.DownloadFailed, e.Message);
            }
        }

        private void DownloadAsync(string uri)
        {
            // Runs Download on a thread-pool thread; the returned task is not awaited.
            Task.Factory.StartNew(() => Download(uri));
        }

        private enum LocalizationKeys
        {
            Title,

            DownloadFailed
        }
    }
}
