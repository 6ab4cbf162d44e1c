namespace MELVENIX.Sesam.Results.Floating.Core;

/// <summary>
/// Damage values of one check point kind (an element's sides, a hot spot's directions).
/// </summary>
public interface ISesamDamageData;
