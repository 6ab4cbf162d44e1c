/*
 * Reads SIF/FEM cards from a file and answers questions about them. ReadCardsFromFile produces the
 * card list that the other helpers take as input. GetCardsWithName is the common filter they build
 * on. Every numeric field comparison goes through SifCardEntriesAreEqual with the 0.00001
 * tolerance. HighestLoadCaseNumber follows a different path. It first writes a UserData.sifdef
 * into a folder, then builds a SIF reader from that folder and looks up the RDRESREF entry in the
 * reader's table of contents.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Helpers.Math;
using MELVENIX.Sesam.Wind.Logger;
using System.Reflection;

namespace MELVENIX.Sesam.Wind.Helpers.FEMFile;

public static class Cards
{
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

    #region Constants and const strings

    /// <summary>
    /// Name of the definition file that CreateUserDataSifDefFileWithOnlyRdResRefEnabled writes into
    /// the reader folder.
    /// </summary>
    public const string UserDataSifDef = "UserData.sifdef";

    /// <summary>
    /// Every data type line between the BEG and END markers except RDRESREF starts with '#'. This
    /// is the content the reader in HighestLoadCaseNumber is created with.
    /// </summary>
    private static readonly string UserDataSifDefContent =
        "BEG:DATATYPES" + Environment.NewLine +
        "#DATE # Don't preprocess. # Can be placed anywhere on the line." + Environment.NewLine +
        "#BELOAD1" + Environment.NewLine +
        "#BEMASS1" + Environment.NewLine +
        "#BGRAV" + Environment.NewLine +
        "#GBEAMG" + Environment.NewLine +
        "#GNODE" + Environment.NewLine +
        "#GCOORD" + Environment.NewLine +
        "#GELMNT1" + Environment.NewLine +
        "#GELREF1" + Environment.NewLine +
        "#GELTH" + Environment.NewLine +
        "#GSETMEMB" + Environment.NewLine +
        "#MISOSEL" + Environment.NewLine +
        "#TDSETNAM" + Environment.NewLine +
        "#RDIELCOR" + Environment.NewLine +
        "#RDNODRES" + Environment.NewLine +
        "#RDPOINTS" + Environment.NewLine +
        "RDRESREF" + Environment.NewLine +
        "#RDSTRESS" + Environment.NewLine +
        "#RVNODDIS" + Environment.NewLine +
        "#RVSTRESS" + Environment.NewLine +
        "#RDFORCES" + Environment.NewLine +
        "#RVFORCES" + Environment.NewLine +
        "#IDENT" + Environment.NewLine +
        "#UNITS" + Environment.NewLine +
        "#PVFATDAM" + Environment.NewLine +
        "#TDPVFATD" + Environment.NewLine +
        "END:DATATYPES";

    /// <summary>
    /// Used as the tolerance for all card field comparisons, including node numbers, coordinates
    /// and UNITS fields.
    /// </summary>
    private const double DoubleTolerance = 0.00001;

    /// <summary>
    /// Ident names passed to GetCardsWithName, which matches them as substrings of each card's
    /// ident.
    /// </summary>
    public const string CardName_BGRAV = "BGRAV";
    public const string CardName_BNINCO = "BNINCO";
    public const string CardName_BNBCD = "BNBCD";
    public const string CardName_BNDOF = "BNDOF";
    public const string CardName_BNLOAD = "BNLOAD";
    public const string CardName_BNTRCOS = "BNTRCOS";
    public const string CardName_BNDISPL = "BNDISPL";
    public const string CardName_BNTEMP = "BNTEMP";
    public const string CardName_BNACCLO = "BNACCLO";
    public const string CardName_BNWALO = "BNWALO";
    public const string CardName_BNLOAX = "BNLOAX";
    public const string CardName_BEUSLO = "BEUSLO";
    public const string CardName_BEUVLO = "BEUVLO";
    public const string CardName_BELLO2 = "BELLO2";
    public const string CardName_BELOAD1 = "BELOAD1";
    public const string CardName_BEWALO1 = "BEWALO1";
    public const string CardName_BELLAX = "BELLAX";
    public const string CardName_BEISTE = "BEISTE";

    public const string CardName_GCOORD = "GCOORD";
    public const string CardName_GELMNT2 = "GELMNT2";
    public const string CardName_GNODE = "GNODE";
    public const string CardName_IDENT = "IDENT";
    public const string CardName_RDRESREF = "RDRESREF";

    public const string CardName_UNITS = "UNITS";

    #endregion

    /// <summary>
    /// Returns null for a null or empty path. Returns null when the reader yields no groups.
    /// Otherwise only the first group of cards is returned, and any further groups are ignored.
    /// </summary>
    public static List<ISifData> ReadCardsFromFile(string filePath)
    {
        if (string.IsNullOrEmpty(filePath))
            return null;
        var resultFileProcessor = new ResultFileReader(filePath);
        var sifDataList = resultFileProcessor.Read(false, false);
        return sifDataList is { Count: > 0 } ? sifDataList[0] : null;
    }

    /// <summary>
    /// Uses Contains, so a search for GNODE also returns any card whose ident merely includes
    /// GNODE. Never returns an empty list: both empty input and no match give null.
    /// </summary>
    public static List<ISifData> GetCardsWithName(List<ISifData> cardsList, string cardName)
    {
        if (cardsList == null || !cardsList.Any())
            return null;
        var cards = cardsList.Where(c => c.Ident.Contains(cardName)).ToList();                      
        return cards.Any() ? cards : null;
    }

    /// <summary>
    /// Returns null when there are no BNBCD cards at all. If BNBCD cards exist but none pass
    /// HasBnbcdFixValue, it returns an empty list.
    /// </summary>
    public static List<ISifData> GetBnbcdCards(List<ISifData> cardsList, int fixValue)
    {
        var bnbcdCards = GetCardsWithName(cardsList, CardName_BNBCD);
        return bnbcdCards is not { Count: > 0 }
            ? null
            : bnbcdCards.Where(bnbcdCard => HasBnbcdFixValue(bnbcdCard, fixValue)).ToList();
    }

    /// <summary>
    /// Pairs each BNBCD card with the GCOORD card whose field 0 equals the BNBCD field 0. It then
    /// compares that GCOORD card's fields 1 to 3 with the point (x, y, z). The first BNBCD card in
    /// list order that matches wins.
    /// </summary>
    public static ISifData GetBnbcdForPoint(List<ISifData> cardsList, List<ISifData> bnbcdCards, double x, double y,
        double z)
    {
        if (bnbcdCards == null || !bnbcdCards.Any())
            return null;
        var gcoordCards = GetCardsWithName(cardsList, CardName_GCOORD);
        if (gcoordCards == null || !gcoordCards.Any())
            return null;

        foreach (var bnbcdCard in bnbcdCards)
        {
            // SingleOrDefault throws if two GCOORD cards share the same field 0 value within
            // tolerance.
            var coordinatesCard = gcoordCards.SingleOrDefault(g => SifCardEntriesAreEqual(g[0], bnbcdCard[0]));
            if (coordinatesCard != null && PointsAreEqual(coordinatesCard[1], coordinatesCard[2], coordinatesCard[3], x, y, z))
                return bnbcdCard;
        }
        return null;
    }

    /// <summary>
    /// IDENT 1    'Number for the type of model'
    /// For cards IDENT, Pos 1, only -1-f or 1-5 are accepted as input.
    /// The selection parameter, TYP, could have been of type integer, but because the value is tested for the ranges 1-f
    /// and 1-5 , a real number value is expected. Hence, record 1 of the card IDENT must be a real number.
    /// </summary>
    /// <param name="cardsList"></param>
    /// <param name="selTyp"></param>
    /// <returns></returns>
    public static bool IdentCardMatchesSuperelementTypeNumber(List<ISifData> cardsList, int selTyp)
    {
        var identCards = GetCardsWithName(cardsList, CardName_IDENT);
        if (identCards == null || !identCards.Any())
            return false;
        var identCard = identCards.FirstOrDefault();
        // Only the first IDENT card is checked. The explicit cast to int drops any fractional part
        // of field 1 before it is compared with selTyp.
        return identCard != null && (int)identCard.Data[1] == selTyp;
    }

    /// <summary>
    /// Checks which cards from the list of card names are present in the cards list
    /// </summary>
    /// <param name="cardsList"></param>
    /// <param name="cardNames"></param>
    /// <returns>Bool if any card is present as well as a list of the found cards. </returns>
    public static (bool, List<string>) HasCards(List<ISifData> cardsList, IEnumerable<string> cardNames)
    {
        var foundCards = new List<string>();
        // The found names keep the order of cardNames, and each is subject to the substring match
        // in GetCardsWithName.
        foundCards.AddRange(cardNames.Where(cardName => HasCard(cardsList, cardName)));
        return (foundCards.Any(), foundCards);
    }

    public static bool HasCard(List<ISifData> cardsList, string cardName)
    {
        var cards = GetCardsWithName(cardsList, cardName);
        return cards != null && cards.Any();
    }

    /// <summary>
    /// Returns true when there is no UNITS card. Otherwise every UNITS card must have exactly as
    /// many fields as the reference card built below. Each field must also equal the reference
    /// value at the same index within the tolerance.
    /// </summary>
    public static bool UnitsCardMatchesInternationalUnitsSystem(List<ISifData> cardsList)
    {
        var unitsCard = GetCardsWithName(cardsList, CardName_UNITS);
        if (unitsCard is not { Count: > 0 })
        {
            return true;//If there is no test, all good
        }
        // INTERNATIONAL SYSTEM OF UNITS (SI-UNITS)
        var validSiUnitsCard = new SifData(CardName_UNITS, [5, 1, 1, 1, 1, 0, 0, 0]);
        return unitsCard.All(card => card.Data.Length == validSiUnitsCard.Data.Length && !validSiUnitsCard.Data.Where((expectedCellValue, index) => !SifCardEntriesAreEqual(card.Data[index], expectedCellValue)).Any());
    }

    public static bool SifCardEntriesAreEqual(double value1, double value2)
    {
        return MELVENIX.Sesam.Wind.Helpers.Math.Basics.NearlyEqual(value1, value2, DoubleTolerance);
    }

    private static bool PointsAreEqual(double x1, double y1, double z1, double x2, double y2, double z2)
    {
        return SifCardEntriesAreEqual(x1, x2) && SifCardEntriesAreEqual(y1, y2) && SifCardEntriesAreEqual(z1, z2);
    }

    /// <summary>
    /// Field 1 gives how many values follow from field 2 onward, and each must convert via ToInt to
    /// fixValue. For example, fields [n, 3, 1, 1, 1] with fixValue 1 check fields 2 to 4 and pass.
    /// If field 1 is 0, no value is checked and the result is true.
    /// </summary>
    private static bool HasBnbcdFixValue(ISifData bnbcdCard, int fixValue)
    {
        var numberOfNodes = bnbcdCard.Data[1];

        for (var i = 0; i < numberOfNodes; ++i)
        {
            if (bnbcdCard.Data[i + 2].ToInt() != fixValue)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Logs and returns 0 when the SIN file or the definition folder is missing, or when the file
    /// has no RDRESREF entry. It throws ApplicationException when CreateModel returns a non-zero
    /// code. On success it returns the FirstIndex of the RDRESREF table-of-contents entry.
    /// </summary>
    public static int HighestLoadCaseNumber(string sinFilePath, string userDataSifDefFolder)
    {
        if (string.IsNullOrEmpty(sinFilePath) || !System.IO.File.Exists(sinFilePath))
        {
            Log.Error($"SIN file does not exist: {sinFilePath ?? "null"}");
            return 0;
        }

        if (string.IsNullOrEmpty(userDataSifDefFolder) || !Directory.Exists(userDataSifDefFolder))
        {
            Log.Error($"UserData.sifdef folder does not exist: {userDataSifDefFolder ?? "null"}");
            return 0;
        }

        // The reader below is created from this folder, so the definition file must be written
        // first. Any UserData.sifdef already in the folder is replaced.
        CreateUserDataSifDefFileWithOnlyRdResRefEnabled(userDataSifDefFolder);

        var inFileInfo = new FileInfo(sinFilePath);
        if (!inFileInfo.Exists) throw new ApplicationException();
        using var reader = SifDataReaderFactory.Create(userDataSifDefFolder, inFileInfo, true);
        var ret = reader.CreateModel();
        if (ret != 0)
        {
            Log.Error($"CreateModel reports error code: {ret}");
            throw new ApplicationException();
        }

        if (reader.GetToc().TryGetValue(CardName_RDRESREF, out var rdResRefToc))
        {
            return rdResRefToc.FirstIndex;
        }

        Log.Error($"File did not contain this card: {CardName_RDRESREF}. File: " + sinFilePath);
        return 0;

    }

    /// <summary>
    /// Failures are only logged, not thrown. A caller such as HighestLoadCaseNumber then goes on
    /// with whatever file is in the folder.
    /// </summary>
    public static void CreateUserDataSifDefFileWithOnlyRdResRefEnabled(string outputFolder)
    {
        try
        {
            var outputPath = Path.Combine(outputFolder, UserDataSifDef);
            TryDelete.File(outputPath, 5);
            System.IO.File.WriteAllText(outputPath, UserDataSifDefContent);
        }
        catch (Exception)
        {
            Log.Error($"Error when deleting and/or creating the {UserDataSifDef} file in {outputFolder ?? "null"}");
        }
    }
}
