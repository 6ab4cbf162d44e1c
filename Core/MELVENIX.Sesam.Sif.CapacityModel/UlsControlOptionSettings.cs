namespace MELVENIX.Sesam.Sif.CapacityModel
{
  /// <summary>
  /// UlsControlOptionSettings holds the settings that controls
  /// the functionality of the Ultimate Limits States (ULS) capacity
  /// computations
  /// </summary>
  public class UlsControlOptionSettings
  {
    /// <summary>
    /// Constructor for default capacity control option settings.
    /// </summary>
    public UlsControlOptionSettings()
    {
      // PlaneStressWarningIsNotIssuedForPanel is true in every constructor and is the only setting
      // that can be changed after construction.
      PlaneStressWarningIsNotIssuedForPanel = true;
      ThrowForErrors = UlsThisModelEnums.UlsThrowForErrors.Yes;
      ThrowForWarnings = UlsThisModelEnums.UlsThrowForWarnings.No;
      WriteDebugInfo = UlsThisModelEnums.UlsWriteDebugInfo.No;
      // By default alpha and beta errors are not ignored, but plane stress errors are ignored, so
      // a panel is treated as if it were in plane stress.
      IgnoreAlphaError = UlsThisModelEnums.UlsIgnoreAlphaError.No;
      IgnoreBetaError = UlsThisModelEnums.UlsIgnoreBetaError.No;
      IgnorePlaneStressStateError = UlsThisModelEnums.UlsIgnorePlaneStressStateError.Yes;
      PerformRpc201TopologyCheck = UlsThisModelEnums.UlsPerformRpc201TopologyCheck.Yes;
    }

    /// <summary>
    /// Constructor for default capacity control option settings
    /// where the aplha behavioral check can be fully controlled.
    /// </summary>
    /// <param name="ignoreAlphaError">Flag for unit stiffness×length=const or not</param>
    public UlsControlOptionSettings(
        UlsThisModelEnums.UlsIgnoreAlphaError ignoreAlphaError
    )
    {
      // This is the same as the default constructor, except for the alpha setting.
      PlaneStressWarningIsNotIssuedForPanel = true;
      ThrowForErrors = UlsThisModelEnums.UlsThrowForErrors.Yes;
      ThrowForWarnings = UlsThisModelEnums.UlsThrowForWarnings.No;
      WriteDebugInfo = UlsThisModelEnums.UlsWriteDebugInfo.No;
      IgnoreAlphaError = ignoreAlphaError;
      IgnoreBetaError = UlsThisModelEnums.UlsIgnoreBetaError.No;
      IgnorePlaneStressStateError = UlsThisModelEnums.UlsIgnorePlaneStressStateError.Yes;
      PerformRpc201TopologyCheck = UlsThisModelEnums.UlsPerformRpc201TopologyCheck.Yes;
    }

    /// <summary>
    /// Constructor for non-default capacity control option settings.
    /// </summary>
    /// <param name="ignoreAlphaError">Flag for unit stiffness×length=const or not</param>
    /// <param name="ignoreBetaError">Flag for unit stiffness=const or be such that the stiffness has a physical meaning.</param>
    /// <param name="throwForErrors">Flag for throwing exceptions at error exceptions.</param>
    /// <param name="throwForWarnings">Flag for throwing exceptions at warning exceptions.</param>
    /// <param name="writeDebugInfo">Write or not write debug info.</param>
    /// <param name="ignorePlaneStressStateError">Flag for ignoring plane stress error on panels.</param>
    /// <param name="performRpc201TopologyCheck">Flag for performing RPC201 topology check.</param>
    public UlsControlOptionSettings(
       UlsThisModelEnums.UlsThrowForErrors throwForErrors,
       UlsThisModelEnums.UlsThrowForWarnings throwForWarnings,
       UlsThisModelEnums.UlsWriteDebugInfo writeDebugInfo,
       UlsThisModelEnums.UlsIgnoreAlphaError ignoreAlphaError,
       UlsThisModelEnums.UlsIgnoreBetaError ignoreBetaError,
       UlsThisModelEnums.UlsIgnorePlaneStressStateError ignorePlaneStressStateError,
       UlsThisModelEnums.UlsPerformRpc201TopologyCheck performRpc201TopologyCheck
       )
    {
      // Every setting except the panel warning switch comes from the caller.
      PlaneStressWarningIsNotIssuedForPanel = true;
      ThrowForErrors = throwForErrors;
      ThrowForWarnings = throwForWarnings;
      WriteDebugInfo = writeDebugInfo;
      IgnoreAlphaError = ignoreAlphaError;
      IgnoreBetaError = ignoreBetaError;
      IgnorePlaneStressStateError = ignorePlaneStressStateError;
      PerformRpc201TopologyCheck = performRpc201TopologyCheck;
    }

    /// <summary>
    /// PlaneStressWarningIsNotIssuedForPanel is a warning control switch
    /// when true = warning = not issue for panel, false = warning issue for panel.
    /// </summary>
    public bool PlaneStressWarningIsNotIssuedForPanel { get; set; }

    /// <summary>
    /// ThrowForErrors is a flag for switching throwing exceptions
    /// at error, when it is Yes, otherwise it is No.
    /// </summary>
    public UlsThisModelEnums.UlsThrowForErrors ThrowForErrors { get; }

    /// <summary>
    /// ThrowForWarnings is a flag for switching throwing exceptions
    /// at warnings, when it is Yes, otherwise it is No.
    /// </summary>
    public UlsThisModelEnums.UlsThrowForWarnings ThrowForWarnings { get; }

    /// <summary>
    /// WriteDebugInfo is a flag for switching writing debug info
    /// </summary>
    public UlsThisModelEnums.UlsWriteDebugInfo WriteDebugInfo { get; }

    /// <summary>
    /// IgnoreAlphaError is a flag for ignoring the alpha
    /// check error, when it is Yes
    /// </summary>
    public UlsThisModelEnums.UlsIgnoreAlphaError IgnoreAlphaError { get; }

    /// <summary>
    /// IgnoreBetaError is a flag for ignoring the beta
    /// check error, when it is Yes
    /// </summary>
    public UlsThisModelEnums.UlsIgnoreBetaError IgnoreBetaError { get; }

    /// <summary>
    /// IgnorePlaneStressStateError is a flag for ignoring plane stress check
    /// on panel, such that the panel whether in plane stress
    /// or not, it will treat it as being in plane stress, if it
    /// is Yes. When it is No, occurence of non-plane stress will
    /// be regarded as an error and optional termination,
    /// see ThrowForErrors member.
    /// </summary>
    public UlsThisModelEnums.UlsIgnorePlaneStressStateError IgnorePlaneStressStateError { get; }
    /// <summary>
    /// PerformRpc201TopologyCheck is a flag for performing the RPC201 topology check; all the
    /// constructors set it to Yes unless the caller gives another value.
    /// </summary>
    public UlsThisModelEnums.UlsPerformRpc201TopologyCheck PerformRpc201TopologyCheck { get; }
  }
}
