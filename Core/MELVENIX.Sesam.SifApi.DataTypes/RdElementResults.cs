/*
 * Abstract base for element-result definition cards that keeps the component-definition reference
 * and the component count. It routes both SIF methods to the LF ones, and adds an overload that
 * widens a float list into the double array Initialize expects, while subclasses supply the field
 * layout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Idresult = {Idresult}   NumStrCmp = {NumStrCmp}")]
    public abstract class RdElementResults : Card
    {

        protected RdElementResults(string name)
            : base(name)        
        {
        }


        [InputRef(new Type[] { typeof(RvElementResults) })]
        public int CmpDefNum { get; set; }
        public int NumStrCmp { get; set; }

        public override double[] GetSifDataArray()
        {
            return GetLfData();
        }

        public virtual void Initialize(List<float> dataArray)
        {
            Initialize(dataArray.Select(i => (double)i).ToArray());
        }

        public override void InitializeSif(double[] dataArray)
        {
            Initialize(dataArray);
        }
    }
}
