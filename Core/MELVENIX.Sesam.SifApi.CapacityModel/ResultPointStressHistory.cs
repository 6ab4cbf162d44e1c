namespace MELVENIX.Sesam.SifApi.CapacityModel;

/// <summary>   History of principal stress values for a single result point. </summary>
public readonly record struct ResultPointStressHistory(int ResultPointNumber, int PrincipalStressComponent, IReadOnlyList<double> PrincipalStresses);
