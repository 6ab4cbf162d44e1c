/*
 * Resolves a help file name against the executable's directory and, if that file exists, opens it
 * through the process service's browser launcher. A missing file gives null from GetHelpFile, and
 * OpenHelp then opens nothing.
 */
using System.IO;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
	public class LocalHelpService : IHelpService
	{
		private readonly ILocalizationService localizationService;
		private readonly IProcessService processService;

		public LocalHelpService(ILocalizationService localizationService, IProcessService processService)
		{
			this.localizationService = localizationService;
			this.processService = processService;
		}

		public void OpenHelp(string name)
		{
			string helpFile = GetHelpFile(name);
			if (helpFile != null)
				processService.OpenBrowser(helpFile);
		}

		public string GetHelpFile(string name)
		{
			// If name is an absolute path, Path.Combine returns it unchanged and the executable
			// directory is ignored.
			string helpFile = Path.Combine(ApplicationUtilities.GetExecutableDirectory(), name);
			if (!File.Exists(helpFile))
			{
				return null;
			}

			return helpFile;
		}
	}
}
