/*
 * Plain container for the 18 general beam section values that Gbeamg wraps and fills in order from
 * Comp to Fabr. Every value except Wpy, Wpz and Fabr carries the Required validation attribute.
 */
using System.ComponentModel.DataAnnotations;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes;

[Serializable]
public class SectionGeneralProperties
{
    /// <summary>
    /// Counts the 18 properties below; Geono is not among them, since Gbeamg keeps it itself.
    /// </summary>
    public const int NumberOfProperties = 18;
    [Required]
    public int Comp { get; set; }
    [Required]
    public double Area { get; set; }
    [Required]
    public double Ix { get; set; }
    [Required]
    public double Iy { get; set; }
    [Required]
    public double Iz { get; set; }
    [Required]
    public double Iyz { get; set; }
    [Required]
    public double Wxmin { get; set; }
    [Required]
    public double Wymin { get; set; }
    [Required]
    public double Wzmin { get; set; }
    [Required]
    public double Shary { get; set; }
    [Required]
    public double Sharz { get; set; }
    [Required]
    public double Shceny { get; set; }
    [Required]
    public double Shcenz { get; set; }
    [Required]
    public double Sy { get; set; }
    [Required]
    public double Sz { get; set; }
    public double Wpy { get; set; }
    public double Wpz { get; set; }
    public int Fabr { get; set; }
}
