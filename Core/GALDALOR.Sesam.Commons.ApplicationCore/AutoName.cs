using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    public class AutoName
    {
        /// <summary>
        ///     Checks if <paramref name="candidateName" /> is part of existing names
        ///     If part of existing names then try with "candidateName" + "number"
        ///     E.g if "Group1" is part of group, then creates "Group1_1"
        ///     Ref: ModelGraph Layout dialog. Also used by MelvenixVerify InputTreeView to create Panel IDs
        /// </summary>
        /// <param name="existingNames">Existing names</param>
        /// <param name="candidateName">Candidate name</param>
        /// <returns>Candidate name</returns>
        public static string GetNewName(IList<string> existingNames, string candidateName)
        {
            // Counting starts at 1, so the candidate itself is never returned. "Group" with
            // {"Group1", "Group2"} gives "Group3", and "Group1" with {"Group11"} gives "Group12".
            var number = 1;
            var sb = new StringBuilder(candidateName);
            while (true)
            {
                var s = number.ToString(CultureInfo.InvariantCulture);
                sb.Append(s);
                var tryString = sb.ToString();
                // Each try scans the list, so the cost grows with the number of taken suffixes.
                // Comparison is the list's default equality, which for strings is case-sensitive.
                if (!existingNames.Contains(tryString))
                {
                    return tryString;
                }
                // number is always positive here, so the last suffix is stripped before the next
                // one is appended.
                if (number > 0)
                {
                    sb.Remove(sb.Length - s.Length, s.Length);
                }
                number++;
            }
        }
    }
}
