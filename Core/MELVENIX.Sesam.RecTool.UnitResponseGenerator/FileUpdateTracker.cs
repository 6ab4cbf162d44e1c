/*
 * Builds a SIF Date card from a Host record and exposes the card's text and numeric data, along
 * with the program details that went into it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using MELVENIX.Sesam.SifApi.DataTypes;

/// <summary>
/// Log information for a program along with date & time and user
/// </summary>
namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    public class FileUpdateTracker
    {
        private readonly Host host;
        private readonly Date dateCard;
        private readonly string programReleaseDate;

        public FileUpdateTracker(Host host)
        {
            this.host = host;
            // Invariant culture keeps the "MMM dd yyyy" month abbreviation the same on every
            // machine locale, which gives an 11-character date.
            this.programReleaseDate = host.ReleaseDate.ToString("MMM dd yyyy", CultureInfo.InvariantCulture);
            // The card text is the trimmed version padded to 9 characters, followed by the date
            // padded to 11, so each field has a fixed width.
            this.dateCard = new Date(host.Program, host.Version.Trim().PadRight(9) + programReleaseDate.PadRight(11));
        }

        public List<string> TextList
        {
            get
            {
                return this.dateCard.Strings.ToList();
            }
        }

        public IEnumerable<double> Data
        {
            get { return dateCard.GetSifDataArray(); }
        }

        public string ProgramName
        {
            get { return host.Program; }
        }

        public string ProgramVersion
        {
            get { return host.Version; }
        }

        public string ProgramReleaseDate
        {
            get { return programReleaseDate; }
        }

        public string User
        {
            // The user comes from the Date card, not from Host.
            get { return this.dateCard.User; }
        }
    }
}
