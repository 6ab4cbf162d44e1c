/*
 * Holds one ULS result row: the detailed base row plus member, joint, section, time step, outcome
 * and numeric load factors.
 */
namespace MELVENIX.Sesam.Wind.DamageResults;

public class DetailedResultsForUlsTableRow : DetailedResultsTableRow
{
   public string Member { get; set; } = null!;
   
   public string Position { get; set; } = null!;
   
   public string Joint { get; set; } = null!;
   
   public string Brace { get; set; } = null!;
   
   public string Chord { get; set; } = null!;
   
   public int TimeStep { get; set; }
   
   /// <summary>
   /// These doubles hide the base class's string properties of the same name, so which value is
   /// read depends on the reference's static type.
   /// </summary>
   public double LoadFactorGravity { get; set; }
   
   public double LoadFactorBuoyancy { get; set; }
   
   public double LoadFactorEnvironment { get; set; }
   
   public string Outcome { get; set; } = null!;
   
   public string SectionName { get; set; }

   public string FrameworkFileName => PostProcessingFileName;
}
