using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

public static class DataGroupAlgorithm
{
    /// <summary>
    /// Copies each entry into aSubList as new data under its trimmed upper-case ident. In
    /// result-reader mode, model data types are skipped unless they are listed as readable from the
    /// result file.
    /// </summary>
    public static void BuildDataGroupVector<T>(ref List<ISifData> aSubList, long dataGroupTypeCode, ref List<T> dataGroupSet
        , bool bResultReader = false) where T : ISifData
    {
        foreach (var l in dataGroupSet)
        {
            var ident = l.Ident.Trim().ToUpperInvariant();

            var addData = true;
            // do not initialize model data values -  just reading results into flavors
            if (bResultReader && CoreDefinitions.IsSifModelDataType(ident))
            {
                if (!CoreDefinitions.IsModelDataTypesToReadFromResultFile(ident))
                {
                    addData = false;
                }
            }

            if (!addData)
            {
                continue;
            }

            
            // Type code 4 marks a text data group, and only then is TextList carried over.
            if (dataGroupTypeCode == 4)
            {
                // we have text data, we need to add them

                var defValues = SifDataFactory.Create(ident);
                // Values are narrowed to float and widened back, so precision beyond single
                // precision is lost.
                defValues.SetData(ConvertData(l.Data.Select(i => (float)i).ToList()));
                defValues.TextList = l.TextList;
                aSubList.Add(defValues);
            }
            else
            {
                // just add the values
                var defValues = SifDataFactory.Create(ident);
                defValues.SetData(ConvertData(l.Data.Select(i => (float)i).ToList()));
                aSubList.Add(defValues);
            }
        }
    }

  

    /// <summary>
    /// Convert the float data to an double array
    /// </summary>
    /// <param name="floatData"></param>
    /// <returns></returns>
    private static double[] ConvertData(List<float> floatData)
    {
        // An empty list gives an empty array.
        var values = new double[floatData.Count];
        var i = 0;
        foreach (var d in floatData)
        {
            values[i++] = Convert.ToDouble(d);
        }

        return values;
    }
}
