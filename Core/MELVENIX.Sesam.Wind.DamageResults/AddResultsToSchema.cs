/*
 * Builds and grows a nested fatigue-result tree (results, beams, joints, positions, hotspots,
 * damage entries) that is stored as plain arrays. AddJoint merges one hotspot record into this
 * tree. It walks down by element name, joint name, position number and hotspot number, and appends
 * a new node at the first level where nothing matches. If every level matches, it adds the
 * record's damage to the existing hotspot instead. All growth goes through Array.Resize one slot
 * at a time, so each insert copies the array and writes it back to the owning property.
 */
using System;

namespace MELVENIX.Sesam.Wind.DamageResults;

public static class AddResultsToSchema
{
    /// <summary>
    /// Grows the beam's Joint array by one slot. If Joint was null, the single slot holds an empty
    /// joint. Otherwise Array.Resize leaves the new last slot null, so the caller must fill
    /// Joint[^1] right after.
    /// </summary>
    public static void AddNewJointAtTheEnd(SesamWindFatigueResults.SesamWindFatigueResultsBeam beam)
    {
        if (beam.Joint == null)
        {
            beam.Joint = new[]
            {
                new SesamWindFatigueResults.SesamWindFatigueResultsBeamJoint()
            };
        }
        else
        {
            SesamWindFatigueResults.SesamWindFatigueResultsBeamJoint[]? joints = beam.Joint;
            // Array.Resize only updates the local variable, so the next line writes the new array
            // back to the beam.
            Array.Resize(ref joints, beam.Joint.Length + 1);
            beam.Joint = joints;
        }
    }

    /// <summary>
    /// Creates a beam with exactly one joint holding exactly one position. The given hotspot array
    /// is assigned as is, not copied.
    /// </summary>
    private static SesamWindFatigueResults.SesamWindFatigueResultsBeam NewBeam(string? elementName, int internalBeamNumber, string jointName, int positionNr, string sideDescription, SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPositionHotspot[] hotspot, double relativePositionAlongElement = 0)
    {
        return new SesamWindFatigueResults.SesamWindFatigueResultsBeam
        {
            ElementName = elementName,
            InternalNumber = internalBeamNumber,
            Joint = new SesamWindFatigueResults.SesamWindFatigueResultsBeamJoint[]
            {
                new SesamWindFatigueResults.SesamWindFatigueResultsBeamJoint
                {
                    JointName = jointName,
                    Position = new SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPosition[]
                    {
                        new SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPosition
                        {
                            PositionNr = positionNr,
                            SideDescription = sideDescription,
                            Hotspot = hotspot,
                            RelativePositionAlongElement = relativePositionAlongElement
                        }
                    }
                }
            }
        };
    }

    /// <summary>
    /// Same growth pattern as AddNewJointAtTheEnd, applied to results.Beam: the new last slot is
    /// null unless Beam was null, and the caller fills Beam[^1].
    /// </summary>
    private static void AddNewBeamAtTheEnd(SesamWindFatigueResults.SesamWindFatigueResults results)
    {
        if (results.Beam == null)
        {
            results.Beam = new[]
            {
                new SesamWindFatigueResults.SesamWindFatigueResultsBeam()
            };
        }
        else
        {
            SesamWindFatigueResults.SesamWindFatigueResultsBeam[]? beams = results.Beam;
            Array.Resize(ref beams, results.Beam.Length + 1);
            results.Beam = beams;
        }
    }

    /// <summary>
    /// Returns a one-element array, ready to be assigned as a joint's whole Position list.
    /// </summary>
    public static SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPosition[] NewPosition(int positionNumber, string sideDescription, SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPositionHotspot[] hotspot, double relativePositionAlongElement = 0)
    {
        return new[]
        {
            new SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPosition
            {
                PositionNr = positionNumber,
                SideDescription = sideDescription,
                Hotspot = hotspot,
                RelativePositionAlongElement = relativePositionAlongElement
            }
        };
    }

    /// <summary>
    /// Returns a one-element hotspot array whose DamageData holds a single entry built from the
    /// given wave, wind and seed values.
    /// </summary>
    public static SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPositionHotspot[] NewHotspot(int hotspotNumber, double damageSum, double waveDirection, double windDirection, string waveHeight, double windSpeed, string wavePeriod, double waveSeed, string name, double damage, string uniqueId)
    {
        return new[]
        {
            new SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPositionHotspot
            {
                HotSpot = hotspotNumber,
                DamageSum = damageSum,
                DamageData = new[]
                {
                    new SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPositionHotspotDamageData
                    {
                        WaveDirection = waveDirection,
                        WindDirection = windDirection,
                        WaveHeight = waveHeight,
                        WindSpeed = windSpeed,
                        WavePeriod = wavePeriod,
                        WaveSeed = waveSeed,
                        Damage = damage,
                        Name = name,
                        UniqueID = uniqueId
                    }
                }
            }
        };
    }

