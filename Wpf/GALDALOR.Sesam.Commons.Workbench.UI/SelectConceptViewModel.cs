/*
 * Dialog for picking concepts of given types below a root concept. Initialize wraps the root in a
 * ConceptViewModel and filters it, so matching descendants start checked. Concepts gathers the
 * selected ones. Submit is enabled only while at least one concept is selected. Concepts and
 * CanSubmit read Root, so Initialize must run first.
 */
using System.Collections.Generic;
using System.Linq;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
	public class SelectConceptViewModel : DialogViewModel
	{
		#region Nested Types

		private enum LocalizationKeys
		{
			[Context( "Title in the select concept dialog.", "Select concepts" )] Title,

			[Context( "toolTip description of the select concept dialog.", "Select concepts of type {0}" )]
			Header,

			[Context( "Long description in the tooltip of the select concept dialog.", "Select concepts of type {0}" )]
			Description
		}

		#endregion

		#region Properties

		public ConceptViewModel Root { get; private set; }

		/// <summary>
		/// A one-item sequence lets a tree control bind the root as its single top node; it is
		/// empty before Initialize.
		/// </summary>
		public IEnumerable<ConceptViewModel> Children
		{
			get
			{
				if ( Root != null )
					yield return Root;
			}
		}

		/// <summary>
		/// The root's own Selected flag is never set by ApplyFilter, so only descendants can appear
		/// here.
		/// </summary>
		public IEnumerable<Concept> Concepts => Root.GetConcepts();

		#endregion

		#region Constructors

		public SelectConceptViewModel(ILocalizationService localizationService, IPresentationPreferences presentationPreferences)
			: base( localizationService, presentationPreferences, true, true )
		{
			Title = this.GetLocalizedString( LocalizationKeys.Title );
			Width = 360;
			Height = 480;
			// The starting size is also the minimum, and only the height then follows the content.
			MinWidth = Width;
			MinHeight = Height;
			SizeToContent = System.Windows.SizeToContent.Height;
		}

		#endregion

		#region Methods

		public void Initialize(Concept root, IList<System.Type> conceptTypes)
		{
			Root = new ConceptViewModel( root );
			Root.ApplyFilter( conceptTypes );
		}

		protected override bool CanSubmit()
		{
			return Concepts.Any();
		}

		#endregion
	}
}
