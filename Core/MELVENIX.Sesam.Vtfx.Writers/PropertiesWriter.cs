/*
 * Checks and writes the visual settings of a post-processing case. SetProperties builds one
 * property collection per case: part settings are always included, result selection and legend
 * sets only when a scalar or displacement result is chosen, and a state selection only when a
 * state is given. The whole collection is then stored on the case. The Validate methods check that
 * color components and opacity are in the 0 to 1 range and are used before a case is created.
 */
using Ceetron.CeetronEnvision;
using Ceetron.CeetronEnvision.VTFx;
using MELVENIX.Sesam.Vtfx.Core;
using MELVENIX.Sesam.Vtfx.Interfaces;
using System;
using System.Linq;

namespace MELVENIX.Sesam.Vtfx.Writers;

internal class PropertiesWriter
{
    internal void SetProperties(Case currentCase, CaseDefinition caseToCreate)
    {
        // Creation properties
        var casePropertiesBlock = new PropertySetCollection();

        var creationPropertiesBlock = new PropertySet("part_settings");
        // Always points the part settings at geometry index 0 and part id 1, matching the single
        // part written by ModelWriter.
        creationPropertiesBlock.setValue("context_geometry_index", new Variant(0u));
        creationPropertiesBlock.setValue("context_part_id", new Variant(1));

        if (caseToCreate.PartsVisibilitySetup != null)
        {
            var partsVisibilitySetup = caseToCreate.PartsVisibilitySetup;
            // Opacity and color are only written when a visibility setup exists; otherwise the
            // viewer's defaults apply.
            creationPropertiesBlock.setValue("opacity", new Variant(partsVisibilitySetup.Opacity));
            creationPropertiesBlock.setValue("color",
                new Variant(new Color3f(partsVisibilitySetup.Color.R, partsVisibilitySetup.Color.G,
                    partsVisibilitySetup.Color.B)));
        }

        casePropertiesBlock.addPropertySet(creationPropertiesBlock);

        if (caseToCreate.DisplacementResultId.HasValue || caseToCreate.ScalarResultId.HasValue)
        {
            SetResultProperties(currentCase, caseToCreate, casePropertiesBlock);
        }

        if (caseToCreate.State.HasValue)
        {
            var stateSelectionPropertySetBlock = new PropertySet("state_selection");
            // The state selection holds exactly one state id, wrapped as an array.
            var variants = (new[]
            {
                new Variant(caseToCreate.State.Value)
            }).AsEnumerable();
            stateSelectionPropertySetBlock.setValue("state_ids", new Variant(new VariantArr(variants)));
            casePropertiesBlock.addPropertySet(stateSelectionPropertySetBlock);
        }

        // A rejected property collection becomes an exception, so a case is never left with some
        // of its properties set.
        if (!currentCase.setProperties(casePropertiesBlock))
        {
            throw new Exception("Error when writing case properties.");
        }
    }

    internal void ValidateColors(LegendSetup legendSetup)
    {
        ValidateColor(legendSetup.AboveColor);
        ValidateColor(legendSetup.BelowColor);
    }

    internal void ValidateColor(Color color)
    {
        // Both limits are included: a component of 1.0 passes and 1.01 throws.
        if (color.R < 0f || color.R > 1f
                         || color.G < 0f || color.G > 1f
                         || color.B < 0f || color.B > 1f)
        {
            throw new ArgumentException($"Color values needs to be between {0f} and {1f}");
        }
    }

    internal void ValidatePartsVisibilitySetup(PartsVisibilitySetup partsVisibilitySetup)
    {
        if (partsVisibilitySetup.Opacity < 0f || partsVisibilitySetup.Opacity > 1f)
        {
            throw new ArgumentException("Opacity needs to be in range 0.0 - 1.0.");
        }
    }

    /// <summary>
    /// The result selection can name a scalar result for fringes, a displacement result, or both.
    /// The legend color mapper is added only when a LegendSetup exists. The color legend overlay is
    /// always added, even when only a displacement result is chosen.
    /// </summary>
    private void SetResultProperties(Case currentCase, CaseDefinition caseToCreate, PropertySetCollection casePropertiesBlock)
    {
        var resultSelectionsPropertySetBlock = new PropertySet("result_selection");

        if (caseToCreate.ScalarResultId.HasValue)
        {
            resultSelectionsPropertySetBlock.setValue("fringes_result_id", new Variant(caseToCreate.ScalarResultId.Value));
        }

        if (caseToCreate.DisplacementResultId.HasValue)
        {
            resultSelectionsPropertySetBlock.setValue("displacement_result_id",
                new Variant(caseToCreate.DisplacementResultId.Value));
        }

        casePropertiesBlock.addPropertySet(resultSelectionsPropertySetBlock);


        if (caseToCreate.LegendSetup != null)
        {
            var legendSetup = caseToCreate.LegendSetup;
            var aboveColor = legendSetup.AboveColor;
            var belowColor = legendSetup.BelowColor;
            var colorMapperPropertySetBlock = new PropertySet("color_mapper_filled_contours_uniform");
            if (caseToCreate.ScalarResultId.HasValue)
            {
                colorMapperPropertySetBlock.setValue("context_result_id", new Variant(caseToCreate.ScalarResultId.Value));
            }

            colorMapperPropertySetBlock.setValue("above_range_color",
                new Variant(new Color3f(aboveColor.R, aboveColor.G, aboveColor.B)));
            colorMapperPropertySetBlock.setValue("below_range_color",
                new Variant(new Color3f(belowColor.R, belowColor.G, belowColor.B)));
            casePropertiesBlock.addPropertySet(colorMapperPropertySetBlock);
        }

        var overlayColorLegendPropertySetBlock = new PropertySet("overlay_color_legend");

        if (caseToCreate.ScalarResultId.HasValue)
        {
            overlayColorLegendPropertySetBlock.setValue("context_result_id",
                new Variant(caseToCreate.ScalarResultId.Value));
        }

        if (caseToCreate.LegendSetup != null)
        {
            // The option's enum name in lower case is written as the marker mode text.
            overlayColorLegendPropertySetBlock.setValue("above_below_range_marker_mode",
                new Variant(caseToCreate.LegendSetup.AboveBelowOption.ToString().ToLower()));
        }

        casePropertiesBlock.addPropertySet(overlayColorLegendPropertySetBlock);
    }
}
