using MELVENIX.Sesam.Sections;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.Core;
using System;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.CrossSection
{
	/// <summary> Double web plate girder methods. /// </summary>
	public static class MethodsDoubleWebPlateGirder
	{
		/// <summary> Computes the general cross-section. </summary>
		/// <param name="spi"> The spi. </param>
		/// <returns> A <see cref="SectionGeneral" />. </returns>
		public static SectionGeneral ComputeGeneralSection(SectionParametersIndependent spi)
		{
			// Input is accepted only when flange width, flange thickness, height, web thickness
			// and web spacing are all strictly positive; anything else, including null, falls
			// through to the capacity model exception.
			if (spi is not null && CheckSectionDoubleWebPlateGirderInput(spi))
			{
				// The cast to Section lets GetGeneralSection be called through the base type; both
				// the outer and inner fillet radii are passed on.
				var section = (Section)new SectionDoubleWebPlateGirder(spi.Height, spi.FlangeWidth, spi.WebThickness, spi.WebSpacing, spi.FlangeThickness, CommonSectionMethods.GetFilletRadius(spi), CommonSectionMethods.GetFilletRadiusInner(spi));
				return section.GetGeneralSection();
			}

			throw new SesamCoreUlsCapacityModelException("MethodsDoubleWebPlateGirder.ComputeGeneralSection -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.DoubleWebPlateGirder);
		}

		/// <summary> Computes the section moduli. </summary>
		/// <param name="spi"> The spi. </param>
		/// <returns> A <see cref="CommonSectionMethods.SectionModuli" />. </returns>
		public static CommonSectionMethods.SectionModuli ComputeSectionModuli(SectionParametersIndependent spi)
		{
			if (spi is not null && CheckSectionDoubleWebPlateGirderInput(spi))
			{
				return ComputeSectionModuliSectionDoubleWebPlateGirder(spi.FlangeWidth, spi.FlangeThickness, spi.Height, spi.WebThickness, CommonSectionMethods.GetFilletRadius(spi), CommonSectionMethods.GetFilletRadiusInner(spi), spi.WebSpacing);
			}

			throw new SesamCoreUlsCapacityModelException("MethodsDoubleWebPlateGirder.ComputeSectionModuli -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.DoubleWebPlateGirder);
		}

		/// <summary>
		/// Gets the height of the web.
		/// </summary>
		/// <param name="spi"> The spi. </param>
		/// <returns> The web height. </returns>
		public static double GetWebHeight(SectionParametersIndependent spi)
		{
			if (spi is not null && CheckSectionDoubleWebPlateGirderInput(spi))
			{
				// Both flanges have the same thickness, so the clear web height is the total
				// height less two flange thicknesses, e.g. 400 - 2 * 20 = 360.
				return spi.Height - 2.0 * spi.FlangeThickness;
			}

			throw new SesamCoreUlsCapacityModelException("MethodsDoubleWebPlateGirder.GetWebHeight -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.DoubleWebPlateGirder);
		}

		/// <summary>
		/// Gets the thickness of the web.
		/// </summary>
		/// <param name="spi"> The spi. </param>
		/// <returns> The web thickness. </returns>
		public static double GetWebThickness(SectionParametersIndependent spi)
		{
			if (spi is not null && CheckSectionDoubleWebPlateGirderInput(spi))
			{
				// The two webs are reported as one combined thickness, e.g. two 10 mm webs give
				// 20.
				return 2.0 * spi.WebThickness;
			}

			throw new SesamCoreUlsCapacityModelException("MethodsDoubleWebPlateGirder.GetWebThickness -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.DoubleWebPlateGirder);
		}

		/// <summary>
		/// Gets the plate outstand beyond the web/stiffener.
		/// </summary>
		/// <param name="spi"> The spi. </param>
		/// <returns> The plate outstand. </returns>
		public static double GetPlateOutstand(SectionParametersIndependent spi)
		{
			if (spi is not null && CheckSectionDoubleWebPlateGirderInput(spi))
			{
				// Outstand per side is half of what remains of the flange after the web spacing
				// and one web thickness, e.g. 0.5 * (500 - 300 - 10) = 95; it is clamped at zero
				// when the webs span the full flange.
				return Math.Max(0.0, 0.5 * (spi.FlangeWidth - spi.WebSpacing - spi.WebThickness));
			}

			throw new SesamCoreUlsCapacityModelException("MethodsDoubleWebPlateGirder.GetPlateOutstand -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.DoubleWebPlateGirder);
		}

		/// <summary>
		/// Gets the width of the flange.
		/// </summary>
		/// <param name="spi"> The spies. </param>
		/// <returns> The flange width. </returns>
		public static double GetFlangeWidth(SectionParametersIndependent spi)
		{
			if (spi is not null && CheckSectionDoubleWebPlateGirderInput(spi))
			{
				return spi.FlangeWidth;
			}

			throw new SesamCoreUlsCapacityModelException("MethodsDoubleWebPlateGirder.GetFlangeWidth -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.DoubleWebPlateGirder);
		}

		/// <summary>
		/// Gets the flange thickness.
		/// </summary>
		/// <param name="spi"> The spies. </param>
		/// <returns> The flange thickness. </returns>
		public static double GetFlangeThickness(SectionParametersIndependent spi)
		{
			if (spi is not null && CheckSectionDoubleWebPlateGirderInput(spi))
			{
				return spi.FlangeThickness;
			}

			throw new SesamCoreUlsCapacityModelException("MethodsDoubleWebPlateGirder.GetFlangeThickness -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.DoubleWebPlateGirder);
		}

		/// <summary> Check section double web plate girder input. </summary>
		/// <param name="spi"> The spi. </param>
		/// <returns> True if it succeeds, false if it fails. </returns>
		private static bool CheckSectionDoubleWebPlateGirderInput(SectionParametersIndependent spi)
		{
#pragma warning disable MA0015 // Specify the parameter name in ArgumentException
			// Every dimension must be strictly positive, so a zero web spacing is rejected as
			// well.
			if (spi is not null && spi.FlangeWidth > 0 && spi.FlangeThickness > 0 && spi.Height > 0 && spi.WebThickness > 0 && spi.WebSpacing > 0)
			{
				return true;
			}

			return false;
		}

		/// <summary> Computes section moduli section double web plate girder. </summary>
		/// <param name="flangeWidth">       Width of the flange. </param>
		/// <param name="flangeThickness">   The thickness of the flange. </param>
		/// <param name="height">            The height. </param>
		/// <param name="webThickness">      The web thickness. </param>
		/// <param name="filletRadius">      The fillet radius. </param>
		/// <param name="filletRadiusInner"> The fillet radius (inner) </param>
		/// <param name="webSpacing">        The web spacing. </param>
		/// <returns> A <see cref="CommonSectionMethods.SectionModuli" />. </returns>
		public static CommonSectionMethods.SectionModuli ComputeSectionModuliSectionDoubleWebPlateGirder(double flangeWidth, double flangeThickness, double height, double webThickness, double filletRadius, double filletRadiusInner, double webSpacing)
		{
			// local measures
			double webHeight = height - 2.0 * flangeThickness;
			// Flange centroid measured from mid height, so each flange sits at half the height
			// less half its own thickness, e.g. 0.5 * 400 - 0.5 * 20 = 190.
			double flangeCogZ = 0.5 * height - 0.5 * flangeThickness;
			// The webs sit at plus and minus half the web spacing from the vertical centre line.
			double cogCenter = 0.5 * webSpacing;
			// 0.224 * r is used as the offset of a fillet's centroid from the corner it fills.
			double topWebBarCogZ = 0.5 * webHeight - 0.224 * filletRadius;
			double rightWebCog = cogCenter + 0.5 * webThickness + 0.224 * filletRadius;
			double leftWebCog = cogCenter - 0.5 * webThickness - 0.224 * filletRadius;
			// Fillet area is the square r * r less the quarter circle, r^2 * (1 - pi/4); e.g. r =
			// 10 gives about 21.46.
			double fillet = Math.Pow(filletRadius, 2) * (1.0 - (Math.PI / 4.0));
			// The section is treated as doubly symmetric, so the extreme fibres lie at half the
			// flange width and half the height from the centroid.
			double totPlateYCog = 0.5 * flangeWidth;
			double totPlateZCog = 0.5 * height;

			// local inertia
			double iTopFlangeY = 2 * (flangeWidth * Math.Pow(flangeThickness, 3) / 12.0) + 2 * (flangeWidth * flangeThickness * Math.Pow(flangeCogZ, 2));
			// Own inertia of the two webs about the horizontal axis; they sit on that axis, so no
			// parallel-axis term is added.
			double topWebZ = 2 * webThickness * Math.Pow(webHeight, 3) / 12.0;
			// Eight fillets, four per web, each treated as a point area at the fillet centroid
			// height.
			double topWebFillets = 8 * fillet * Math.Pow(topWebBarCogZ, 2);
			var iTop = iTopFlangeY + topWebZ + topWebFillets;

			// Own inertia of both flanges about the vertical axis; they are centred on it, so no
			// offset term is added.
			double iBottomFlangeZ = 2 * (flangeThickness * Math.Pow(flangeWidth, 3) / 12.0);
			// Webs add their own inertia plus a parallel-axis term at half the web spacing.
			double lowerWebs = 2 * (webHeight * Math.Pow(webThickness, 3) / 12.0) + 2 * (webHeight * webThickness * Math.Pow(cogCenter, 2));
			// Fillets on the outer and inner faces of the webs are taken at different lever arms,
			// four at each.
			double lowerWebFillets = 4.0 * fillet * Math.Pow(rightWebCog, 2) + 4.0 * fillet * Math.Pow(leftWebCog, 2);
			var iBottom = iBottomFlangeZ + lowerWebs + lowerWebFillets;

			// local modulus
			var sYTop = iTop / totPlateZCog;
			// Top and bottom moduli are equal because the section is symmetric about the
			// horizontal axis.
			var sYBottom = iTop / totPlateZCog;
			var sZRight = iBottom / totPlateYCog;
			var sZLeft = iBottom / totPlateYCog;

			// No lateral axis shift; the extreme fibres lie at plus and minus half the height.
			CommonSectionMethods.SectionEccentricity sectionEccentricity = new CommonSectionMethods.SectionEccentricity(0.0, totPlateZCog, -totPlateZCog);
			CommonSectionMethods.SectionSymmetry sectionSymmetry = new CommonSectionMethods.SectionSymmetry(true, true);
			// This section is never reduced to a slender bar or T section, so an empty parameter
			// set is passed.
			CommonSectionMethods.SimplifiedSection simplifiedSection = new CommonSectionMethods.SimplifiedSection(CommonSectionMethods.SlenderBarOrTSection.NotSlenderBarOrTSection, new SectionParametersIndependent());
			CommonSectionMethods.SectionModuli baseSectionModuli = new CommonSectionMethods.SectionModuli(sYTop, sYBottom, sZRight, sZLeft, totPlateYCog, totPlateYCog, totPlateZCog, totPlateZCog, totPlateYCog, -totPlateYCog, totPlateYCog, -totPlateYCog, sectionEccentricity, sectionSymmetry, simplifiedSection);
			return baseSectionModuli;
		}
	}
}
