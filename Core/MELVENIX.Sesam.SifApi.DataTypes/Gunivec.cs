/*
 * Holds a numbered direction vector of three global components and converts it between two
 * double-array layouts. The LF array starts with a count, so Transno sits at index 1, while the
 * SIF array starts directly with Transno. Both readers check the length first and throw
 * InvalidOperationException when the array is too short for the four values. Each writer returns
 * the layout its matching reader accepts.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Transformation direction
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Id = {Transno}   X = {UniX}   Y = {UniY}   Z = {UniZ}")]
    public class Gunivec : Card
    {
        public Gunivec()
            : base("GUNIVEC ")
        {
        }
        public Gunivec(double[] data, bool isSifData = true) : base("GUNIVEC ")
        {
            if (isSifData) InitializeSif(data);
            else Initialize(data);
        }
        /// <summary>
        /// Transformation matrix number
        /// </summary>
        public int Transno { get; protected set; }

        /// <summary>
        /// Direction to global X
        /// </summary>
        public double UniX { get; set; }

        /// <summary>
        /// Direction to global Y
        /// </summary>
        public double UniY { get; set; }

        /// <summary>
        /// Direction to global Z
        /// </summary>
        public double UniZ { get; set; }

        public sealed override void Initialize(double[] dataArray)
        {
            // Requires at least five entries (count plus four values), and index 0 is not read, so
            // the count is never checked against the data.
            if (dataArray.Length > 4)
            {
                Transno = (int)dataArray[1];
                UniX = dataArray[2];
                UniY = dataArray[3];
                UniZ = dataArray[4];
                return;
            }
            throw new InvalidOperationException("Gunivec.Initialize -- Incomplete data - cannot build unit vector");
        }
        public sealed override void InitializeSif(double[] dataArray)
        {
            // Requires at least four entries, and a longer array is accepted with its extra values
            // ignored.
            if (dataArray.Length > 3)
            {
                Transno = (int)dataArray[0];
                UniX = dataArray[1];
                UniY = dataArray[2];
                UniZ = dataArray[3];
                return;
            }
            throw new InvalidOperationException("Gunivec.InitializeSif -- Incomplete data - cannot build unit vector");
        }
        public override double[] GetLfData()
        {
            // The leading 5 is the length of the returned array, which Initialize accepts because
            // it is greater than 4.
            return new double[] { 5, Transno, UniX, UniY, UniZ };
        }
        public override double[] GetSifDataArray()
        {
            return new double[] { Transno, UniX, UniY, UniZ };
        }
    }
}
