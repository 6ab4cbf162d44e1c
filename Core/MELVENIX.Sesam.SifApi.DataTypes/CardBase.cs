/*
 * Base for every card: a fixed Name and a stored flat array whose first word is the field count
 * Nfield. SetData takes data without the count and shifts it with
 * CoreDefinitions.ResizeAndShiftRight. It then hands the result to SetLfData, which reads the
 * count from index 0. Subclasses override GetLfData to build the array from their own properties.
 */
using MELVENIX.Sesam.SifApi.Core;
using System;

namespace MELVENIX.Sesam.SifApi.DataTypes
{

    [Serializable]
    public class CardBase : ISesamCoreSerialize, ISesamCoreName
    {
        #region Private Attributes

        protected double[] LfData;

        #endregion Private Attributes

        #region Constructors

        public CardBase(string name)
        {
            Name = name;
        }

        #endregion Constructors

        #region Properties

        public string Name { get; }

        /// <summary>
        /// Get the number of words in the fieldlist, including the type
        /// </summary>
        public int Nfield
        {
            get;
            protected set;
        }
        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Returns the stored array itself, so a caller that changes it also changes this card's
        /// LfData.
        /// </summary>
        public virtual double[] GetLfData()
        {
            return LfData;
        }

        public void SetLfData(double[] lfData)
        {
            // Only the first lfData[0] words are copied, so extra entries are dropped: {3, 7, 8,
            // 9} keeps {3, 7, 8}. The input must be at least that long.
            Nfield = Convert.ToInt32(lfData[0]);
            LfData = new double[Nfield];
            Array.Copy(lfData, LfData, Nfield);
            Nfield = Convert.ToInt32(LfData[0]);
        }

        public void SetData(double[] data)
        {
            //1. resize the array by one and shift contents for SetLfData
            var lfData = CoreDefinitions.ResizeAndShiftRight(data);
            //2. finish the method with SetLfData
            SetLfData(lfData);
        }

        public virtual void FinishDataType()
        {
            throw new NotImplementedException("CardBase.FinishDataType");
        }

        #endregion Public Methods
    }
}
