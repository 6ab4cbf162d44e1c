using System;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// The UNITS card: the factors that convert the model's length, force and temperature
    /// difference to metre, newton and kelvin. Fields: NFIELD, LENFAC, FORFAC, TEMPFAC. The
    /// factors are 1 until the card is read.
    /// </summary>
    [Serializable]
    public class Units : Card
    {
        public Units(int id) : base(Core.CoreDefinitions.NAMEUNITS)
        {
            Id = id;
            Nfield = 4;
            Lenfac = 1.0;
            Forfac = 1.0;
            Tempfac = 1.0;
        }

        public Units(double[] data) : base(Core.CoreDefinitions.NAMEUNITS)
        {
            Initialize(data);
        }

        public int Id { get; }

        public double Lenfac { get; protected set; }

        public double Forfac { get; protected set; }

        public double Tempfac { get; protected set; }

        public override void Initialize(double[] dataArray)
        {
            Nfield = (int)dataArray[0];
            Lenfac = dataArray[1];
            Forfac = dataArray[2];
            Tempfac = dataArray[3];
        }

        public override double[] GetLfData() => [Nfield, Lenfac, Forfac, Tempfac];
    }
}
