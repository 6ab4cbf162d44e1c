/*
 * Holds what the element writer needs: the database manager it writes into, the model reader it
 * reads elements from, a logger, and an ElementTypeMapper that the constructor creates itself
 * rather than taking one from the caller.
 */
using MELVENIX.Sesam.SifApi.Core;
using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.Vtfx.Writers;

internal partial class ElementWriter
{
        private readonly ILogger logger;

        // considering that we are writing only one block
        private const int ElementId = 1;
        private readonly ISifDataReader modelReader;
        private readonly ElementTypeMapper elementMapper;
        private readonly DatabaseManager databaseManager;

        internal ElementWriter(DatabaseManager databaseManager, ISifDataReader modelReader, ILogger logger)
        {
            this.databaseManager = databaseManager;
            this.modelReader = modelReader;
            this.logger = logger;

            elementMapper = new ElementTypeMapper();
        }
    }
