using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>A stiffener/girder axis deviates more than the alpha tolerance.</summary>
public class SesamCoreUlsAlphaLimitExceededException : SesamCoreUlsCapacityModelException
{
    public SesamCoreUlsAlphaLimitExceededException(string message) : base(message)
    {
    }
}

/// <summary>A stress extraction line deviates more than the beta tolerance.</summary>
public class SesamCoreUlsBetaLimitExceededException : SesamCoreUlsCapacityModelException
{
    public SesamCoreUlsBetaLimitExceededException(string message) : base(message)
    {
    }
}
