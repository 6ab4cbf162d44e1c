/*
 * A workspace concept that can export itself as a template and accept dropped files.
 * ExportAsTemplate shows a save dialog that starts in the user templates folder and passes the
 * chosen path to the workspace service. A drop maps the file extension to a concept type through
 * the workspace service and picks the first descendant composite that accepts that type. It
 * creates the concept there inside an undo transaction and passes the file to the concept if it
 * implements IDropFileHandler.
 */
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using System;
using System.IO;
using System.Linq;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	/// <summary>
	/// Class representing the workspace
	/// </summary>
	public class Workspace : WorkspaceBase
	{
		private enum LocalizationKeys
		{
			ExportAsTemplate,
			ExportTemplateFilter,
			DropFileNotSupported,
			DropTargetError
		}


		static Workspace()
		{
			// The static constructor runs once, before Workspace is first used, and registers the
			// export action with a condition that is always true.
			ConceptAction.Register<Workspace>(LocalizationKeys.ExportAsTemplate, x => x.ExportAsTemplate(), x => true, true);
		}


		public Workspace()
		{
		}


		public Workspace(CompositeConcept parent, string name) : base(parent, name)
		{
		}


		public override void ExportAsTemplate()
		{
			string defaultExtension = ApplicationConstants.TemplateExtension;

			var dlg = SaveFileDialogService;
			// Clearing FileName means the dialog opens with no suggested name.
			dlg.FileName = string.Empty;
			dlg.DefaultExtension = defaultExtension;
			dlg.Filter = this.FormatLocalizedString(LocalizationKeys.ExportTemplateFilter, defaultExtension);
			dlg.InitialDirectory = GetPreferencesService().Get<string>(PreferenceKeys.UserTemplatesFolder, string.Empty);
			// A configured folder that doesn't exist yet is created, so the dialog can open in it.
			if (!string.IsNullOrEmpty(dlg.InitialDirectory) && !Directory.Exists(dlg.InitialDirectory))
			{
				Directory.CreateDirectory(dlg.InitialDirectory);
			}
			// ShowDialog returns a nullable bool, so only an explicit true saves; false or null
			// does nothing.
			if (dlg.ShowDialog() == true)
			{
				GetWorkspaceService().SaveTemplate(dlg.FileName);
			}
		}


		/// <summary>
		/// Only the extension decides, and the file is not opened: "a.b.xyz" is checked as ".xyz".
		/// </summary>
		public override bool CanDropFile(string filename)
		{
			var workspaceService = GetWorkspaceService();
			string fileExtension = Path.GetExtension(filename);

			var type = workspaceService.GetDropConceptType(fileExtension);
			return type != null;
		}


		public override void DropFile(string droppedFilename)
		{
			var workspaceService = GetWorkspaceService();
			var fileExtension = Path.GetExtension(droppedFilename);

			var conceptType = workspaceService.GetDropConceptType(fileExtension);
			if (conceptType == null)
			{
				this.TraceLocalizedLine(LocalizationKeys.DropFileNotSupported, droppedFilename);
				return;
			}

			// Only the first accepting composite is used, in the order GetDescendants returns
			// them.
			var folder = GetDefaultFolders(conceptType).FirstOrDefault();
			if (folder == null)
			{
				this.TraceLocalizedLine(LocalizationKeys.DropTargetError, "No valid parent found", droppedFilename);
				return;
			}

			var conceptName = Path.GetFileNameWithoutExtension(droppedFilename);
			// The extension is upper-cased for the handler, so "a.dat" arrives as ".DAT".
			var extension = Path.GetExtension(droppedFilename).ToUpperInvariant();

			// If creating or handling throws, the scope is disposed without Complete having been
			// called.
			using (var transactionScope = new UndoTransactionScope(GetUndoRedoService()))
			{
				var concept = workspaceService.CreateConcept(conceptType, folder, conceptName);
				HandleFileDrop(concept, droppedFilename, extension);
				transactionScope.Complete();
			}
		}


		/// <summary>
		/// Concepts that don't implement IDropFileHandler are still created but get no file.
		/// </summary>
		private static void HandleFileDrop(IConcept concept, string fileName, string fileExtension)
		{
			(concept as IDropFileHandler)?.HandleFileDrop(fileName, fileExtension);
		}


		/// <summary>
		/// Returns every descendant composite that can add childType, or an empty array if none
		/// can.
		/// </summary>
		Concept[] GetDefaultFolders(Type childType)
		{
			return this.GetDescendants()
				.OfType<Concept>()
				.Where(c => c is CompositeConcept compositeConcept && compositeConcept.CanAdd(childType))
				.ToArray();
		}

	}
}
