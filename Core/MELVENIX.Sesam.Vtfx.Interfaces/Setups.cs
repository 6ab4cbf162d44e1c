using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Vtfx.Core;

namespace MELVENIX.Sesam.Vtfx.Interfaces;

/// <summary>The output file: its name, whether it is binary, and who wrote it.</summary>
public class FileSettings
{
    public string Name { get; set; }

    public bool Binary { get; set; }

    public string ApplicationName { get; set; }

    public string VendorName { get; set; }

    public string Description { get; set; }
}

/// <summary>A model read through a SIF reader, and what of it is written.</summary>
public class ModelSetup
{
    public ISifDataReader SifModel { get; set; }

    public string ModelName { get; set; }

    public string ModelDescription { get; set; } = "";

    public SetType SetTypes { get; set; } = SetType.Elements;

    public bool IncludeResults { get; set; } = true;
}

/// <summary>Label and description of the case made when no case is defined.</summary>
public class CaseSettings
{
    public string CaseLabel { get; set; }

    public string Description { get; set; }
}

/// <summary>Colour (channels 0 to 1) and opacity (0 to 1) of the model's part.</summary>
public class PartsVisibilitySetup
{
    public float Opacity { get; set; } = 1f;

    public Color Color { get; set; } = new() { R = 0.8f, G = 0.8f, B = 0.8f };
}

/// <summary>How results above and below the legend range are shown, and in which colours.</summary>
public class LegendSetup
{
    public AboveBelowOptions AboveBelowOption { get; set; } = AboveBelowOptions.Auto;

    public Color AboveColor { get; set; } = new() { R = 1f, G = 0f, B = 1f };

    public Color BelowColor { get; set; } = new() { R = 0.5f, G = 0.5f, B = 0.5f };
}
