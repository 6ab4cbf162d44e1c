/*
 * Builds a DATE card from four numeric header words (Type, Subtype, Nrecs, Nbyte) plus text lines.
 * The lines are kept as the Strings array and the ListOfStrings list, and joined into String. The
 * message and program constructors fill the header through InitializeSif. They then read the user,
 * machine and clock from Environment and format fixed-width 72-character lines. Finally they store
 * the lines with Initialize(string[]) and rebuild String with GetDateText. The other constructors
 * only take the time stamps and the given text, so the header words stay zero. AddLines updates
 * Nrecs, ListOfStrings, Strings and String together so they stay in step.
 */
using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    public class Date : Card
    {
        #region Constants

        private const string NotApplicable = "Not Applicable";

        /// <summary>
        /// The message constructor always writes this many key lines and sets Nrecs to at least
        /// this value.
        /// </summary>
        public const int NumberOfDefaultMessageLines = 10;

        #endregion Constants

        #region Constructors

        /// <summary>
        ///     Set the version (format) only for the created SIF-file
        /// </summary>
        public Date() : base("DATE    ")
        {
            // TimeStamp and TimeStampUtc come from two separate reads of the clock.
            var timeStamp = DateTime.Now;
            // InvariantCulture makes the text the same whatever the thread culture is.
            TimeStamp = timeStamp.ToString(CultureInfo.InvariantCulture);
            timeStamp = DateTime.Now;
            timeStamp = timeStamp.ToUniversalTime();
            TimeStampUtc = timeStamp.ToString(CultureInfo.InvariantCulture);
            Program = NotApplicable;
            Version = NotApplicable;
            Computer = NotApplicable;
            OperatingSystem = NotApplicable;
            Installation = NotApplicable;
            User = NotApplicable;
            Account = NotApplicable;
            // With no text every line store is empty, and GetDateText would return an empty
            // string.
            String = string.Empty;
            Strings = new string[0];
            ListOfStrings = Strings.ToList();
        }

        /// <summary>
        ///     Set the version (format) only for the created SIF-file
        /// </summary>
        public Date(string s) : base("DATE    ")
        {
            var timeStamp = DateTime.Now;
            TimeStamp = timeStamp.ToString(CultureInfo.InvariantCulture);
            timeStamp = DateTime.Now;
            timeStamp = timeStamp.ToUniversalTime();
            TimeStampUtc = timeStamp.ToString(CultureInfo.InvariantCulture);
            Program = NotApplicable;
            Version = NotApplicable;
            Computer = NotApplicable;
            OperatingSystem = NotApplicable;
            Installation = NotApplicable;
            User = NotApplicable;
            Account = NotApplicable;
            String = s;
            // Only Environment.NewLine splits lines: "A" + NewLine + "B" gives two lines, while
            // other line endings leave one line.
            var strings = Regex.Split(s, Environment.NewLine);
            // Strings receives a clone, and ToList builds a separate list, so Strings and
            // ListOfStrings do not share storage.
            Initialize(strings);
            ListOfStrings = strings.ToList();
        }

        /// <summary>
        ///     Set the version (format) only for the created SIF-file
        /// </summary>
        public Date(string[] strings) : base("DATE    ")
        {
            var timeStamp = DateTime.Now;
            TimeStamp = timeStamp.ToString(CultureInfo.InvariantCulture);
            timeStamp = DateTime.Now;
            timeStamp = timeStamp.ToUniversalTime();
            TimeStampUtc = timeStamp.ToString(CultureInfo.InvariantCulture);
            Program = NotApplicable;
            Version = NotApplicable;
            Computer = NotApplicable;
            OperatingSystem = NotApplicable;
            Installation = NotApplicable;
            User = NotApplicable;
            Account = NotApplicable;
            Initialize(strings);
            // String is rebuilt from the stored lines, joined with Environment.NewLine and with no
            // trailing newline.
            String = this.GetDateText();
            ListOfStrings = strings.ToList();
        }

        /// <summary>
        /// Set the new DATE-card with the message for the created SIF-file
        /// </summary>
        /// <param name="messageType">Message type: e.g. 'Import'</param>
        /// <param name="messageCategory">Message category: e.g. 'User', 'Notification'</param>
        /// <param name="numberOfMessageLines">Number of lines in the message, defined by User.</param>
        public Date(string messageType, string messageCategory, int numberOfMessageLines) : base("DATE    ")
        {
            // Sets Type 1, Subtype 0, Nrecs = max(requested, 10) and Nbyte 72, plus Nfield 5. A
            // request for 4 lines gives Nrecs 10; a request for 15 gives 15.
            var headerSIF = new double[] { 1, 0, Math.Max(numberOfMessageLines, NumberOfDefaultMessageLines), 72 };
            InitializeSif(headerSIF);

            // One clock read supplies both the local and UTC values, and also sets TimeStamp and
            // TimeStampUtc.
            GetUserIdAndSetTimeStamps(out var userId, out var date, out var dateUtc);
            GetDate(date, out var intDate, out var intTime);
            GetDate(dateUtc, out var intDateUtc, out var intTimeUtc);
            GetUserAndAccount(out var os, out var computer, out var account);

            // PadRight only pads, so a line whose key and value exceed 72 characters stays longer
            // than Nbyte.
            ListOfStrings = new List<string> {
                                             ("DATE=".ToString(CultureInfo.InvariantCulture) + intDate)
                                                .PadRight(72),
                                             ("TIME=".ToString(CultureInfo.InvariantCulture) + intTime)
                                                .PadRight(72),
                                             ("DATEUTC=".ToString(CultureInfo.InvariantCulture) + intDateUtc)
                                                .PadRight(72),
                                             ("TIMEUTC=".ToString(CultureInfo.InvariantCulture) + intTimeUtc)
                                                .PadRight(72),
                                             ("Type=".ToString(CultureInfo.InvariantCulture) + messageType)
                                                .PadRight(72),
                                             ("Category=".ToString(CultureInfo.InvariantCulture) + messageCategory)
                                                .PadRight(72),
                                             ("COMPUTER=".ToString(CultureInfo.InvariantCulture) + os.Platform.ToString())
                                                .PadRight(72),
                                             ("INSTALLATION=".ToString(CultureInfo.InvariantCulture) +
                                              computer.ToString(CultureInfo.InvariantCulture)).PadRight(72),
                                             ("USER=".ToString(CultureInfo.InvariantCulture) + userId
                                                 .ToString(CultureInfo.InvariantCulture)).PadRight(72),
                                             ("ACCOUNT=".ToString(CultureInfo.InvariantCulture) +
                                              account.ToString(CultureInfo.InvariantCulture)).PadRight(72)
                                         };

            // Nrecs promises numberOfMessageLines records, so blank 72-character lines pad the
            // list when more than the ten default lines are requested. A smaller count still
            // writes all ten lines, and Nrecs is raised to ten to match.
            if (numberOfMessageLines > NumberOfDefaultMessageLines)
            {
                var emptyLine = string.Empty.PadRight(72);
                // A request for 13 lines appends 3 blank lines, giving 13 lines in total.
                for (var i = 0; i < numberOfMessageLines - NumberOfDefaultMessageLines; i++)
                {
                    ListOfStrings.Add(emptyLine);
                }
            }

            // Copies the list into Strings; ListOfStrings keeps its own separate list.
            Initialize(ListOfStrings.ToArray());
            String = this.GetDateText();

            // Computer and OperatingSystem both get the platform name, and Program and Version
            // stay "Not Applicable".
            Program = NotApplicable;
            Version = NotApplicable;
            Computer = os.Platform.ToString();
            OperatingSystem = os.Platform.ToString();
            Installation = computer.ToString(CultureInfo.InvariantCulture);
            User = userId.ToString(CultureInfo.InvariantCulture);
            Account = account.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Set the new DATE-card with the program and version only for the created SIF-file
        /// </summary>
        /// <param name="program">Program name or 'NotApplicable'</param>
        /// <param name="version">Program version or 'NotApplicable'</param>
        public Date(string program, string version) : base("DATE    ")
        {
            // Fixed at 4 records of 72 bytes, matching the four lines built below.
            var headerSIF = new double[] { 1, 0, 4, 72 };
            InitializeSif(headerSIF);

            // The UTC value is discarded here, so only local time appears in the text, though
            // TimeStampUtc is still set.
            GetUserIdAndSetTimeStamps(out var userId, out var date, out _);
            GetDate(date, out var intDate, out var intTime);
            GetUserAndAccount(out var os, out var computer, out var account);

            var dateColumn = "DATE:     ".ToString(CultureInfo.InvariantCulture);
            var timeColumn = "TIME:         ".ToString(CultureInfo.InvariantCulture);
            var programColumn = "PROGRAM:  ".ToString(CultureInfo.InvariantCulture);
            var versionColumn = "VERSION:      ".ToString(CultureInfo.InvariantCulture);
            var computerColumn = "COMPUTER: ".ToString(CultureInfo.InvariantCulture);
            var installationColumn = "INSTALLATION: ".ToString(CultureInfo.InvariantCulture);
            var userColumn = "USER:     ".ToString(CultureInfo.InvariantCulture);
            var accountColumn = "ACCOUNT:      ".ToString(CultureInfo.InvariantCulture);

            Program = program;
            Version = version;
            Computer = os.Platform.ToString();
            OperatingSystem = os.Platform.ToString();
            Installation = computer.ToString(CultureInfo.InvariantCulture);
            User = userId.ToString(CultureInfo.InvariantCulture);
            Account = account.ToString(CultureInfo.InvariantCulture);

            // Each line is a 10-character label, a value padded to 20, a 14-character label and a
            // value padded to 20. That makes 64 characters, padded and cut to exactly 72, so long
            // values are truncated.
            var firstLine = (dateColumn + intDate.PadRight(20) + timeColumn + intTime.PadRight(20))
                                .PadRight(72).Substring(0, 72);
            var secondLine = (programColumn + program.PadRight(20) + versionColumn + version.PadRight(20)).PadRight(72)
                                                                                                          .Substring(
                                                                                                              0, 72);
            var thirdLine = (computerColumn + os.Platform.ToString().PadRight(20) + installationColumn +
                             computer.ToString(CultureInfo.InvariantCulture).PadRight(20)).PadRight(72)
                                                                                          .Substring(0, 72);
            var fourthLine = (userColumn + userId.ToString(CultureInfo.InvariantCulture).PadRight(20) + accountColumn +
                              account.ToString(CultureInfo.InvariantCulture).PadRight(20)).PadRight(72)
                                                                                          .Substring(0, 72);
            // The same four lines go to Strings as a clone and to ListOfStrings as a new list.
            Initialize(new[] {
                            firstLine,
                            secondLine,
                            thirdLine,
                            fourthLine});
            String = this.GetDateText();
            ListOfStrings = new List<string> {
                                          firstLine,
                                          secondLine,
                                          thirdLine,
                                          fourthLine
                                      };
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        ///     Number of records
        /// </summary>
        public int Nrecs { get; protected set; }

        /// <summary>
        ///     Number of bytes per record
        /// </summary>
        public int Nbyte { get; protected set; }

        /// <summary>
        /// The lines joined with Environment.NewLine, rebuilt by the constructors and by AddLines.
        /// </summary>
        public string String { get; private set; }

        public string[] Strings { get; private set; }

        public List<string> ListOfStrings { get; private set; }

        public string TimeStamp { get; private set; }

        public string TimeStampUtc { get; private set; }

        public string Program { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// Assignable only in constructors; the default and text constructors leave it "Not
        /// Applicable".
        /// </summary>
        public string Computer { get; }

        public string OperatingSystem { get; }

        public string Installation { get; }

        public string User { get; }

        public string Account { get; }

        private int Subtype { get; set; }

        private int Type { get; set; }

        #endregion Properties

        #region Public Methods

        #region Export Methods

        /// <summary>
        /// Needs Nfield to be 5, which only InitializeSif and the numeric Initialize overloads set;
        /// index 0 holds the count.
        /// </summary>
        public override double[] GetLfData()
        {
            var sif = new double[Nfield];
            sif[0] = Nfield;
            sif[1] = Type;
            sif[2] = Subtype;
            sif[3] = Nrecs;
            sif[4] = Nbyte;
            return sif;
        }

        public override double[] GetSifDataArray()
        {
            // Nfield - 1 gives the same four header words without the count.
            var sif = new double[Nfield - 1];
            sif[0] = Type;
            sif[1] = Subtype;
            sif[2] = Nrecs;
            sif[3] = Nbyte;
            return sif;
        }

        #endregion Export Methods

        #region Import Methods

        /// <summary>
        /// Only Strings changes here; ListOfStrings and String keep their old values unless the
        /// caller rebuilds them, as the constructors do.
        /// </summary>
        public void Initialize(string[] strings)
        {
            Strings = (string[])strings.Clone();
        }

        public sealed override void InitializeSif(double[] dataArray)
        {
            // Nfield is fixed at 5 whatever the array length; the SIF array has no count, so the
            // fields sit at indices 0 to 3.
            Nfield = 5;
            Type = (int)dataArray[0];
            Subtype = (int)dataArray[1];
            Nrecs = (int)dataArray[2];
            Nbyte = (int)dataArray[3];
        }

        /// <summary>
        /// Expects the count at index 0 but ignores it and uses 5.
        /// </summary>
        public override void Initialize(double[] dataArray)
        {
            Nfield = 5;
            Type = (int)dataArray[1];
            Subtype = (int)dataArray[2];
            Nrecs = (int)dataArray[3];
            Nbyte = (int)dataArray[4];
        }

        /// <summary>
        /// Same mapping as the double overload, for single-precision input.
        /// </summary>
        public void Initialize(float[] dataArray)
        {
            Nfield = 5;
            Type = (int)dataArray[1];
            Subtype = (int)dataArray[2];
            Nrecs = (int)dataArray[3];
            Nbyte = (int)dataArray[4];
        }

        #endregion Import Methods

        #region Public methods

        public void AddLines(List<string> listOfLines)
        {
            // An empty list changes nothing. Otherwise Nrecs grows by the count added, so 10 plus
            // 2 lines gives 12.
            if (listOfLines.Count > 0)
            {
                Nrecs = Nrecs + listOfLines.Count;
                ListOfStrings.AddRange(listOfLines);
                // Strings is replaced with a fresh array so it matches ListOfStrings again.
                Strings = ListOfStrings.ToArray();
                String = GetDateText(Strings);
            }
        }

        public string GetDateText()
        {
            return GetDateText(Strings);
        }

        #endregion Public methods

        #endregion Public Methods

        #region Helper methods

        /// <summary>
        /// Places Environment.NewLine only between lines, so {"A", "B"} becomes "A", NewLine, "B",
        /// and an empty array gives "".
        /// </summary>
        private static string GetDateText(string[] strings)
        {
            var text = string.Empty;
            var last = strings.Length;
            for (var i = 0; i < last; i++)
            {
                text += strings[i];
                if (i < last - 1)
                {
                    text = text + Environment.NewLine;
                }
            }

            return text;
        }

        /// <summary>
        /// Besides its out values, it stores both time stamps on the card.
        /// </summary>
        private void GetUserIdAndSetTimeStamps(out string userId, out DateTime dateTime, out DateTime dateTimeUtc)
        {
            userId = Environment.UserName;
            dateTime = DateTime.Now;
            dateTimeUtc = dateTime.ToUniversalTime();
            TimeStamp = dateTime.ToString(CultureInfo.InvariantCulture);
            TimeStampUtc = dateTimeUtc.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Builds "DD-Mon-YYYY" using the invariant abbreviated month, and zero-padded 24-hour
        /// "HH:MM:SS" from TimeOfDay.
        /// </summary>
        private void GetDate(DateTime dateTime, out string date, out string time)
        {
            var month = dateTime.ToShortMonthName();
            var day = dateTime.Day.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
            var year = dateTime.Year.ToString(CultureInfo.InvariantCulture).PadLeft(4, '0');
            date = day + "-".ToString(CultureInfo.InvariantCulture) + month + "-".ToString(CultureInfo.InvariantCulture) + year;

            time = dateTime.TimeOfDay.Hours.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0') +
                   ":".ToString(CultureInfo.InvariantCulture);
            time = time + dateTime.TimeOfDay.Minutes.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0') +
                   ":".ToString(CultureInfo.InvariantCulture);
            time = time + dateTime.TimeOfDay.Seconds.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
        }

        /// <summary>
        /// All three values are read from Environment: the OS version, the machine name and the
        /// user domain name.
        /// </summary>
        private void GetUserAndAccount(out OperatingSystem os, out string computer, out string account)
        {
            os = Environment.OSVersion;
            computer = Environment.MachineName;
            account = Environment.UserDomainName;
        }

        #endregion Helper methods
    }
}
