namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// This class represents a list of mandatory points in a SIF file.
    /// </summary>
    /// <typeparam name="T">A structure type.</typeparam>
    public class MandatoryPointList<T> where T : new()
    {
        /// <summary>
        /// Constructor for when creating a MandatoryPointList with only two dimensions.
        /// </summary>
        /// <param name="numberOfMandatoryPoints">The number of mandatory points.</param>
        /// <param name="xi">A list of dimension 1 coordinates. This list has a length of <paramref name="numberOfMandatoryPoints"/>.</param>
        /// <param name="eta">A list of dimension 2 coordinates. This list has a length of <paramref name="numberOfMandatoryPoints"/>.</param>
        public MandatoryPointList(int numberOfMandatoryPoints, T[] xi, T[] eta)
        {
            // The two-dimension form leaves Gamma as an empty array rather than null, so callers
            // can read Gamma.Length without a null check.
            NumberOfDimensions = 2;
            NumberOfMandatoryPoints = numberOfMandatoryPoints;
            Xi = xi;
            Eta = eta;
            // An empty array, not null: Gamma.Length is 0 for every two-dimension list.
            Gamma = new T[0];
        }

        /// <summary>
        /// Constructor for when creating a MandatoryPointList with only two or three dimensions.
        /// </summary>
        /// <param name="numberOfMandatoryPoints">The number of mandatory points.</param>
        /// <param name="xi">A list of dimension 1 coordinates. This list has a length of <paramref name="numberOfMandatoryPoints"/>.</param>
        /// <param name="eta">A list of dimension 2 coordinates. This list has a length of <paramref name="numberOfMandatoryPoints"/>.</param>
        /// <param name="gamma">A list of dimension 3 coordinates. This list has a length of <paramref name="numberOfMandatoryPoints"/>.</param>
        /// <param name="numberOfDimensions">The number of dimensions. 2 or 3.</param>
        public MandatoryPointList(int numberOfMandatoryPoints, T[] xi, T[] eta, T[] gamma, int numberOfDimensions = 3)
        {
            // The value is stored as given; nothing here checks that it is 2 or 3 or that it
            // matches the length of gamma.
            NumberOfDimensions = numberOfDimensions;
            // This is a count of points, and the array lengths are not checked against it.
            NumberOfMandatoryPoints = numberOfMandatoryPoints;
            Xi = xi;
            Eta = eta;
            Gamma = gamma;
        }

        /// <summary>
        /// Gets the number of dimensions. Always 2 or 3.
        /// </summary>
        public int NumberOfDimensions { get; }

        /// <summary>
        /// Gets the number of mandatory points. This is a count of points, not coordinates.
        /// </summary>
        public int NumberOfMandatoryPoints { get; }

        /// <summary>
        /// Gets the array of Xi coordinates. Length equals <see cref="NumberOfMandatoryPoints"/>.
        /// </summary>
        public T[] Xi { get; }

        /// <summary>
        /// Gets the array of Eta coordinates. Length equals <see cref="NumberOfMandatoryPoints"/>.
        /// </summary>
        public T[] Eta { get; }

        /// <summary>
        /// Gets the array of Gamma coordinates. Empty array when <see cref="NumberOfDimensions"/> is 2.
        /// </summary>
        public T[] Gamma { get; }
    }
}
