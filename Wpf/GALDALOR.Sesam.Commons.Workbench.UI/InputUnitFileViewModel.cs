/*
 * File-item view model that adds nothing to its base constructor.
 */
using System.Diagnostics.CodeAnalysis;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
	public class InputUnitFileViewModel : FileItemViewModel
	{
		public InputUnitFileViewModel(string filePath)
			: base(filePath)
		{
		}
	}
}
