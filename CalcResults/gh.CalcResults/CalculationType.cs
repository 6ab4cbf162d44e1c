/*
 * Assigns fixed integer codes to calculation kinds, so each member's number must stay exactly as
 * written. The codes are sparse: -5 to -1 come before the concrete types, 0 to 2, 34, 36, 37 and
 * 39 are unused, and UserDefined stands alone at 1000, so an int cast to this type may hold a
 * value with no named member.
 */
namespace gh.CalcResults
{
    /// <summary>
    /// Enumeration of calculation types corresponding to gh::CRCoreLib::GHBladedCommon::CalculationType in the C++ DLL
    /// </summary>
    public enum CalculationType : int
    {
        AllCalculationTypes = -5,
        AllTurbineSimulations = -4,
        AllSupportingCalculations = -3,
        AllPostProcessingCalculations = -2,
        /// <summary>
        /// Sits between the negative All entries and the first concrete type, 3.
        /// </summary>
        Unknown = -1,
        WindTurbulence = 3,
        AerodynamicInformation = 4,
        PerformanceCoefficients = 5,
        SteadyPowerCurve = 6,
        SteadyOperationalLoads = 7,
        SteadyParkedLoads = 8,
        DynamicPowerCurve = 9,
        PowerProductionSimulation = 10,
        NormalStopSimulation = 11,
        EmergencyStopSimulation = 12,
        StartUpSimulation = 13,
        IdlingSimulation = 14,
        ParkedSimulation = 15,
        BasicStatistics = 16,
        FourierHarmonicsAnalysis = 17,
        PeriodicComponentAnalysis = 18,
        ExtremePredictionAnalysis = 19,
        AutoSpectralDensityAnalysis = 20, 
        CrossSpectralDensityAnalysis = 21,
        ProbabilityDensityAnalysis = 22,
        PeakAnalysis = 23,
        LevelCrossingFrequencyAnalysis = 24,
        RainflowCycleAnalysis = 25,
        FatigueAnalysis = 26,
        AnnualEnergyYieldAnalysis = 27,
        ChannelCombination = 28,
        UltimateLoadsAnalysis = 29,
        UltimateLoadCasesAnalysis = 30,
        FlickerAnalysis = 31,
        EarthquakeGeneration = 32,
        ModelLinearisation = 33,
        ExtremeLoadExtrapolation = 35,
        ElectricalPerformance = 38,
        SeaState = 40,
        MooringStiffness = 41,
        /// <summary>
        /// Kept far above the highest built-in code, 41.
        /// </summary>
        UserDefined = 1000
    };
}
