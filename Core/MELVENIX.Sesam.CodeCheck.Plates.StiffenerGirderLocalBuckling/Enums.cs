namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerGirderLocalBuckling
{

  public enum CrossSectionClass
  {
    NotSet = 0,
    I = 1,
    II = 2,
    III = 3,
    IV = 4
  }

  public enum SectionDirection
  {
    Longitudinal,
    Transverse
  }
}
