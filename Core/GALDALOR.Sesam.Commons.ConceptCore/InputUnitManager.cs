/*
 * Finds input unit files with the .iux extension in up to three folders, in this order: InputUnits
 * beside the executable (only while the ShowStandardInputUnits preference, default true, is on),
 * then the user input units folder, then the shared folder from preferences. GetAllInputUnitFiles
 * collects the top-level files of each folder that exists. GetDefaultInputUnitFile picks the first
 * of them named "Metric (m, kg)".
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GALDALOR.Sesam.Commons.ConceptCore
{

	public class InputUnitManager : IInputUnitManager
	{
		private readonly IPreferencesService preferencesService;
		private readonly IApplicationConstants applicationConstants;


		public InputUnitManager(IPreferencesService preferencesService, IApplicationConstants applicationConstants)
		{
			this.preferencesService = preferencesService;
			this.applicationConstants = applicationConstants;
		}

	
		public string GetDefaultInputUnitFile()
		{
			// The name comparison is exact and case-sensitive, and folder order decides ties, so a
			// standard copy wins over a user copy. Returns null if nothing matches.
			return
				GetAllInputUnitFiles()
					.FirstOrDefault(file => Path.GetFileNameWithoutExtension(file)?.Equals("Metric (m, kg)") ?? false);
		}


		public IEnumerable<string> GetAllInputUnitFiles()
		{
			var allInputUnitFiles = new List<string>();


			// Folders that don't exist are skipped, and subfolders are not searched.
			GetInputUnitFolders()
				.Where(Directory.Exists)
				.ForEach(folder => allInputUnitFiles.AddRange(Directory.GetFiles(folder, $"*{".iux"}").Where(x => x != null)));


			return allInputUnitFiles;
		}


		/// <summary>
		/// A lazy iterator: the preferences are read again each time the result is enumerated.
		/// </summary>
		private IEnumerable<string> GetInputUnitFolders()
		{
			if (preferencesService.Get(PreferenceKeys.ShowStandardInputUnits, true))
			{
				var executableDirectory = ApplicationUtilities.GetExecutableDirectory();

				yield return Path.Combine(executableDirectory, "InputUnits");
			}

			// A null or empty user folder setting yields nothing.
			var userTemplateFolder = preferencesService.GetUserFolder(PreferenceKeys.UserInputUnitsFolder, applicationConstants.UserFolder, "InputUnits");
			if (!string.IsNullOrEmpty(userTemplateFolder))
			{
				yield return userTemplateFolder;
			}

			var sharedInputUnitsFolder = preferencesService.Get<string>(PreferenceKeys.SharedInputUnitsFolder);
			if (!string.IsNullOrEmpty(sharedInputUnitsFolder))
			{
				yield return sharedInputUnitsFolder;
			}
		}

	}
}
