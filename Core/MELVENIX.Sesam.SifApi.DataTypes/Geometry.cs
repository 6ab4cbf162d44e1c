/*
 * Base types for geometry cards. Geometry holds the shared Geono identifier, and SectionGeometry
 * adds an abstract accessor that returns section parameters as a Gbeamg.
 */
using System;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    public abstract class SectionGeometry : Geometry
    {
        protected SectionGeometry(string name) : base(name)
        {
        }

        public abstract Gbeamg SectionParameters { get; }
    }
    [Serializable]
    public abstract class Geometry : Card
    {
        protected Geometry(string name) :base(name)
        {
        }

        /// <summary>
        /// GEONO
        /// </summary>
        public int Geono { get; protected set; }
    }
}
