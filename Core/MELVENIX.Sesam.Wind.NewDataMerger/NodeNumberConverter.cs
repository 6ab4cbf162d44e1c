/*
 * Maps node numbers between the external and internal numbering of a structure FEM file, using two
 * dictionaries built once from its GNODE cards. The check methods throw for an unknown number. The
 * conversion methods translate single numbers, lists or cards, gathering every unknown number
 * before throwing one WindDataException that lists them all. Node number 0 is treated as ignored
 * and maps to itself in both directions. Error messages name both the source file and the
 * structure file, whose name is kept from construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using MELVENIX.Sesam.Wind.Helpers.FEMFile;
using MELVENIX.Sesam.Wind.Helpers.String;
using MELVENIX.Sesam.Wind.Logger;
using MELVENIX.Sesam.Wind.NewDataMerger.Cards;
using MELVENIX.Sesam.Wind.NewDataMerger.Validation;

namespace MELVENIX.Sesam.Wind.NewDataMerger
{
    public class NodeNumberConverter
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Put in place of a number that has no mapping. The list conversions throw afterwards, so
        /// it only remains in results from ConvertErrorsToExternalNodeNumbers.
        /// </summary>
        internal const int IncorrectNodeNumber = -1;
        internal const int IgnoredNodeNumber = 0;

        private const int GnodeExternalNodeNumberIndex = 0;
        private const int GnodeInternalNodeNumberIndex = 1;
        private readonly string structureFileName;

        private readonly Dictionary<int, int> internalToExternal = new Dictionary<int, int>();
        private readonly Dictionary<int, int> externalToInternal = new Dictionary<int, int>();

        public NodeNumberConverter(string structureFilePath)
        {
            if (string.IsNullOrEmpty(structureFilePath))
            {
                throw new ArgumentException("No FEM-file provided.");
            }

            if (!File.Exists(structureFilePath))
            {
                throw new WindDataException($"FEM-file: {structureFilePath} does not exist.");
            }

            structureFileName = Path.GetFileName(structureFilePath);
            // Each GNODE card holds the external number in its first data entry and the internal
            // number in its second.
            var gnodes = MELVENIX.Sesam.Wind.Helpers.FEMFile.Cards.GetCardsWithName(MELVENIX.Sesam.Wind.Helpers.FEMFile.Cards.ReadCardsFromFile(structureFilePath), "GNODE");
            // With no GNODE cards both maps stay empty, and the 0 entry below is not added either.
            if (gnodes == null)
            {
                return;
            }

            foreach (var card in gnodes)
            {
                int externalNodeNumber = card.Data[GnodeExternalNodeNumberIndex].ToInt();
                int internalNodeNumber = card.Data[GnodeInternalNodeNumberIndex].ToInt();
                // A repeated number overwrites the earlier entry, so the last card wins.
                internalToExternal[internalNodeNumber] = externalNodeNumber;
                externalToInternal[externalNodeNumber] = internalNodeNumber;
            }

            // Added after the loop, so 0 maps to 0 even if a card used it.
            internalToExternal[IgnoredNodeNumber] = IgnoredNodeNumber;
            externalToInternal[IgnoredNodeNumber] = IgnoredNodeNumber;
        }

        /// <summary>
        /// Passes silently for 0 and for any known number; otherwise it throws, naming the
        /// structure file.
        /// </summary>
        public void CheckInternalNodeNumber(int internalNodeNumber)
        {
            if (internalNodeNumber == IgnoredNodeNumber) return;

            if (!internalToExternal.ContainsKey(internalNodeNumber))
            {
                throw new WindDataException($"The provided internal node number ({internalNodeNumber}) for the interface point does not exist in '{structureFileName}'.");
            }
        }

        public void CheckExternalNodeNumber(int externalNodeNumber)
        {
            if (externalNodeNumber == IgnoredNodeNumber) return;

            if (!externalToInternal.ContainsKey(externalNodeNumber))
            {
                throw new WindDataException($"The provided external node number ({externalNodeNumber}) for the interface point does not exist in '{structureFileName}'.");
            }
        }

        public int ConvertToExternalNodeNumber(int internalNodeNumber)
        {
            CheckInternalNodeNumber(internalNodeNumber);
            return internalToExternal[internalNodeNumber];
        }

        public List<int> ConvertToExternalNodeNumbers(IEnumerable<int> internalNodeNumbers, string sourceFileNameOrPath)
        {
            var nonExistent = new List<int>();
            // ToList makes the lambda run for every input before nonExistent is checked, so the
            // error lists all unknown numbers, not just the first.
            var result = internalNodeNumbers
                .Select(internalNodeNumber =>
                {
                    if (internalToExternal.ContainsKey(internalNodeNumber))
                    {
                        return internalToExternal[internalNodeNumber];
                    }
                    else
                    {
                        nonExistent.Add(internalNodeNumber);
                        return IncorrectNodeNumber;
                    }
                })
                .ToList();

            if (nonExistent.Any())
            {
                ThrowError(nonExistent, sourceFileNameOrPath, "internal");
            }

            return result;
        }

        public List<int> ConvertToInternalNodeNumbers(IEnumerable<int> externalNodeNumbers, string sourceFileNameOrPath)
        {
            var nonExistent = new List<int>();
            var result = externalNodeNumbers
                .Select(externalNodeNumber =>
                {
                    if (externalToInternal.TryGetValue(externalNodeNumber, out int internalNodeNumber))
                    {
                        return internalNodeNumber;
                    }
                    else
                    {
                        nonExistent.Add(externalNodeNumber);
                        return IncorrectNodeNumber;
                    }
                })
                .ToList();

            if (nonExistent.Any())
            {
                ThrowError(nonExistent, sourceFileNameOrPath, "external");
            }

            return result;
        }

        public Dictionary<int, List<TCardT>> ConvertCardsToInternalNodeNumbers<TCardT>(Dictionary<int, List<TCardT>> cards, string sourceFileNameOrPath, bool onlyCheck = false) where TCardT : class, ICardWithNode
        {
            var nonExistent = new List<int>();
            var result = new Dictionary<int, List<TCardT>>();
            // Cards are regrouped under their internal number, whatever key they had in the input.
            // Each card's NodeNumber is changed in place, so the caller's cards change too,
            // including those handled before an unknown number causes the throw.
            foreach (var key in cards.Keys)
            {
                foreach (var card in cards[key])
                {
                    int externalNodeNumber = card.NodeNumber;

                    if (!externalToInternal.ContainsKey(externalNodeNumber))
                    {
                        nonExistent.Add(externalNodeNumber);
                        continue;
                    }

                    // In check-only mode nothing is converted and the returned dictionary is
                    // empty; only the exception matters.
                    if (onlyCheck)
                    {
                        continue;
                    }

                    int internalNodeNumber = externalToInternal[card.NodeNumber];
                    if (!result.ContainsKey(internalNodeNumber))
                    {
                        result.Add(internalNodeNumber, new List<TCardT>());
                    }

                    card.NodeNumber = internalNodeNumber;
                    result[internalNodeNumber].Add(card);
                }
            }

            if (nonExistent.Any())
            {
                ThrowError(nonExistent, sourceFileNameOrPath, "external");
            }

            return result;
        }

        public List<LoadsValidationError> ConvertErrorsToExternalNodeNumbers(List<LoadsValidationError> errors)
        {
            // The errors are changed in place and the same list is returned.
            foreach (var error in errors)
            {
                // If no match, new value is -1 since external node numbers should be > 0
                error.NodeNumber = internalToExternal.GetValueOrDefault(error.NodeNumber, IncorrectNodeNumber);
            }

            return errors;
        }

        private void ThrowError(List<int> nonExistent, string sourceFileNameOrPath, string externalOrInternal)
        {
            StringBuilder sb = new StringBuilder();
            // Duplicates are dropped so each unknown number appears once, and the count selects
            // singular or plural wording through the Formatting helpers.
            nonExistent = nonExistent.Distinct().ToList();
            string sourceFileName = Path.GetFileName(sourceFileNameOrPath);
            int count = nonExistent.Count;
            sb.Append($"The following {externalOrInternal} node number{Formatting.PluralS(count)} " +
                $"that {Formatting.HasOrHave(count)} been specified in '{sourceFileName}' {Formatting.DoOrDoes(count)} not exist in '{structureFileName}': ");
            for (int i = 0; i < count; i++)
            {
                if (i > 0) sb.Append(", ");
                sb.Append(nonExistent[i]);
            }
            sb.Append('.');
            // The message passes through Log.Debug before the exception is thrown, so this method
            // never returns normally.
            throw new WindDataException(Log.Debug(sb.ToString()));
        }
    }
}
