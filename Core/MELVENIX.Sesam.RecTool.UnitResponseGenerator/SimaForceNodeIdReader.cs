using System.Collections.Generic;

using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.Parsers;
using MELVENIX.Sesam.RecTool.Sif;

using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    /// <summary>
    /// Finds internal node numbers of the FE model at the coordinates listed in a SIMA force file.
    /// </summary>
    public class SimaForceNodeIdReader
    {
        private readonly string simaForcePath;
        private readonly string femFilePath;
        ILogger? logger;
        Transformation3D transformation3D;

        /// <summary>
        /// Sima forces node reader. Detects node numbers associated with SIMA forces.
        /// </summary>
        /// <param name="simaForcePath">Sima force path.</param>
        /// <param name="femFilePath">Fem file local to the SIMA forces (since the program scales model to double precision smae scale as SIMA.</param>
        public SimaForceNodeIdReader(string simaForcePath, string femFilePath, ILogger? logger, Transformation3D transformation3D)
        {
            this.logger = logger;
            this.simaForcePath = simaForcePath;
            this.femFilePath = femFilePath;
            this.transformation3D = transformation3D;
        }

        /// <summary>
        /// Reads nodes only on beam elements for now!!
        /// </summary>
        /// <returns></returns>
        public IEnumerable<int> ReadInternalNodeIdFromBeams()
        {
            // Coordinates are read untransformed; the model transformation is applied only by the
            // node locator.
            var simaForceParser = new SimaForceParser(simaForcePath, LinearAlgebra.IdentityMatrix3x3);
            var subvertorCoordinates = simaForceParser.GetCoordinates();
            var nodeLocator = new NodeNumberLocator(femFilePath, transformation3D, true);
            var resultNodeNumbers = nodeLocator.GetNodeNumbersInternal(subvertorCoordinates);
            // Logs the external ids of the matched nodes so they can be checked against the model.
            var info = $"Node ids detected on " + simaForcePath + " are " + string.Join(",", nodeLocator.GetExtIds(resultNodeNumbers));
            logger?.LogInformation(info);
            return resultNodeNumbers;
        }
    }
}
