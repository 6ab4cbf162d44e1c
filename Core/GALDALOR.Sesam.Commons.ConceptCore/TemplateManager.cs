/*
 * Locates template files across up to four folders, in this order: Templates beside the
 * executable, which is always yielded, then the user templates folder, the shared templates folder
 * and the workspace folder from preferences. Unset preferences are skipped. GetAllTemplates
 * searches every existing folder recursively. GetTemplateFilePath checks only the top-level files
 * of each folder and returns the full path of the first match in folder order. GetDefaultTemplate
 * prefers a preference value over the "Default" template, and GetEmptyTemplate looks up "Empty".
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	public class TemplateManager : ITemplateManager
	{
		private readonly IPreferencesService preferencesService;
		private readonly IApplicationConstants applicationConstants;
		private readonly IApplicationPreferences applicationPreferences;

		public TemplateManager(IPreferencesService preferencesService, IApplicationConstants applicationConstants, IApplicationPreferences applicationPreferences)
		{
			this.preferencesService = preferencesService;
			this.applicationConstants = applicationConstants;
			this.applicationPreferences = applicationPreferences;
		}

		/// <summary>
		/// A lazy iterator: the preferences are read again on each enumeration, so a setting
		/// changed later shows up on the next call.
		/// </summary>
		public IEnumerable<string> GetTemplateFolders()
		{
			var executableDirectory = ApplicationUtilities.GetExecutableDirectory();
			yield return Path.Combine(executableDirectory, "Templates");


			var userTemplateFolder = preferencesService.GetUserFolder(PreferenceKeys.UserTemplatesFolder, applicationConstants.UserFolder, "Templates");
			if (!string.IsNullOrEmpty(userTemplateFolder))
			{
				yield return userTemplateFolder;
			}

			var sharedTemplatesFolder = preferencesService.Get<string>(PreferenceKeys.SharedTemplatesFolder);
			if (!string.IsNullOrEmpty(sharedTemplatesFolder))
			{
				yield return sharedTemplatesFolder;
			}

			var workspaceFolder = preferencesService.Get<string>(PreferenceKeys.WorkspaceFolder);
			if (!string.IsNullOrEmpty(workspaceFolder))
			{
				yield return workspaceFolder;
			}
		}


		public string GetDefaultTemplate()
		{
			var preferenceDefaultTemplate = preferencesService.Get<string>(PreferenceKeys.DefaultTemplate);
			// Only null falls through to the "Default" search. An empty-string preference is
			// returned as it is.
			if (preferenceDefaultTemplate != null)
			{
				return preferenceDefaultTemplate;
			}
			return GetTemplateFilePath("Default");
		}


		public IEnumerable<string> GetAllTemplates()
		{
			var allTemplates = new List<string>();
			foreach (var folder in GetTemplateFolders().Where(Directory.Exists))
			{
				// Subfolders are included here, unlike the lookup in GetTemplateFilePath.
				allTemplates.AddRange(Directory.GetFiles(folder, $"*{applicationConstants.TemplateExtension}", SearchOption.AllDirectories).Where(x => x != null));
			}
			return allTemplates;
		}


		public string GetEmptyTemplate()
		{
			return GetTemplateFilePath("Empty");
		}


		public string GetTemplateFilePath(string templateName)
		{
			foreach (var folder in GetTemplateFolders())
			{
				var folderInfo = new DirectoryInfo(folder);
				if (folderInfo.Exists)
				{
					// Name and extension are matched case-insensitively, so "Default" also finds
					// "DEFAULT" followed by the extension in any case.
					var templateFile = folderInfo.EnumerateFiles().FirstOrDefault(f => f.Name.Equals(templateName + applicationConstants.TemplateExtension, System.StringComparison.OrdinalIgnoreCase));

					if (templateFile != null)
						return templateFile.FullName;
				}
			}
			// An empty string, not null, signals that no folder held the template.
			return string.Empty;
		}


	}
}
