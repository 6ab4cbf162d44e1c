/*
 * Prepares a fresh execution folder for a unit response run and returns an open SIF unit load
 * writer whose date card is already written.
 */
using System.IO;

using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    internal class SifUnitLoadWriterFactory
    {
        private UnitResponseExecutionContext context;

        public SifUnitLoadWriterFactory(UnitResponseExecutionContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Recreates the execution folder, copies the FE models into it and opens a unit load writer.
        /// </summary>
        public SIFUnitLoadWriter InitSifUnitLoadWriter()
        {
            // Clearing the folder first keeps stale files from an earlier run out of it.
            DirectoryExtensions.DeleteFolder(context.ExecutionFolder, true, false, 5);
            Directory.CreateDirectory(context.ExecutionFolder);
            context.InputFolder.CopyFemFilesFromDirectory(context.ExecutionFolder, context.RemoveLoads);
            // The caller owns the returned writer and must dispose of it so that the FEM file is
            // written.
            var writer = new SIFUnitLoadWriter(context.SuperElementNumber, "sif", context.ExecutionFolder, context.Prefix);
            writer.WriteDateCard(new FileUpdateTracker(context.Host));
            return writer;
        }
    }
}
