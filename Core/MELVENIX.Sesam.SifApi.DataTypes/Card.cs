using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Default members throw, so each record type must override the conversions it supports.
    /// </summary>
    [Serializable]
    public class Card : CardBase, ISifDataType, IWriteDataTypes
    {
        /// <summary>
        /// Default string to be used as a separator for the list
        /// </summary>
        protected const string Comma = ",";

        #region Constructors

        public Card(string name) : base(name) { }

        #endregion Constructors

        #region Public Methods

        #region Export Methods

        /// <summary>
        /// Converts Card data to a double[] excluding Nfield and Type but in the same order as expected by Initialize(double[] dataArray).
        /// </summary>
        public virtual double[] GetSifDataArray()
        {
            throw new NotImplementedException($"{nameof(Card)}.{nameof(GetSifDataArray)} -- not implemented");
        }

        #endregion Export Methods

        #region Import Methods

        public virtual void Initialize(double[] dataArray)
        {
            throw new NotImplementedException($"{nameof(Card)}.{nameof(Initialize)} -- not implemented");
        }

        /// <summary>
        /// Converts a double[] representing the data in a sif-file in an Npfile-data type.
        /// The double[] dataArray is assumed to have unchanged order compared with the order in a sif-file.
        /// Details in the SIF-files on which this initializer should be used.
        /// </summary>
        /// <param name="dataArray">Numerical data from a SIF-file for the type represented by this object.</param>
        public virtual void InitializeSif(double[] dataArray)
        {
            throw new NotImplementedException($"{nameof(Card)}.{nameof(InitializeSif)} -- not implemented");
        }

        /// <summary>
        /// Sets the properties that have list or array datatypes and might thus have varying lengths. This method should be called
        /// after changing the length of a variable length property.
        /// </summary>
        public virtual void FinishProperties()
        {
            throw new NotImplementedException($"{nameof(Card)}.{nameof(FinishProperties)} -- not implemented");
        }

        /// <summary>
        /// Assigns char-data for this data type.
        /// </summary>
        public virtual void SetTextData(List<string> text)
        {
            throw new NotImplementedException($"{nameof(Card)}.{nameof(SetTextData)} -- not implemented");
        }

        #endregion Import Methods

        #region Text Representations

        /// <summary>
        /// Prepares the header for writing into a sif-file having data consistent with the type.
        /// </summary>
        /// <param name="cultureInfo">Culture info for the writer.</param>
        /// <returns>Header entry to be written at the start of the file along with the file type.</returns>
        public virtual string ToHeaderString(CultureInfo cultureInfo)
        {
            return string.Empty + Name.ToString(cultureInfo)
                                + Environment.NewLine;
        }

        /// <summary>
        /// Prepares a string with the data of the type to be written into a sif-file.
        /// </summary>
        /// <param name="cultureInfo">Culture info for the writer.</param>
        /// <returns>Text entry of the type into the file.</returns>
        public virtual string ToDataString(CultureInfo cultureInfo)
        {
            return string.Empty + Name.ToString(cultureInfo)
                                + " -- NO SPECIFIC DATA SET - Implement on type if needed.".ToString(cultureInfo)
                                + Environment.NewLine;
        }

        #endregion Text Representations

        #region Analysis Methods

        public virtual void SetComplex(int complex)
        {

            throw new NotImplementedException($"{nameof(Card)}.{nameof(SetComplex)} -- not implemented");
        }

        public virtual void SetFirstAdditionalComponent(int firstAdditionalComponent)
        {

            throw new NotImplementedException($"{nameof(Card)}.{nameof(SetFirstAdditionalComponent)} -- not implemented");
        }

        public virtual void SetSecndAdditionalComponent(int secndAdditionalComponent)
        {

            throw new NotImplementedException($"{nameof(Card)}.{nameof(SetSecndAdditionalComponent)} -- not implemented");
        }

        #endregion Analysis Methods

        /// <summary>
        /// The out tuple reports whether the two cards are equal and the largest difference found.
        /// </summary>
        public virtual (string log, string errorLog) CompareCard(Card other, out (bool equal, double difference) equal)
        {

            throw new NotImplementedException($"{nameof(Card)}.{nameof(CompareCard)} -- not implemented");
        }

        public virtual bool Compare(Card other)
        {

            throw new NotImplementedException($"{nameof(Card)}.{nameof(Compare)} -- not implemented");
        }

        public virtual int GetTheSingleIntIndex()
        {
            throw new NotImplementedException($"{nameof(Card)}.{nameof(GetTheSingleIntIndex)} -- not implemented");
        }

        public virtual ComparablePair<int> GetTheDoubleIntIndex()
        {
            throw new NotImplementedException($"{nameof(Card)}.{nameof(GetTheDoubleIntIndex)} -- not implemented");
        }

        /// <summary>
        /// Returns a multi-line string describing the card and its data as text a SIF-file.
        /// </summary>
        /// <returns>Card data in text.</returns>
        public virtual string GetSifText()
        {
            throw new NotImplementedException($"{nameof(Card)}.{nameof(GetSifText)} -- not implemented");
        }

        public virtual List<string> GetInterpretation()
        {
            throw new NotImplementedException($"{nameof(Card)}.{nameof(GetInterpretation)} -- not implemented");
        }

        /// <summary>
        /// Used to populate the hashset of items that needs to be stored while running the sifChecker.
        /// </summary>
        public virtual double[] GetSifCheckerData()
        {
            throw new NotImplementedException($"{nameof(Card)}.{nameof(GetSifCheckerData)} -- not implemented");
        }

        #endregion Public Methods

        #region Helper methods

        /// <summary>
        /// Folds each element into res with multiply-by-397 and XOR, so element order changes the
        /// result. res is updated in place and also returned.
        /// </summary>
        protected int GetHashCodeForArray<T>(ref int res, T[] array)
        {
            foreach (var item in array)
            {
                res = (res * 397) ^ item.GetHashCode();
            }

            return res;
        }

        #endregion Helper methods
    }
}
