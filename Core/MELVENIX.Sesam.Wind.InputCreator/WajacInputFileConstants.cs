/*
 * Shared names for Wajac input templates: card keywords such as WAVC, SEA and LOASIM, #-delimited
 * placeholder tags to be replaced with values, and text labels. Every placeholder except
 * SeaoptCtno is exactly ten characters, matching NormalWajacParameterLength and TenSpaces, so a
 * value padded to ten characters can replace a tag without shifting later columns. The class is
 * abstract with a protected constructor, so it can only be inherited, never created directly.
 */
namespace MELVENIX.Sesam.Wind.InputCreator;

public abstract class WajacInputFileConstants
{
    public const string WavcCard = "WAVC";
    public const string SpectrCard = "SPECTR";
    public const string WavcTime = "#WAVCTime#";
    public const string WavcHeight = "#...WAVCH#";
    public const string WavcPeriod = "#...WAVCT#";
    public const string WaviHeight1 = "#.....HS1#";
    public const string WaviHeight2 = "#.....HS2#";
    public const string WaviHeight1Bi = "#.....HS3#";
    public const string WaviHeight2Bi = "#.....HS4#";
    public const string WaviHeight = "#.WAVHGHT#";
    public const string WaviHeightBi = "#WAVHGHT2#";
    public const string WaviPeriod = "#..WAVPRD#";
    public const string WaviPeriodBi = "#.WAVPRD2#";
    public const string WaviPeriod1 = "#.....TP1#";
    public const string WaviPeriod2 = "#.....TP2#";
    public const string WaviPeriod1Bi = "#.....TP3#";
    public const string WaviPeriod2Bi = "#.....TP4#";
    public const string WaviPeekShape1 = "#.....SH1#";
    public const string WaviPeekShape2 = "#.....SH2#";
    public const string WaviPeekShape1Bi = "#.....SH3#";
    public const string WaviPeekShape2Bi = "#.....SH4#";
    public const string SeaCard = "SEA";
    public const string SeasimCard = "SEASIM";
    public const string BiSeaCard = "BISEA";
    public const string Ispect = "#..ISPECT#";
    public const string IspectBi = "#.ISPECT2#";
    public const string WaveHeight = "#......HS#";
    public const string WavePeriod = "#......TZ#";
    public const string Gamma = "#...GAMMA#";
    public const string GammaBi = "#..GAMMA2#";
    public const string LoasimCard = "LOASIM";
    public const string LoasimCtno = "#....CTNO#";
    public const string SeaoptCard = "SEAOPT";
    /// <summary>
    /// Five characters, unlike the ten-character tags above, so a value replacing it in place needs
    /// a different width.
    /// </summary>
    public const string SeaoptCtno = "#CTN#";
    public const string WaveHeightTxt = "Wave Height";
    public const string WaveHeight2Txt = "Wave Height2";
    public const string WavePeriodTxt = "Wave Period";
    public const string WavePeriod2Txt = "Wave Period2";
    public const string PeakShapeTxt = "Peak/Shape";
    public const string PeakShape2Txt = "Peak/Shape2";
    public const string Opti = "OPTI";
    public const string Gravity = "#.Gravity#";
    /// <summary>
    /// Width of one standard parameter field. Each ten-character tag occupies exactly one such
    /// field.
    /// </summary>
    public const int NormalWajacParameterLength = 10;
    internal const string TenSpaces = "          ";
    internal const string TitleText = "Sesam Wind Manager :";

    protected WajacInputFileConstants()
    {
    }
}
