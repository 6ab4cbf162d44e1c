/*
 * ISifAdministrator that keeps the list of file paths it is given; it stores that same list
 * object, not a copy.
 */
namespace MELVENIX.Sesam.Sif.Json
{
    public class SifAdministratorJson : ISifAdministrator
    {
        public List<string> Files { get; }

        public SifAdministratorJson(List<string> files)
        {
            Files = files;
        }
    }
}
