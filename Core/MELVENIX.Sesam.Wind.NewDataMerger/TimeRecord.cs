/*
 * Pairs a time value with its Record of values; a null Record throws, and Time can only be changed
 * from within the assembly.
 */
namespace MELVENIX.Sesam.Wind.NewDataMerger
{
    public class TimeRecord
    {
        public TimeRecord(double time, Record load)
        {
            Time = time;
            Record = load ?? throw new System.ArgumentNullException();
        }

        public double Time { get; internal set; }
        public Record Record { get; set; }
    }
}
