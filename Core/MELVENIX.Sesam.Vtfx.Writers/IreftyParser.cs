/*
 * Turns a result reference record into a readable state label. The label starts with the result
 * case number from Ires; each Irefty code is then paired with the Refdat value at the same
 * position, formatted into a short phrase, and the phrases are joined with commas.
 */
using MELVENIX.Sesam.SifApi.DataTypes;
using System.Text;

namespace MELVENIX.Sesam.Vtfx.Writers;

internal class IreftyParser
{
    /// <summary>
    /// Example: Ires 3, Irefty {2} and Refdat {1.23456} give "Case 3, Time 1.235 s". If Parse
    /// returns an empty string, the comma is left out and only "Case 3" remains.
    /// </summary>
    internal static string GetStateDescription(Rdresref rdresref)
    {
        var description = $"Case {rdresref.Ires}";
        var iteredAndValues = Parse(rdresref);
        if (!string.IsNullOrEmpty(iteredAndValues))
        {
            description += ", " + iteredAndValues;
        }

        return description;
    }

    internal static string Parse(Rdresref rdresref)
    {
        // If either array is missing there is nothing to pair, so the label has no suffix.
        if (rdresref.Irefty == null || rdresref.Refdat == null)
        {
            return "";
        }

        var index = 0;
        var descriptionBuilder = new StringBuilder();
        foreach (var irefty in rdresref.Irefty)
        {
            // Irefty and Refdat are read in step by position, so Refdat is expected to hold at
            // least as many values as Irefty has codes.
            var value = rdresref.Refdat[index];

            if (index > 0)
            {
                descriptionBuilder.Append(", ");
            }

            descriptionBuilder.Append(Parse(irefty, value));
            index++;
        }

        return descriptionBuilder.ToString();
    }

    /// <summary>
    /// Some codes round the value before printing it: times to 3 decimals, angles and wave
    /// direction to 2, water depth to a whole number. Math.Round uses round-half-to-even, so 2.5
    /// becomes 2. Codes outside 1 to 21 give an empty string.
    /// </summary>
    internal static string Parse(int irefty, double value)
    {
        switch (irefty)
        {
            case 1:
                return $"Response freq {value} deg/s";
            case 2:
                return $"Time {System.Math.Round(value, 3)} s";
            case 3:
                return $"Angle {System.Math.Round(value, 2)} deg";
            case 4:
                return $"Load parameter {value}";
            case 5:
                return $"Wave dir {System.Math.Round(value, 2)} deg";
            case 6:
                return $"Wave height {value}";
            case 7:
                return $"Excitation freq {value} deg/s";
            case 8:
                return $"Water depth {System.Math.Round(value, 0)}";
            case 9:
                return $"Critical load level {value}";
            case 10:
                return $"Load case {value}";
            case 11:
                return $"Stress points {value}";
            case 12:
                return $"Mean wind vel {value}";
            case 13:
                return $"Wind dir angle {value} deg";
            case 14:
                return $"Mean wind vel {value}";
            case 15:
                return $"Height exponent {value}";
            case 16:
                return $"Wind profile {value}";
            case 17:
                return $"Mud-line {value} m";
            case 18:
                return $"Gust factor {value}";
            case 19:
                return $"Mean period {value}";
            case 20:
                return $"Wind length {value}";
            case 21:
                return $"Period {System.Math.Round(value, 3)} s";
            default:
                return "";
        }
    }
}
