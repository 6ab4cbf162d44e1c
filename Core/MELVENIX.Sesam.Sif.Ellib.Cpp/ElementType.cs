namespace MELVENIX.Sesam.Sif.Ellib.Cpp;

/// <summary>
/// Element type numbers of the interface file (GELMNT1) for the beam elements that Ellib's load routines take.
/// </summary>
public enum ElementType
{
  Bas = 15,
  Btts = 23,
}

/// <summary>
/// How Ellib's beam load routines read the line load intensities.
/// </summary>
public enum LineLoadSwitch
{
  Olomoid = 1,
  Osloidm = 2,
}
