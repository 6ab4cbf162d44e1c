namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    /// This class defines the structure of a list of
    /// ConceptViewModels
    /// </summary>
    public class ConceptViewModelCollection
        : System.Collections.ObjectModel.ObservableCollection<ConceptViewModel>
    {
    }
}
