/*
 * JSON wrapper holding one required SIF SectionGeneralProperties record.
 */
using System.ComponentModel.DataAnnotations;
namespace MELVENIX.Sesam.Sif.Json;

public class EntSectionGeneral
{
    [Required]
    public SifApi.DataTypes.SectionGeneralProperties SectionGeneral { get; set; }
}
