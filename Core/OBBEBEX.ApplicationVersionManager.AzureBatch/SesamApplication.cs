/*
 * Holds an application's name, its exe path relative to the install directory, and its
 * sub-applications.
 */
using System.Collections.Generic;

namespace OBBEBEX.ApplicationVersionManager.AzureBatch
{
    public class SesamApplication
    {
        public string Name;
        public string RelativePathToExe;
        public List<SesamApplication> Components = new List<SesamApplication>();
    }
}