    /// <summary>
    /// Merges one hotspot into the tree, matching on elementName, then jointName, then positionNr,
    /// then hotspot.HotSpot, and taking the first match at each level. Matched beams, joints and
    /// positions need non-null Joint, Position and Hotspot arrays, and the incoming hotspot needs
    /// at least one DamageData entry.
    /// </summary>
    public static void AddJoint(SesamWindFatigueResults.SesamWindFatigueResults internalResultsXml,
        string? elementName,
        int internalBeamNumber,
        string jointName,
        int positionNr,
        string sideDescription,
        SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPositionHotspot hotspot,
        double relativePositionAlongElement = 0)
    {
        // Each flag records whether a match was found at its level. After each inner loop, the
        // flag decides whether to stop or to append a new node at that level.
        var continueOuterForEach = false;
        if (internalResultsXml.Beam != null)
        {
            foreach (SesamWindFatigueResults.SesamWindFatigueResultsBeam beam in internalResultsXml.Beam)
            {
                if (beam.ElementName != elementName)
                {
                    continue;
                }

                var continueSecondOuterForEach = false;
                foreach (SesamWindFatigueResults.SesamWindFatigueResultsBeamJoint joint in beam.Joint)
                {
                    if (joint.JointName != jointName)
                    {
                        continue;
                    }

                    var continueFirstForEach = false;
                    foreach (SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPosition position in joint.Position)
                    {
                        if (position.PositionNr != positionNr)
                        {
                            continue;
                        }

                        var continueSecondInnerForEach = false;
                        foreach (SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPositionHotspot hs in position.Hotspot)
                        {
                            if (hs.HotSpot != hotspot.HotSpot)
                            {
                                continue;
                            }

                            // Hotspot already present: only the incoming DamageData[0] is
                            // appended, and any further entries are ignored. DamageSum is
                            // accumulated, so an existing sum of 0.2 plus an incoming 0.05 gives
                            // 0.25.
                            SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPositionHotspotDamageData[]? damageDatum = hs.DamageData;
                            Array.Resize(ref damageDatum, hs.DamageData.Length + 1);
                            hs.DamageData = damageDatum;
                            hs.DamageData[^1] = hotspot.DamageData[0];
                            hs.DamageSum += hotspot.DamageSum;
                            continueSecondInnerForEach = true;

                            break;
                        }

                        // No hotspot with this number at the matched position, so the incoming
                        // hotspot object itself is appended.
                        if (!continueSecondInnerForEach)
                        {
                            SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPositionHotspot[]? hotspots = position.Hotspot;
                            Array.Resize(ref hotspots, position.Hotspot.Length + 1);
                            position.Hotspot = hotspots;
                            position.Hotspot[^1] = hotspot;
                        }

                        continueFirstForEach = true;
                        break;
                    }

                    // No position with this number on the matched joint, so a new position is
                    // appended. Its hotspot is a new object, but it shares the incoming DamageData
                    // array.
                    if (!continueFirstForEach)
                    {
                        SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPosition[]? positions = joint.Position;
                        Array.Resize(ref positions, joint.Position.Length + 1);
                        joint.Position = positions;
                        joint.Position[^1] = new SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPosition
                        {
                            PositionNr = positionNr,
                            SideDescription = sideDescription,
                            RelativePositionAlongElement = relativePositionAlongElement,
                            Hotspot = new SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPositionHotspot[]
                            {
                                new SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPositionHotspot
                                {
                                    HotSpot = hotspot.HotSpot,
                                    DamageData = hotspot.DamageData,
                                    DamageSum = hotspot.DamageSum
                                }
                            }
                        };
                    }

                    continueSecondOuterForEach = true;
                    break;
                }

                // No joint with this name on the matched beam, so a joint is appended with a
                // hotspot rebuilt from the first damage entry only.
                if (!continueSecondOuterForEach)
                {
                    AddNewJointAtTheEnd(beam);
                    SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPositionHotspot[] newHotSpot = NewHotspot(hotspot.HotSpot, hotspot.DamageSum, hotspot.DamageData[0].WaveDirection, hotspot.DamageData[0].WindDirection, hotspot.DamageData[0].WaveHeight, hotspot.DamageData[0].WindSpeed, hotspot.DamageData[0].WavePeriod, hotspot.DamageData[0].WaveSeed, hotspot.DamageData[0].Name, hotspot.DamageSum, hotspot.DamageData[0].UniqueID);
                    beam.Joint[^1] = new SesamWindFatigueResults.SesamWindFatigueResultsBeamJoint
                    {
                        JointName = jointName,
                        Position = NewPosition(positionNr, sideDescription, newHotSpot, relativePositionAlongElement)
                    };
                }

                // Once one beam with this element name has been handled, the search ends; later
                // beams with the same name are never visited.
                continueOuterForEach = true;
                break;
            }
        }

        if (continueOuterForEach)
        {
            return;
        }

        // Reached only when Beam was null or no beam had this element name; a new single-joint
        // beam is appended.
        AddNewBeamAtTheEnd(internalResultsXml);
        internalResultsXml.Beam[^1] = NewBeam(elementName, internalBeamNumber, jointName, positionNr, sideDescription, new[] { new SesamWindFatigueResults.SesamWindFatigueResultsBeamJointPositionHotspot { HotSpot = hotspot.HotSpot, DamageData = hotspot.DamageData, DamageSum = hotspot.DamageSum } }, relativePositionAlongElement);
    }
}
