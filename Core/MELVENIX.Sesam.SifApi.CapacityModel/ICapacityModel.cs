/*
 * Minimal capacity model contract that closes the model and, through IDisposable, can be released
 * in a using block.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using System;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    public interface ICapacityModel : IDisposable
    {
        #region Public Methods - Open | Close

        /// <summary>
        /// Closes the model
        /// </summary>
        void Close();

        #endregion Public Methods - Open | Close
    }
}
