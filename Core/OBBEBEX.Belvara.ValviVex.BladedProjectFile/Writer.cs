/*
 * Writes each string as its own line, creating the file or overwriting any existing contents.
 */
using System.Collections.Generic;
using System.IO;

namespace OBBEBEX.Belvara.ValviVex.BladedProjectFile
{
	public static class Writer
	{
		public static void ToFile(string file, List<string> linesToWrite)
		{
			using (var sw = new StreamWriter(file, false))
			{
				foreach (var line in linesToWrite) sw.WriteLine(line);
			}
		}
	}
}
