using System.Collections.Generic;
using System.IO;

namespace GALDALOR.Sesam.Commons.PresentationCore.AddIns
{
    /// <summary>
    /// Manage all AddIns
    /// </summary>
    public class AddInManager
    {
        /// <summary>
        /// Constructor.
        /// </summary>

        public AddInManager()
        {
            this.AddIns = new List<AddInsFile>();
        }

        /// <summary>
        /// Gets all the AddIn's.
        /// </summary>

        public List<AddInsFile> AddIns { get; private set; }

        /// <summary>
        /// Searches the specified folder for AddIn definition files.
        /// </summary>

        public int Add(string folder)
        {
            // The return value is the number of files that loaded from this folder tree. Earlier
            // loads are not counted.
            var oldCount = this.AddIns.Count;

            this.SearchFolder(folder);

            return this.AddIns.Count - oldCount;
        }

        /// <summary>
        /// Loads an AddIn file
        /// </summary>
        /// <param name="file">The AddIn definition file.</param>

        public bool Load(string file)
        {
            try
            {
                var addIn = AddInsFile.Load(file);
                if (addIn != null)
                {
                    this.AddIns.Add(addIn);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Searches a folder for AddIn files.
        /// </summary>
        /// <param name="directory">The directory to search.</param>
        public void SearchFolder(string directory)
        {
            // A null, blank or missing folder is ignored quietly, so the count it adds is zero.
            var folderFound = !string.IsNullOrWhiteSpace(directory) && Directory.Exists(directory);
            if (!folderFound)
            {
                return;
            }

            // Subfolders are searched first, depth-first, so their files come before this folder's
            // own files in AddIns.
            foreach (var subfolder in Directory.GetDirectories(directory))
            {
                this.SearchFolder(subfolder);
            }

            // Only files with the .xml extension are tried, and a file that fails to load does not
            // stop the search.
            foreach (var file in Directory.GetFiles(directory, "*.xml"))
            {
                this.Load(file);
            }
        }
    }
}
