using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    /// <summary>
    /// Reads and edits the Wadam input file (WADAM1.FEM), a FEM file of SIF cards. The cards these classes use:
    /// <list type="bullet">
    /// <item>BODY: xm, ym, zm, phi, theta, psi: the position and rotation of the global model (read).</item>
    /// <item>ENVIRON: water depth, gravity (read).</item>
    /// <item>DEPTHS: the number of depths of the pressure results, then the depths (read: the number).</item>
    /// <item>HYDLIF: tank pressure requested; HYDTDENS: tank densities given (read: whether present).</item>
    /// <item>PRESSCOE: the hydrostatic pressure coefficient option (read; written 0 for a radiation run).</item>
    /// <item>DIFFLOAD or PRESMOT: formatted (1/0), depth coefficients (1/0): the run computes diffraction loads or
    /// the loads of a prescribed unit motion (written).</item>
    /// <item>PRESDOF: degree of freedom (1 to 6) of the prescribed unit motion, number of depths (written).</item>
    /// <item>DYNPRESS: 1: dynamic pressures are written (written).</item>
    /// <item>DATE: the stamp of the program that wrote the file (written first).</item>
    /// </list>
    /// A card's values fill whole lines of four, the last padded with zeros. Every other card is copied unchanged; a card that is written replaces the input's card of that name.
    /// </summary>
    public static class WadamInputFileWriter
    {
        public static (int depths, bool hasHDB, bool hasTank, int hydroPressureCoef) ReadWadamFileStats(string wadamFilePath)
        {
            var cards = ReadCards(wadamFilePath);
            return ((int)(Values(cards, "DEPTHS")?.FirstOrDefault() ?? 0), Values(cards, "HYDTDENS") != null, Values(cards, "HYDLIF") != null,
                (int)(Values(cards, "PRESSCOE")?.FirstOrDefault() ?? 0));
        }

        public static void ModifyWadamFileDiffractionLoads(string inputPath, string outputPath, bool formatted, bool depthCoefficient)
            => Modify(inputPath, outputPath, new SifData("DIFFLOAD", Flag(formatted), Flag(depthCoefficient)));

        public static void ModifyWadamFileHeadForPrescribedMotions(string inputPath, string outputPath, bool formatted, bool depthCoefficient)
            => Modify(inputPath, outputPath, new SifData("PRESMOT", Flag(formatted), Flag(depthCoefficient)));

        public static void ModifyWadamFileTailForPrescribedMotions(string inputPath, string outputPath, int idofId, int depths)
            => Modify(inputPath, outputPath, new SifData("PRESDOF", idofId, depths));

        public static void ModifyWadamFileDateAndAdjustForRadiation(string inputPath, string outputPath, int hydroPressureCoef,
            FileUpdateTracker fileUpdateTracker, bool radiation)
            => Modify(inputPath, outputPath, DateCard(fileUpdateTracker), new SifData("PRESSCOE", radiation ? 0 : hydroPressureCoef));

        internal static ISifData DateCard(FileUpdateTracker fileUpdateTracker) => new SifData("DATE", fileUpdateTracker.Data, fileUpdateTracker.TextList);

        /// <summary>The values of the first card of that name, or null when the file has none.</summary>
        internal static double[]? Values(List<ISifData> cards, string name) => cards.FirstOrDefault(c => c.Ident.Trim() == name)?.Data;

        internal static List<ISifData> ReadCards(string path)
        {
            using var reader = new SifReader(File.OpenRead(path));
            return reader.ReadAllCards();
        }

        /// <summary>Copies the input's cards to the output (which may be the input), with the given cards in place of theirs.</summary>
        internal static void Modify(string inputPath, string outputPath, params ISifData[] cards)
        {
            var kept = ReadCards(inputPath).Where(c => cards.All(n => n.Ident != c.Ident));
            var date = cards.Where(c => c.Ident.Trim() == "DATE");
            var all = date.Concat(kept).Concat(cards.Except(date)).ToList();
            using var writer = new SifWriter(File.Create(outputPath));
            all.ForEach(c => writer.WriteCard(c));
        }

        private static double Flag(bool value) => value ? 1 : 0;
    }
}
