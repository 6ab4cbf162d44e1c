using MELVENIX.Sesam.Sections;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.Core;
using System;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.CrossSection
{
	/// <summary> Ior h methods. /// </summary>
	public static class MethodsIorH
	{
		/// <summary> Computes the general cross-section. </summary>
		/// <param name="spi"> The spi. </param>
		/// <returns> A <see cref="SectionGeneral" />. </returns>
		public static SectionGeneral ComputeGeneralSection(SectionParametersIndependent spi)
		{
			// The first check accepts separate top and bottom flanges, each of which may be zero;
			// the second accepts a single flange width and thickness used for both.
			if (spi is not null && CheckSectionIorHInput(spi))
			{
				var section = (Section)new SectionIorH(spi.Height, spi.WebThickness, spi.FlangeWidthTop, spi.FlangeThicknessTop, spi.FlangeWidthBottom, spi.FlangeThicknessBottom, CommonSectionMethods.GetFilletRadius(spi));
				return section.GetGeneralSection();
			}
			else if (spi is not null && CheckSectionIorHInput2(spi))
			{
				// Both flanges are built from the same width and thickness when only the shared
				// flange fields are given.
				var section = (Section)new SectionIorH(spi.Height, spi.WebThickness, spi.FlangeWidth, spi.FlangeThickness, spi.FlangeWidth, spi.FlangeThickness, CommonSectionMethods.GetFilletRadius(spi));
				return section.GetGeneralSection();
			}

			throw new SesamCoreUlsCapacityModelException("MethodsIorH.ComputeGeneralSection -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.IorH);
		}

		/// <summary> Computes the section moduli. </summary>
		/// <param name="spi"> The spi. </param>
		/// <returns> A <see cref="CommonSectionMethods.SectionModuli" />. </returns>
		public static CommonSectionMethods.SectionModuli ComputeSectionModuli(SectionParametersIndependent spi)
		{
			if (spi is not null && CheckSectionIorHInput(spi))
			{
				return ComputeSectionModuliSectionIorH(spi.Height, spi.WebThickness, spi.FlangeWidthTop, spi.FlangeThicknessTop, spi.FlangeWidthBottom, spi.FlangeThicknessBottom);
			}
			else if (spi is not null && CheckSectionIorHInput2(spi))
			{
				return ComputeSectionModuliSectionIorH(spi.Height, spi.WebThickness, spi.FlangeWidth, spi.FlangeThickness, spi.FlangeWidth, spi.FlangeThickness);
			}

			throw new SesamCoreUlsCapacityModelException("MethodsIorH.ComputeSectionModuli -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.IorH);
		}

		/// <summary>
		/// Gets the height of the web.
		/// </summary>
		/// <param name="spi"> The spies. </param>
		/// <returns> The web height. </returns>
		public static double GetWebHeight(SectionParametersIndependent spi)
		{
			if (spi is not null && CheckSectionIorHInput(spi))
			{
				// The second branch uses the shared flange thickness for both flanges, since its
				// check tested only that field.
				return spi.Height - spi.FlangeThicknessTop - spi.FlangeThicknessBottom;
			}
			else if (spi is not null && CheckSectionIorHInput2(spi))
			{
				return spi.Height - spi.FlangeThickness - spi.FlangeThickness;
			}

			throw new SesamCoreUlsCapacityModelException("MethodsIorH.GetWebHeight -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.IorH);
		}

		/// <summary>
		/// Gets the thickness of the web.
		/// </summary>
		/// <param name="spi"> The spies. </param>
		/// <returns> The web thickness. </returns>
		public static double GetWebThickness(SectionParametersIndependent spi)
		{
			if (spi is not null && CheckSectionIorHInput(spi))
			{
				return spi.WebThickness;
			}
			else if (spi is not null && CheckSectionIorHInput2(spi))
			{
				return spi.WebThickness;
			}

			throw new SesamCoreUlsCapacityModelException("MethodsIorH.GetWebThickness -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.IorH);
		}

		/// <summary>
		/// Gets the plate outstand beyond the web/stiffener.
		/// </summary>
		/// <param name="spi"> The spies. </param>
		/// <returns> The plate outstand. </returns>
		public static double GetPlateOutstand(SectionParametersIndependent spi)
		{
			if (spi is not null && CheckSectionIorHInput(spi))
			{
				return GetPlateOutstandBasic(spi);
			}
			else if (spi is not null && CheckSectionIorHInput2(spi))
			{
				return GetPlateOutstandBasic(spi);
			}

			throw new SesamCoreUlsCapacityModelException("MethodsIorH.GetPlateOutstand -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.IorH);
		}

		/// <summary>
		/// Gets the plate outstand beyond the web/stiffener.
		/// </summary>
		/// <param name="spi"> The spies. </param>
		/// <returns> The plate outstand. </returns>
		private static double GetPlateOutstandBasic(SectionParametersIndependent spi)
		{
#pragma warning disable MA0015 // Specify the parameter name in ArgumentException
			if (spi is not null && spi.FlangeWidthTop > 0.0 && spi.FlangeWidthBottom > 0.0)
			{
				// With both flanges present the larger of the two outstands is used, e.g.
				// max(0.5 * (200 - 10), 0.5 * (150 - 10)) = 95.
				return Math.Max(0.0, Math.Max(0.5 * (spi.FlangeWidthTop - spi.WebThickness), 0.5 * (spi.FlangeWidthBottom - spi.WebThickness)));
			}
			else
			{
				// Only one flange has width, so only that flange's outstand counts; each result is
				// clamped at zero.
				if (spi.FlangeWidthTop > 0.0)
				{
					return Math.Max(0.0, 0.5 * (spi.FlangeWidthTop - spi.WebThickness));
				}

				return Math.Max(0.0, 0.5 * (spi.FlangeWidthBottom - spi.WebThickness));
			}
		}

		/// <summary>
		/// Gets the width of the flange.
		/// </summary>
		/// <param name="spi"> The spi. </param>
		/// <returns> The flange width. </returns>
		public static double GetFlangeWidth(SectionParametersIndependent spi)
		{
#pragma warning disable MA0015 // Specify the parameter name in ArgumentException
			// A single representative width: the mean when both flanges exist, otherwise the one
			// that is present.
			if (spi is not null && CheckSectionIorHInput(spi))
			{
				if (spi.FlangeWidthTop > 0 && spi.FlangeWidthBottom > 0)
				{
					return 0.5 * (spi.FlangeWidthTop + spi.FlangeWidthBottom);
				}
				else if (spi.FlangeWidthTop <= 0 && spi.FlangeWidthBottom > 0)
				{
					return spi.FlangeWidthBottom;
				}
				else if (spi.FlangeWidthTop > 0)
				{
					return spi.FlangeWidthTop;
				}
			}

			// Reached when the separate fields give no positive width, or when only the shared
			// flange fields are set.
			if (spi is not null && CheckSectionIorHInput2(spi))
			{
				return spi.FlangeWidth;
			}

			throw new SesamCoreUlsCapacityModelException("MethodsIorH.GetFlangeWidth -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.IorH);
		}

		/// <summary>
		/// Gets the Ior h type of section.
		/// </summary>
		/// <param name="spi"> The spi. </param>
		/// <returns> The i or h section type. </returns>
		public static CommonSectionMethods.IorHSectionType GetIorHSectionType(SectionParametersIndependent spi)
		{
			// The section kind follows which flanges have a positive width: both standard, bottom
			// only lower, top only upper.
			if (spi is not null && CheckSectionIorHInput(spi))
			{
				if (spi.FlangeWidthTop > 0 && spi.FlangeWidthBottom > 0)
				{
					return CommonSectionMethods.IorHSectionType.SectionStandard;
				}
				else if (spi.FlangeWidthTop <= 0 && spi.FlangeWidthBottom > 0)
				{
					return CommonSectionMethods.IorHSectionType.SectionLower;
				}
				else if (spi.FlangeWidthTop > 0)
				{
					return CommonSectionMethods.IorHSectionType.SectionUpper;
				}
			}

			if (spi is not null && CheckSectionIorHInput2(spi))
			{
				return CommonSectionMethods.IorHSectionType.SectionStandard;
			}

			throw new SesamCoreUlsCapacityModelException("MethodsIorH.GetIorHSectionType -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.IorH);
		}

		/// <summary>
		/// Gets the flange thickness.
		/// </summary>
		/// <param name="spi"> The spi. </param>
		/// <returns> The flange thickness. </returns>
		public static double GetFlangeThickness(SectionParametersIndependent spi)
		{
			// The thickness chosen follows the same rule as the width: the mean of both, otherwise
			// the one that is present.
			if (spi is not null && CheckSectionIorHInput(spi))
			{
				if (spi.FlangeThicknessTop > 0 && spi.FlangeThicknessBottom > 0)
				{
					return 0.5 * (spi.FlangeThicknessTop + spi.FlangeThicknessBottom);
				}
				else if (spi.FlangeThicknessTop <= 0 && spi.FlangeThicknessBottom > 0)
				{
					return spi.FlangeThicknessBottom;
				}
				else if (spi.FlangeThicknessTop > 0)
				{
					return spi.FlangeThicknessTop;
				}
			}

			if (spi is not null && CheckSectionIorHInput2(spi))
			{
				return spi.FlangeThickness;
			}

			throw new SesamCoreUlsCapacityModelException("MethodsIorH.GetFlangeThickness -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.IorH);
		}

		/// <summary> Check section Ior H input. </summary>
		/// <param name="spi"> The spi. </param>
		/// <returns> True if it succeeds, false if it fails. </returns>
		private static bool CheckSectionIorHInput(SectionParametersIndependent spi)
		{
#pragma warning disable MA0015 // Specify the parameter name in ArgumentException
			// Flange fields may be zero here, so a bare web or a T shape passes as long as the
			// height and web thickness are positive.
			if (spi is not null && spi.Height > 0
				&& spi.WebThickness > 0
				&& spi.FlangeWidthTop >= 0 && spi.FlangeThicknessTop >= 0
				&& spi.FlangeWidthBottom >= 0 && spi.FlangeThicknessBottom >= 0)
			{
				return true;
			}

			return false;
		}

		/// <summary> Check section Ior H input. </summary>
		/// <param name="spi"> The spi. </param>
		/// <returns> True if it succeeds, false if it fails. </returns>
		private static bool CheckSectionIorHInput2(SectionParametersIndependent spi)
		{
#pragma warning disable MA0015 // Specify the parameter name in ArgumentException
			if (spi is not null && spi.Height > 0
				&& spi.WebThickness > 0
				&& spi.FlangeWidth > 0 && spi.FlangeThickness > 0)
			{
				return true;
			}

			return false;
		}

		/// <summary> Computes section moduli section I or h. </summary>
		/// <param name="height">               The height. </param>
		/// <param name="webThickness">         The web thickness. </param>
		/// <param name="flangeWidthTop">       Width of the flange top. </param>
		/// <param name="flangeThicknessTop">   The flange thickness top. </param>
		/// <param name="flangeWidthBottom">    Width of the flange bottom. </param>
		/// <param name="flangeThicknessBottom"> The flange thickness bottom. </param>
		/// <returns> A <see cref="CommonSectionMethods.SectionModuli" />. </returns>
		public static CommonSectionMethods.SectionModuli ComputeSectionModuliSectionIorH(double height, double webThickness, double flangeWidthTop, double flangeThicknessTop, double flangeWidthBottom, double flangeThicknessBottom)
		{
			// geometry
			double webHeight = height - flangeThicknessTop - flangeThicknessBottom;
			// Although named as a web centre, this is the height of the top flange centroid above
			// the bottom face.
			double webCenterGlobalZ = flangeThicknessBottom + webHeight + (flangeThicknessTop / 2.0);
			double webCenterLocalZ = flangeThicknessBottom + (webHeight / 2.0);
			double flangeBottomCenterLocalZ = flangeThicknessBottom / 2.0;

			// cog
			double totArea = (webThickness * webHeight) + (flangeWidthTop * flangeThicknessTop) + (flangeWidthBottom * flangeThicknessBottom);
			// The lateral extreme fibre is set by the widest of the two flanges and the web.
			var totPlateYCog = Math.Max(webThickness / 2.0, Math.Max(flangeWidthBottom / 2.0, flangeWidthTop / 2.0));
			// Z centroid is measured from the bottom face as the area-weighted mean of the three
			// plates; with no flanges and zero web area the divisor would be zero.
			double totPlateZCog = ((flangeWidthTop * flangeThicknessTop * webCenterGlobalZ) + (webHeight * webThickness * webCenterLocalZ) + (flangeWidthBottom * flangeThicknessBottom * flangeBottomCenterLocalZ)) / totArea;
			double iTopFlange = (flangeWidthTop * Math.Pow(flangeThicknessTop, 3) / 12.0) + (flangeWidthTop * flangeThicknessTop * Math.Pow((height - (flangeThicknessTop / 2.0)) - totPlateZCog, 2));
			double iWeb = (webThickness * Math.Pow(webHeight, 3) / 12.0) + (webThickness * webHeight * Math.Pow(flangeThicknessBottom + (webHeight / 2.0) - totPlateZCog, 2));
			double iBottomFlange = (flangeWidthBottom * Math.Pow(flangeThicknessBottom, 3) / 12.0) + (flangeWidthBottom * flangeThicknessBottom * Math.Pow((flangeThicknessBottom / 2.0) - totPlateZCog, 2));
			double iTop = iTopFlange + iWeb + iBottomFlange;
			// All plates are centred on the vertical axis, so inertia about it is just the sum of
			// their own inertias.
			double iBottom = ((flangeThicknessBottom * Math.Pow(flangeWidthBottom, 3)) + (webHeight * Math.Pow(webThickness, 3)) + (flangeThicknessTop * Math.Pow(flangeWidthTop, 3))) / 12.0;

			// moduli
			var sYTop = iTop / (height - totPlateZCog);
			var sYBottom = iTop / totPlateZCog;
			var sZRight = iBottom / totPlateYCog;
			var sZLeft = iBottom / totPlateYCog;

			var dfTop = 0.5 * flangeWidthTop;
			var dfBottom = 0.5 * flangeWidthBottom;

			CommonSectionMethods.SectionEccentricity sectionEccentricity = new CommonSectionMethods.SectionEccentricity(0.0, height - totPlateZCog, -totPlateZCog);

			// symmetry
			bool isSymmetricAboutY = false;
			// The centroid counts as mid height when it is within a relative tolerance of 1e-6
			// times the largest dimension.
			var deltaZ = Math.Abs((height - totPlateZCog) - (0.5 * height));
			var refDim = Math.Max(height, Math.Max(flangeWidthBottom, flangeWidthTop));
			if (deltaZ < 1e-06 * refDim)
			{
				isSymmetricAboutY = true;
			}
			// The section is always taken as symmetric about the vertical axis.
			CommonSectionMethods.SectionSymmetry sectionSymmetry = new CommonSectionMethods.SectionSymmetry(isSymmetricAboutY, true);

			// simplified section
			CommonSectionMethods.SlenderBarOrTSection slenderBarOrTSection = CommonSectionMethods.SlenderBarOrTSection.NotSlenderBarOrTSection;
			SectionParametersIndependent simplifiedSectionSpi = new SectionParametersIndependent();
			if (sectionSymmetry.IsSymmetricAboutY == true)
			{
				// Flanges no wider than the web add nothing beyond it, so the section reduces to a
				// slender bar of full height.
				if (flangeWidthTop <= webThickness && flangeWidthBottom <= webThickness)
				{
					slenderBarOrTSection = CommonSectionMethods.SlenderBarOrTSection.SlenderBarSection;

					simplifiedSectionSpi.Height = height;
					simplifiedSectionSpi.WebThickness = webThickness;
					simplifiedSectionSpi.FlangeWidthTop = 0;
					simplifiedSectionSpi.FlangeThicknessTop = 0;
					simplifiedSectionSpi.FlangeWidthBottom = 0;
					simplifiedSectionSpi.FlangeThicknessBottom = 0;
				}
			}
			else
			{
				// For an unsymmetric section a bottom flange no wider than the web is dropped,
				// leaving a T with its flange on top; the check for the top flange only runs if
				// that fails.
				if (flangeWidthBottom <= webThickness)
				{
					slenderBarOrTSection = CommonSectionMethods.SlenderBarOrTSection.TSectionZSymmetricUpper;

					simplifiedSectionSpi.Height = height;
					simplifiedSectionSpi.WebThickness = webThickness;
					simplifiedSectionSpi.FlangeWidthTop = flangeWidthTop;
					simplifiedSectionSpi.FlangeThicknessTop = flangeThicknessTop;
					simplifiedSectionSpi.FlangeWidthBottom = 0;
					simplifiedSectionSpi.FlangeThicknessBottom = 0;
				}
				else if (flangeWidthTop <= webThickness)
				{
					slenderBarOrTSection = CommonSectionMethods.SlenderBarOrTSection.TSectionZSymmetricLower;

					simplifiedSectionSpi.Height = height;
					simplifiedSectionSpi.WebThickness = webThickness;
					simplifiedSectionSpi.FlangeWidthTop = 0;
					simplifiedSectionSpi.FlangeThicknessTop = 0;
					simplifiedSectionSpi.FlangeWidthBottom = flangeWidthBottom;
					simplifiedSectionSpi.FlangeThicknessBottom = flangeThicknessBottom;
				}
			}

			CommonSectionMethods.SimplifiedSection simplifiedSection = new CommonSectionMethods.SimplifiedSection(slenderBarOrTSection, simplifiedSectionSpi);

			// The flange half widths give separate lateral fibre distances for the top and bottom
			// flanges.
			CommonSectionMethods.SectionModuli baseSectionModuli = new CommonSectionMethods.SectionModuli(sYTop, sYBottom, sZRight, sZLeft, totPlateYCog, totPlateYCog, height - totPlateZCog, totPlateZCog, dfTop, -dfTop, dfBottom, -dfBottom, sectionEccentricity, sectionSymmetry, simplifiedSection);
			return baseSectionModuli;
		}
	}
}
