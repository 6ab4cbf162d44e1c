/*
 * Base for seismic operations. The constructor builds a node-number converter from the structure
 * file and a default validator. GetConvertedSeismicCards reads the acceleration cards and then the
 * displacement cards, gathering read errors into one exception. It then trial-converts the node
 * numbers, validates the cards against the target nodes in external numbering, and returns both
 * sets converted to internal numbering. ThrowExceptionIfErrors lets subclasses report errors from
 * both sets in external numbering.
 */
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.NewDataMerger.Validation;

namespace MELVENIX.Sesam.Wind.NewDataMerger.Seismic;

public abstract class SeismicOperatorBase
{
    protected readonly NodeNumberConverter NodeConverter;
    protected readonly SeismicDataConfiguration Configuration;
    /// <summary>
    /// This field isn't readonly, so a subclass can swap the validator after the base constructor
    /// runs.
    /// </summary>
    protected ISeismicNodesValidator NodesValidator;

    public abstract (bool, string) Execute();

    protected SeismicOperatorBase(SeismicDataConfiguration configuration)
    {
        Configuration = configuration;
        NodeConverter = new NodeNumberConverter(configuration.StructureFilePath);
        NodesValidator = new SeismicNodesValidator();
    }

    protected (Dictionary<int, List<BNDispl>>, Dictionary<int, List<BNDispl>>) GetConvertedSeismicCards()
    {
        // The internal node number where wind forces go is checked before any seismic file is
        // read.
        NodeConverter.CheckInternalNodeNumber(Configuration.WindMergeInternalNumberOfNodeWhereWindForcesShallBeApplied);
        var errorListAccelerations = new List<LoadsValidationError>();
        var accelerationCards =
            SeismicDataReader.ReadAndGroupCardsByNodeOrZLevelId(Configuration, true, true, errorListAccelerations);
        // Read errors from both files are joined so that one exception reports them all. The same
        // error list is cleared and reused for the displacement read.
        var exceptionMessage = string.Empty;
        if (errorListAccelerations.Any())
        {
            exceptionMessage = LoadsValidationError.CreateErrorMessage(errorListAccelerations) + " ";
            errorListAccelerations.Clear();
        }
        var displacementCards =
            SeismicDataReader.ReadAndGroupCardsByNodeOrZLevelId(Configuration, false, true, errorListAccelerations);
        if (errorListAccelerations.Any())
        {
            exceptionMessage += LoadsValidationError.CreateErrorMessage(errorListAccelerations);
        }
        if(!string.IsNullOrEmpty(exceptionMessage))
        {
            throw new WindDataException(exceptionMessage.Trim());
        }

        // This first pass uses onlyCheck true and discards its result. A WindDataException from
        // either set surfaces here, before validation.
        ConvertDisplacementAndAccelerationCardsToInternalNodeNumbers(accelerationCards, displacementCards, true);

        // Card keys are compared in external numbering, so the internal target numbers are
        // converted. The validator receives the dictionaries as returned by the reader.
        var validateNodeIdsOfNodesToApplySeismicValuesTo = NodeConverter.ConvertToExternalNodeNumbers(
            Configuration.InternalNodeNumbersToApplySeismicLoadsTo,
            Configuration.StructureFilePath
        );

        NodesValidator.CheckNodesInSeismicFiles(accelerationCards, displacementCards, Configuration, validateNodeIdsOfNodesToApplySeismicValuesTo);
        
        // The second pass does the conversion and returns the resulting pair.
        return ConvertDisplacementAndAccelerationCardsToInternalNodeNumbers(accelerationCards, displacementCards);
    }

    /// <summary>
    /// Conversion happens only for a non-empty dictionary when node IDs are in the file; otherwise
    /// the dictionary is returned unchanged. An acceleration failure is caught so that the
    /// displacement set is still tried, and both messages are joined with a space.
    /// </summary>
    private (Dictionary<int, List<BNDispl>>, Dictionary<int, List<BNDispl>>) ConvertDisplacementAndAccelerationCardsToInternalNodeNumbers(
        Dictionary<int, List<BNDispl>> accelerationCards,
        Dictionary<int, List<BNDispl>> displacementCards,
        bool onlyCheck = false
    )
    {
        var exceptionMessage = string.Empty;
        if(accelerationCards.Any() && Configuration.NodeIdsInSeismicFile)
        {
            try
            {
                accelerationCards = NodeConverter.ConvertCardsToInternalNodeNumbers(accelerationCards,
                    Configuration.SeismicAccelerationDataFile, onlyCheck);
            }
            catch (WindDataException e)
            {
                exceptionMessage = e.Message;
            }
        }

        if (displacementCards.Any() && Configuration.NodeIdsInSeismicFile)
        {
            try
            {
                displacementCards = NodeConverter.ConvertCardsToInternalNodeNumbers(displacementCards,
                    Configuration.SeismicDisplacementDataFile, onlyCheck);
            }
            catch (WindDataException e)
            {
                exceptionMessage = !string.IsNullOrEmpty(exceptionMessage) ? exceptionMessage + " " + e.Message : e.Message;
            }
        }

        if(!string.IsNullOrEmpty(exceptionMessage))
        {
            throw new WindDataException(exceptionMessage);
        }

        return (accelerationCards, displacementCards);
    }

    /// <summary>
    /// Errors are mapped to external node numbers before the message is built. The two messages are
    /// separated by a space only when both lists have errors.
    /// </summary>
    protected void ThrowExceptionIfErrors(List<LoadsValidationError> errorListAccelerations,
        List<LoadsValidationError> errorListDisplacements)
    {
        var exceptionMessage = string.Empty;
        if (errorListAccelerations.Any())
        {
            exceptionMessage = LoadsValidationError.CreateErrorMessage(
                NodeConverter.ConvertErrorsToExternalNodeNumbers(errorListAccelerations));
            if (errorListDisplacements.Any())
            {
                exceptionMessage += " ";
            }
        }

        if (errorListDisplacements.Any())
        {
            exceptionMessage += LoadsValidationError.CreateErrorMessage(
                NodeConverter.ConvertErrorsToExternalNodeNumbers(errorListDisplacements));
        }

        if (!string.IsNullOrEmpty(exceptionMessage))
        {
            throw new WindDataException(exceptionMessage);
        }
    }
}
