/*
 * Defines a settable pair of an integer and a double behind IParams, created through
 * ParamsFactory, and formats lists of these pairs as text lines.
 */
using System.Collections.Generic;
using System.Globalization;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class ParamsFactory
    {
        public static IParams Create()
        {
            return new Params();
        }
    }
    public class Params : IParams
    {
        public int Iparam { get; set; }

        public double Param { get; set; }

        public static List<string> GetPropertyData(List<IParams> listOfParams)
        {
            // Returns a header line followed by one line per parameter. Each line holds the
            // indented IParam and Param values and the text GetRvfatdamProperties gives for that
            // pair, and an empty list returns only the header.
            var list = new List<string>() { "Interpretation IParam/Param" };
            foreach (var item in listOfParams)
            {
                var s1 = Core.CoreDefinitions.GetBlanks(3);
                s1 += "IParam = " + item.Iparam.ToString(CultureInfo.InvariantCulture);
                s1 += ",";
                s1 += Core.CoreDefinitions.GetBlanks(3) + "Param = " + item.Param.ToString(CultureInfo.InvariantCulture);
                s1 += ",";
                s1 += Core.CoreDefinitions.GetRvfatdamProperties(item.Iparam, item.Param);
                list.Add(s1);
            }
            return list;
        }
    }
}
