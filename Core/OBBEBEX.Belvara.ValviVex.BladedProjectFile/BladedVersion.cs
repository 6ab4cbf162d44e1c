/*
 * Enumerates three named version values, each spelling a version number with underscores.
 */
namespace OBBEBEX.Belvara.ValviVex.BladedProjectFile
{
	public enum BladedVersion
	{
		V4_7_0_0,
		V4_12_0_2,
		V4_13_0_2
	}
}
