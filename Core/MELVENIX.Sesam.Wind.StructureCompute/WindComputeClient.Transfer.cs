using MELVENIX.One.Compute.Core.DataTransfer;

namespace MELVENIX.Sesam.Wind.StructureCompute
{
	public partial class WindComputeClient
	{
		/// <summary>
		/// The path of a transferred file's source blob (its URI without the query, which holds the access signature).
		/// </summary>
		private static string GetUriAbsolutePath(DataTransferEventArgs e)
		{
			return e.Source is System.Uri uri ? uri.AbsolutePath : e.Source?.ToString();
		}
	}
}
