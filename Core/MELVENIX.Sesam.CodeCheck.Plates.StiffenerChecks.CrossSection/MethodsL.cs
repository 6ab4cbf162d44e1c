using MELVENIX.Sesam.Sections;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using System;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.CrossSection
{
	/// <summary> L methods. /// </summary>
	public static class MethodsL
	{
		/// <summary> Computes the general cross-section. </summary>
		/// <param name="spi"> The spi. </param>
		/// <returns> A <see cref="SectionGeneral" />. </returns>
		public static SectionGeneral ComputeGeneralSection(SectionParametersIndependent spi)
		{
			// An L section is accepted only with positive dimensions and a web orientation of
			// windage or flush.
			if (spi is not null && CheckLSectionLInput(spi))
			{
				var section = (Section)new SectionL(spi.Height, spi.FlangeWidth, spi.WebThickness, spi.FlangeThickness, spi.WebOrientation);
				return section.GetGeneralSection();
			}

			throw new SesamCoreUlsCapacityModelException("MethodsL.ComputeGeneralSection -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.L);
		}

		/// <summary> Computes the section moduli. </summary>
		/// <param name="spi"> The spies. </param>
		/// <returns> A <see cref="CommonSectionMethods.SectionModuli" />. </returns>
		public static CommonSectionMethods.SectionModuli ComputeSectionModuli(SectionParametersIndependent spi)
		{
			if (spi is not null && CheckLSectionLInput(spi))
			{
				return ComputeSectionModuliSectionL(spi.Height, spi.WebThickness, spi.FlangeWidth, spi.FlangeThickness, CommonSectionMethods.GetFilletRadius(spi), spi.WebOrientation);
			}

			throw new SesamCoreUlsCapacityModelException("MethodsL.ComputeSectionModuli -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.L);
		}

		/// <summary>
		/// Gets the height of the web.
		/// </summary>
		/// <param name="spi"> The spi. </param>
		/// <returns> The web height. </returns>
		public static double GetWebHeight(SectionParametersIndependent spi)
		{
			if (spi is not null && CheckLSectionLInput(spi))
			{
				return spi.Height - spi.FlangeThickness;
			}

			throw new SesamCoreUlsCapacityModelException("MethodsL.GetWebHeight -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.L);
		}

		/// <summary>
		/// Gets the thickness of the web.
		/// </summary>
		/// <param name="spi"> The spi. </param>
		/// <returns> The web thickness. </returns>
		public static double GetWebThickness(SectionParametersIndependent spi)
		{
			if (spi is not null && CheckLSectionLInput(spi))
			{
				return spi.WebThickness;
			}

			throw new SesamCoreUlsCapacityModelException("MethodsL.GetWebThickness -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.L);
		}

		/// <summary>
		/// Gets the plate outstand beyond the web/stiffener.
		/// </summary>
		/// <param name="spi"> The spi. </param>
		/// <returns> The plate outstand. </returns>
		public static double GetPlateOutstand(SectionParametersIndependent spi)
		{
			if (spi is not null && CheckLSectionLInput(spi))
			{
				// The whole flange, not half of it, is the outstand on an angle, since the flange
				// runs to one side of the web only.
				return Math.Max(0.0, spi.FlangeWidth - spi.WebThickness);
			}

			throw new SesamCoreUlsCapacityModelException("MethodsL.GetPlateOutstand -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.L);
		}

		/// <summary>
		/// Gets the width of the flange.
		/// </summary>
		/// <param name="spi"> The spi. </param>
		/// <returns> The flange width. </returns>
		public static double GetFlangeWidth(SectionParametersIndependent spi)
		{
			if (spi is not null && CheckLSectionLInput(spi))
			{
				return spi.FlangeWidth;
			}

			throw new SesamCoreUlsCapacityModelException("MethodsL.GetFlangeWidth -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.L);
		}

		/// <summary>
		/// Gets the flange thickness.
		/// </summary>
		/// <param name="spi"> The spi. </param>
		/// <returns> The flange thickness. </returns>
		public static double GetFlangeThickness(SectionParametersIndependent spi)
		{
			if (spi is not null && CheckLSectionLInput(spi))
			{
				return spi.FlangeThickness;
			}

			throw new SesamCoreUlsCapacityModelException("MethodsL.GetFlangeThickness -- Unsupported independent parameters to section type, the cross-section type = " + EntSectionTypes.L);
		}

		/// <summary>
		/// Gets the distance from the stiffener toe.
		/// </summary>
		/// <param name="standardCrossSectionParameters"> The standard cross-section parameters. </param>
		/// <param name="generalSection "> General section. </param>
		/// <returns> The distance from stiffener toe. </returns>
		public static double ComputeDistanceFromTheStiffenerToe(StandardCrossSectionParameters standardCrossSectionParameters, SectionGeneralProperties generalSection)
		{
			// perpendicular distance
			var zG = standardCrossSectionParameters.BasicSectionModuli.Zt;
			var shearCenterZ = generalSection.Shcenz;
			var shearCenterY = generalSection.Shceny;
			// Straight-line distance in the section plane from the shear centre to the point at
			// height Zt on the vertical axis.
			var perpDistance = Math.Sqrt(Math.Pow(zG - shearCenterZ, 2) + Math.Pow(shearCenterY, 2));
			return perpDistance;
		}

		/// <summary> Check L section L input. </summary>
		/// <param name="spi"> The spi. </param>
		/// <returns> True if it succeeds, false if it fails. </returns>
		private static bool CheckLSectionLInput(SectionParametersIndependent spi)
		{
#pragma warning disable MA0015 // Specify the parameter name in ArgumentException
			if (spi is not null && spi.Height > 0 && spi.WebThickness > 0 && spi.FlangeWidth > 0 && spi.FlangeThickness > 0 && (spi.WebOrientation == WebOrientation.Positive || spi.WebOrientation == WebOrientation.Negative))
			{
				return true;
			}

			return false;
		}

		/// <summary> Computes section moduli section l. </summary>
		/// <param name="height">         The height. </param>
		/// <param name="webThickness">   The web thickness. </param>
		/// <param name="flangeWidth">    Width of the flange. </param>
		/// <param name="flangeThickness"> The flange thickness. </param>
		/// <param name="filletRadius">   The fillet radius. </param>
		/// <param name="webOrientation"> The web orientation. </param>
		/// <returns> A <see cref="CommonSectionMethods.SectionModuli" />. </returns>
		public static CommonSectionMethods.SectionModuli ComputeSectionModuliSectionL(double height, double webThickness, double flangeWidth, double flangeThickness, double filletRadius, WebOrientation webOrientation)
		{
			// geometry
			var webHeight = height - flangeThickness;
			var webCenterZ = flangeThickness + (webHeight / 2.0);
			var flangeCenterZ = flangeThickness / 2.0;

			// cog
			var totArea = (webHeight * webThickness) + (flangeWidth * flangeThickness) + (0.21460183660255172 * Math.Pow(filletRadius, 2));
			// Y centroid is measured from the outer web face; the fillet sits in the inner corner
			// and enters both the divisor and the numerators.
			var filletArea = 0.21460183660255172 * Math.Pow(filletRadius, 2);
			var filletMomentAboutCorner = (10.0 - (3.0 * Math.PI)) / 12.0 * Math.Pow(filletRadius, 3);
			var totPlateYCog = ((webHeight * Math.Pow(webThickness, 2)) + (flangeThickness * Math.Pow(flangeWidth, 2)) + (2.0 * ((filletArea * webThickness) + filletMomentAboutCorner))) / (2.0 * totArea);
			var totPlateZCog = ((webHeight * webCenterZ * webThickness) + (flangeThickness * flangeWidth * flangeCenterZ) + (filletArea * flangeThickness) + filletMomentAboutCorner) / totArea;

			var distanceFromTheDesigndCornerToTheCenterlineOfTheWeb = totPlateYCog - webThickness;
			var distanceFromTheDesignCornerToTheCenterlineOfTheFlange = flangeWidth - totPlateYCog;
			// Distance from the centroid to the web centre line, used as the web's parallel-axis
			// lever arm about Z.
			var distanceFromZToTheWebCenterInYDirection = distanceFromTheDesigndCornerToTheCenterlineOfTheWeb + 0.5 * webThickness;

			// inertia
			var iY = (webThickness * Math.Pow(webHeight, 3) / 12.0) + (flangeWidth * Math.Pow(flangeThickness, 3) / 12.0) + (webHeight * webThickness * Math.Pow(webCenterZ - totPlateZCog, 2)) + (flangeWidth * flangeThickness * Math.Pow(totPlateZCog - flangeCenterZ, 2));
			var iZ = (webHeight * Math.Pow(webThickness, 3) / 12.0) + (flangeThickness * Math.Pow(flangeWidth, 3) / 12.0) + (webHeight * webThickness * Math.Pow(distanceFromZToTheWebCenterInYDirection, 2)) + (flangeThickness * flangeWidth * Math.Pow(flangeWidth / 2.0 - totPlateYCog, 2));

			// moduli
			var sYTop = iY / (height - totPlateZCog);
			var sYBottom = iY / totPlateZCog;

			var dfRight = distanceFromTheDesignCornerToTheCenterlineOfTheFlange;
			var dfLeft = -distanceFromTheDesigndCornerToTheCenterlineOfTheWeb;
			var dfTop = totPlateYCog;
			var dfBottom = dfLeft - webThickness;

			// For windage the y and z fibre distances are exchanged, top with right and bottom
			// with left, with signs flipped to suit.
			if (webOrientation == WebOrientation.Positive)
			{
				// swap Wx to Wy
				var temp = dfTop;
				dfTop = dfRight;
				dfRight = temp;

				var temp2 = -dfBottom;
				dfBottom = -dfLeft;
				dfLeft = temp2;
			}

			var totPlateYCogLocal = dfRight;
			var totPlateYCogLocal2 = -dfTop;
			var sZRight2 = iZ / dfRight;
			var sZLeft2 = iZ / dfTop;

			// axis shift in y
			var axisShiftInYAboutZ = totPlateYCog;
			if (webOrientation == WebOrientation.Negative)
			{
				// Flush orientation puts the shift on the negative side.
				axisShiftInYAboutZ = -axisShiftInYAboutZ;
			}

			// Half a web thickness is taken off toward zero whatever the sign, so the shift is
			// measured from the web centre line.
			if (axisShiftInYAboutZ >= 0.0)
			{
				axisShiftInYAboutZ -= 0.5 * webThickness;
			}
			else
			{
				axisShiftInYAboutZ += 0.5 * webThickness;
			}

			CommonSectionMethods.SectionEccentricity sectionEccentricity = new CommonSectionMethods.SectionEccentricity(axisShiftInYAboutZ, height - totPlateZCog, -totPlateZCog);

			// symmetry
			bool isSymmetricAboutY = false;
			var deltaZ = Math.Abs(totPlateZCog - 0.5 * height);
			var refDim = Math.Max(height, flangeWidth);
			if (deltaZ < 1e-06 * refDim)
			{
				isSymmetricAboutY = true;
			}

			bool isSymmetricAboutZ = false;
			// Symmetry about Z holds only when the centroid lies on the web centre line, which in
			// practice needs a flange no wider than the web.
			var deltaY = Math.Abs(totPlateYCog - 0.5 * webThickness);
			if (deltaY < 1e-06 * refDim)
			{
				isSymmetricAboutZ = true;
			}

			CommonSectionMethods.SectionSymmetry sectionSymmetry = new CommonSectionMethods.SectionSymmetry(isSymmetricAboutY, isSymmetricAboutZ);

			// simplified section
			CommonSectionMethods.SlenderBarOrTSection slenderBarOrTSection = CommonSectionMethods.SlenderBarOrTSection.NotSlenderBarOrTSection;
			SectionParametersIndependent simplifiedSectionSpi = new SectionParametersIndependent();
			if (sectionSymmetry.IsSymmetricAboutY == true && sectionSymmetry.IsSymmetricAboutZ == true)
			{
				// Both symmetries holding with a flange no wider than the web means the angle acts
				// as a plain bar of full height.
				if (flangeWidth <= webThickness)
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
			CommonSectionMethods.SimplifiedSection simplifiedSection = new CommonSectionMethods.SimplifiedSection(slenderBarOrTSection, simplifiedSectionSpi);

			CommonSectionMethods.SectionModuli baseSectionModuli = new CommonSectionMethods.SectionModuli(sYTop, sYBottom, sZRight2, sZLeft2, dfRight, dfTop, height - totPlateZCog, totPlateZCog, dfLeft, dfBottom, totPlateYCogLocal, totPlateYCogLocal2, sectionEccentricity, sectionSymmetry, simplifiedSection);
			return baseSectionModuli;
		}
	}
}
