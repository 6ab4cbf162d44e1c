/*
 * JSON wrapper holding one required SectionParametersIndependent parameter set.
 */
using System.ComponentModel.DataAnnotations;
namespace MELVENIX.Sesam.Sif.Json
{
    public class EntSectionParameters
    {
        [Required]
        public SectionParametersIndependent SectionParameters { get; set; }
    }
}
