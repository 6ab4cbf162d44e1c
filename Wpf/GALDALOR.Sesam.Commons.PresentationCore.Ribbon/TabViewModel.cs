/*
 * A ribbon tab identified by an id, whose groups live in a collection created empty in the
 * constructor.
 */
using System.Collections.ObjectModel;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.PresentationCore.Ribbon
{
    public class TabViewModel : ButtonBaseViewModel
    {
        public TabViewModel(string id)
            : base(id)
        {
            this.Groups = new ObservableCollection<GroupViewModel>();
        }

        public ObservableCollection<GroupViewModel> Groups { get; private set; }
    }
}
