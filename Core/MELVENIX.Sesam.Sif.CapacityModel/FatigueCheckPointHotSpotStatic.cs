/*
 * Maps an element check code and a check point side to a hot spot type and to fixed index lists
 * for that type. Each code accepts only certain sides, and an unlisted code or a side it does not
 * allow throws an ApplicationException built by one shared helper.
 */
using System;
using System.Collections.Generic;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public static class FatigueCheckPointHotSpotStatic
{
    /// <summary>
    /// Returns the type with lower, upper and constraint indexes. Line types get 2 lower and 10
    /// upper indexes, point types 1 and 5; in both cases the constraint indexes are the upper
    /// indexes plus one. New lists are built on each call.
    /// </summary>
    public static (SesamFatigueHotSpotType, List<int>, List<int>, List<int>) SpecifyTheHotSpot(
        SesamFatigueElementCheck elementCheck, SesamFatigueCheckPointSide side)
    {
        SesamFatigueHotSpotType sesamFatigueHotSpot;
        bool legalSide;
        switch (elementCheck)
        {
            // These five codes give a line hot spot and allow only the inside side.
            case SesamFatigueElementCheck.D4:
            case SesamFatigueElementCheck.D5:
            case SesamFatigueElementCheck.Q4:
            case SesamFatigueElementCheck.T3:
            case SesamFatigueElementCheck.T6:
            {
                sesamFatigueHotSpot = SesamFatigueHotSpotType.Line;
                legalSide = side == SesamFatigueCheckPointSide.Inside;
                break;
            }
            // D2 and Q8 are the only codes that accept both sides.
            case SesamFatigueElementCheck.D2:
            case SesamFatigueElementCheck.Q8:
            {
                sesamFatigueHotSpot = SesamFatigueHotSpotType.Point;
                legalSide = side == SesamFatigueCheckPointSide.Inside || side == SesamFatigueCheckPointSide.Outside;
                break;
            }
            case SesamFatigueElementCheck.T7:
            {
                sesamFatigueHotSpot = SesamFatigueHotSpotType.Point;
                legalSide = side == SesamFatigueCheckPointSide.Inside;
                break;
            }
            // Q1 is the only code restricted to the outside side.
            case SesamFatigueElementCheck.Q1:
            {
                sesamFatigueHotSpot = SesamFatigueHotSpotType.Point;
                legalSide = side == SesamFatigueCheckPointSide.Outside;
                break;
            }
            default:
            {
                throw IllegalElementCheckOrSide(elementCheck, side);
            }
        }

        // Checked after the switch, so an unknown code and a wrong side give the same message.
        if (!legalSide)
            throw IllegalElementCheckOrSide(elementCheck, side);

        List<int> hotSpotPointLowerIndexes;
        List<int> hotSpotPointUpperIndexes;
        List<int> constraintIndexes;
        if (sesamFatigueHotSpot == SesamFatigueHotSpotType.Line)
        {
            hotSpotPointLowerIndexes = [0, 1];
            hotSpotPointUpperIndexes = [0, 1, 2, 3, 4, 5, 6, 7, 8, 9];
            constraintIndexes = [1, 2, 3, 4, 5, 6, 7, 8, 9, 10];
        }
        else
        {
            hotSpotPointLowerIndexes = [0];
            hotSpotPointUpperIndexes = [0, 1, 2, 3, 4];
            constraintIndexes = [1, 2, 3, 4, 5];
        }

        return (sesamFatigueHotSpot, hotSpotPointLowerIndexes, hotSpotPointUpperIndexes, constraintIndexes);
    }

    private static ApplicationException IllegalElementCheckOrSide(SesamFatigueElementCheck elementCheck,
        SesamFatigueCheckPointSide side)
    {
        return new ApplicationException("FatigueCheckPointHotSpotStatic.SpecifyTheHotSpot - Illegal element check: " + elementCheck + ", and/or side: " + side);
    }
}
