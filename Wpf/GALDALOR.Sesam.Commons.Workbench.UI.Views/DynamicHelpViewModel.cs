/*
 * Provides a help panel that shows an HTML help page and a full-text search over the help files of
 * the current culture. Selection messages switch the shown page to the help file named after the
 * selected concept's type, or back to the index page when nothing is selected. Every change of
 * SearchString reruns Search, which reads each HTML file in the culture's help folder, scores it
 * and fills SearchResults in descending score order. Opening the index or a result page sets
 * Source and clears SearchResults, so the hit list goes away once a page is chosen.
 */
using MELVENIX.Sesam.Telemetry.Logger.Interfaces;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
	public class DynamicHelpViewModel : ToolViewModel
	{
		#region Fields
		private readonly IHelpService helpService;
		private readonly IDispatcherService dispatcherService;
		private string searchHeader;
		private string searchString;
		private string source;
		#endregion

		#region Constructors
		public DynamicHelpViewModel(ILocalizationService localizationService, IEventAggregator eventAggregator, IHelpService helpService, IDispatcherService dispatcherService) : base(localizationService)
		{
			this.helpService = helpService;
			this.dispatcherService = dispatcherService;
			eventAggregator?.Subscribe<SelectionChangedMessage>(HandleSelectionChanged);

			// Create toolbar.
			Title = this.GetLocalizedString(LocalizationKeys.Title);
			// ToolBar must exist before UpdateToolBar runs, and SearchResults before OpenIndex,
			// which clears it; calling either method earlier would throw a null reference.
			ToolBar = new ToolBarViewModel(this, this, null);

			SearchResults = new ObservableCollection<SearchResult>();

			UpdateToolBar();
			OpenIndex();
		}
		#endregion

		#region Properties
		public string SearchHeader
		{
			get
			{
				return searchHeader;
			}
			set
			{
				SetValue(ref searchHeader, value);
			}
		}

		public string SearchLabel => this.GetLocalizedString(LocalizationKeys.Search);

		public ObservableCollection<SearchResult> SearchResults { get; private set; }

		public string SearchString
		{
			get
			{
				return searchString;
			}
			set
			{
				// Search reruns only when SetValue reports a change, so assigning the same text
				// does nothing; each real change, even one keystroke, rereads every help file.
				if(SetValue(ref searchString, value))
				{
					OnSearchStringChanged();
				}
			}
		}

		public string Source
		{
			get
			{
				return source;
			}
			set
			{
				SetValue(ref source, value);
			}
		}

		public ToolBarViewModel ToolBar { get; private set; }
		#endregion

		#region Methods
		/// <summary>
		/// Earlier hits are cleared first, so an empty SearchString leaves an empty list and keeps
		/// the previous header. The folder searched is Help\&lt;culture&gt; under the executable
		/// directory; a missing folder also yields no hits.
		/// </summary>
		public void Search()
		{
			this.SearchResults.Clear();
			if(string.IsNullOrEmpty(this.SearchString))
			{
				return;
			}

			// Show the header
			this.SearchHeader = this.FormatLocalizedString(LocalizationKeys.SearchHeader, this.SearchString);

			var path = Path.Combine(ApplicationUtilities.GetExecutableDirectory(), "Help\\" + this.LocalizationService.CurrentCulture);
			if(!Directory.Exists(path))
			{
				return;
			}

			var files = Directory.GetFiles(path, "*.html");
			// Title and meta patterns need the whole tag on one line, since '.' does not match a
			// newline and Multiline only changes ^ and $. The paragraph pattern stops at the first
			// </p> or at the end of the line, whichever comes first, and tagsRegex then strips any
			// markup left inside that text.
			var titleRegex = new Regex("<title>(.*)</title>", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Multiline);
			var descriptionRegex = new Regex(@"<meta.*?name=""description"".*?content=""(.*?)"".*?/>", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Multiline);
			var keywordsRegex = new Regex(@"<meta.*?name=""keywords"".*?content=""(.*?)"".*?/>", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Multiline);
			var paraRegex = new Regex(@"<p>(.*?)(?:$|</p>)", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Multiline);
			var tagsRegex = new Regex("<.*?>", RegexOptions.Compiled);
			var results = new List<SearchResult>();
			foreach(var file in files)
			{
				if(Path.GetFileNameWithoutExtension(file) == "Index") // Do not search the Index file.
				{
					continue;
				}

				var content = File.ReadAllText(file);
				var title = string.Empty;
				var description = string.Empty;
				var keywords = string.Empty;

				// Lookup title
				var titleMatch = titleRegex.Match(content);
				if(titleMatch.Success)
				{
					title = titleMatch.Groups[1].Value;
				}
				// Lookup and decription.
				var descriptionMatch = descriptionRegex.Match(content);
				if(descriptionMatch.Success)
				{
					description = descriptionMatch.Groups[1].Value;
				}
				// Lookup keywords.
				var keywordsMatch = keywordsRegex.Match(content);
				if(keywordsMatch.Success)
				{
					keywords = keywordsMatch.Groups[1].Value;
				}

				// Try to create title from filename if it's not defined by the HTML document.
				if(string.IsNullOrWhiteSpace(title))
				{
					title = Path.GetFileNameWithoutExtension(file);
				}

				// Unless there is defined a description, try to create a description from the first paragraph.
				if(string.IsNullOrWhiteSpace(description))
				{
					var paraMatch = paraRegex.Match(content);
					if(paraMatch.Success)
					{
						var para = paraMatch.Groups[1].Value;
						description = tagsRegex.Replace(para, string.Empty);
					}
				}

				// Weights favour the fields: a file whose content holds the term 3 times, its
				// title once, its description never and its keywords once scores 3 + 10 + 0 + 5 =
				// 18. Title and meta text also sit inside the content, so they are counted there
				// as well. Files scoring 0 are dropped.
				var score = 0.0;
				score += this.GetSearchScore(content, this.SearchString);
				score += this.GetSearchScore(title, this.SearchString) * 10.0;
				score += this.GetSearchScore(description, this.SearchString) * 5.0;
				score += this.GetSearchScore(keywords, this.SearchString) * 5.0;

				if(score > 0.0)
				{
					// Copied into a local that the command's lambda captures, so each result opens
					// its own file path.
					var url = file;
					results.Add(new SearchResult()
					{
						Text = title,
						Description = description,
						Score = score,
						Command = new DelegateCommand(() => this.OpenPage(url))
					});
				}
			}

			// Add search results.
			foreach(var result in results.OrderByDescending(r => r.Score))
			{
				this.SearchResults.Add(result);
			}
		}

		/// <summary>
		/// Counts non-overlapping, case-insensitive occurrences by restarting the search after each
		/// hit: "aa" in "aaaa" counts 2. substring must be non-empty or index never advances;
		/// Search only calls this with a non-empty SearchString. Null text is rejected.
		/// </summary>
		private double GetSearchScore(string text, string substring)
		{
			if(text == null)
			{
				throw new ArgumentNullException("text");
			}

			double numberOfTimes = 0;
			int index = 0;
			while((index = text.IndexOf(substring, index, StringComparison.InvariantCultureIgnoreCase)) != -1)
			{
				index += substring.Length;
				numberOfTimes++;
			}

			return numberOfTimes;
		}

		private void HandleSelectionChanged(SelectionChangedMessage msg)
		{
			// The update is run through the dispatcher service rather than on the message's
			// calling thread. Only the first selected concept is used, so a multi-selection shows
			// the help page of its first element.
			this.dispatcherService.Invoke(() =>
			{
				var concept = msg.GetSelectedConcepts().FirstOrDefault();

				// Is there selected a single concept?
				if(concept != null)
				{
					// Yes, show the apropriate html help.
					this.Source = helpService.GetHelpFile(concept.GetType().Name);
				}
				else
				{
					// No, show the index file.
					this.OpenIndex();
				}
			});
		}

		private void OnSearchStringChanged()
		{
			this.Search();
		}

		private void OpenIndex()
		{
			this.Source = helpService.GetHelpFile("Index");
			this.SearchResults.Clear();
		}

		private void OpenPage(string url)
		{
			this.Source = url;
			this.SearchResults.Clear();
		}

		private void UpdateToolBar()
		{
			this.ToolBar.Items.Clear();

			// Adds a single button whose action is OpenIndex, using the HelpIndex keys for its
			// label and the description key for its tooltip text.
			this.ToolBar.AddButton(LocalizationKeys.HelpIndex, this.OpenIndex, null, Key.None, ModifierKeys.None, LocalizationKeys.HelpIndex, LocalizationKeys.HelpIndexDescription, true, null);
		}
		#endregion

		#region Types
		private enum LocalizationKeys
		{
			HelpIndex,
			HelpIndexDescription,
			Search,
			SearchHeader,
			Title
		}
		#endregion
	}

	/// <summary>
	/// Holds one hit: the shown title and description, the score used for ordering, and a command
	/// that opens the matching file.
	/// </summary>
	public class SearchResult
	{
		public ICommand Command { get; set; }

		public string Description { get; set; }

		public double Score { get; set; }

		public string Text { get; set; }
	}
}
