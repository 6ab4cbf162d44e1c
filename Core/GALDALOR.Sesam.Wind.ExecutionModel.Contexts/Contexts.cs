namespace GALDALOR.Sesam.Wind.ExecutionModel.Contexts
{
    /// <summary>What the wind-merge step needs: the structure file number, the interface node and the time increment.</summary>
    public class WindMergeData
    {
        public int FemFileNumber { get; set; } = 1;
        public int InterfaceNodeInternalNodeNumber { get; set; }
        public int InterfaceNodeExternalNodeNumber { get; set; }
        public string FilePrefix { get; set; }
        public double TimeIncrement { get; set; }
    }

    /// <summary>What the seismic-acceleration merge step needs.</summary>
    public class SeismicAccelerationMergeData
    {
        public double TimeIncrement { get; set; }
    }

    /// <summary>What the Wajac step needs beside the combination: the sea state's simulation length.</summary>
    public class WajacContext
    {
        public double SeastateSimlength { get; set; }
    }

    /// <summary>A SesamCore check: its command (journal) file and the capacity model it checks.</summary>
    public class SesamCoreCheckInput
    {
        public string CommandFilePath { get; set; }
        public string ModelFilePath { get; set; }
    }

    /// <summary>The SesamCore code checks a load case runs: hot spot and screening.</summary>
    public class SesamCoreContext
    {
        public SesamCoreCheckInput HotSpotCheckInput { get; set; }
        public SesamCoreCheckInput ScreeningCheckInput { get; set; }
        public bool RunHotSpotsCheck => HotSpotCheckInput != null;
        public bool RunScreeningCheck => ScreeningCheckInput != null;
        /// <summary>SesamCore writes its debug output.</summary>
        public bool Debug { get; set; }
        /// <summary>Further SesamCore command-line arguments the user gives.</summary>
        public string ExtraCmdLineArgs { get; set; }
    }

    /// <summary>The BHawC or VTS/Flex5 time series to convert to an interface file, and its channels when chosen by hand.</summary>
    public class BHawCAndVtsToInterfaceContext
    {
        public string FileToConvert { get; set; }
        public bool ManualChannelInput { get; set; }
        public int UserDefinedFx { get; set; }
        public int UserDefinedFy { get; set; }
        public int UserDefinedFz { get; set; }
        public int UserDefinedMx { get; set; }
        public int UserDefinedMy { get; set; }
        public int UserDefinedMz { get; set; }
    }

    /// <summary>Files to delete after a chain: the patterns to delete and those to keep.</summary>
    public class DeleteSpecification
    {
        public List<string> DeletePatterns { get; set; } = new();
        public List<string> ExcludePatterns { get; set; } = new();
    }

    /// <summary>The clean-up of a load case folder.</summary>
    public class CleanUpData
    {
        public List<DeleteSpecification> CleanUpSpecifications { get; set; }
        public string FolderString { get; set; }
    }
}
