/*
 * Holds the damage for one run and load case as a Scaled value and a PerSec value, set either by
 * the constructor or through the properties.
 */
namespace MELVENIX.Sesam.Wind.DamageResults
{
    public class Damage
    {
        public Damage()
        {
        }

        public Damage(int run, string lc, double scaled, double perSec)
        {
            Run = run;
            LoadCase = lc;
            Scaled = scaled;
            PerSec = perSec;
        }

        public int Run { get; set; }
        public string LoadCase { get; set; }
        public double PerSec { get; set; }
        public double Scaled { get; set; }
    }
}
