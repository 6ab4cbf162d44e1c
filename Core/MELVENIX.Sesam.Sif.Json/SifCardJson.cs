/*
 * Serializable card record holding an identifier, a numeric data array and text lines.
 */
using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Json;

        public class  SifCardJson: ISifDataBase

{
      /// <summary>
    /// Constructor
    /// </summary>
    public SifCardJson()
    {
    }


    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="ident"></param>
    /// <param name="data"></param>
    /// <param name="text"></param>
    public SifCardJson(string ident, double[] data, List<string> text)
    {
        // The array and list are stored as given, so later changes by the caller show in this
        // card.
        Ident = ident;
        Data = data;
        TextList = text;
    }


    public string Ident { get; set; }
    public double[] Data { get; set; }
    public List<string> TextList { get; set; }

}
