/*
 * Converts the RVFATPRP card, a three-level nested record, to and from a flat double array. Five
 * header values are followed by Npos position blocks. Each block holds five integers, Nposprop
 * pairs of parameter id and value, and a hot-spot count. That many hot-spot blocks follow, each
 * with its own id, property count and pairs. Initialize walks the array with one running index to
 * build the private position list, and GetLfData walks that list in the same order to write it
 * back, so the list exists only after Initialize has run.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes;

[Serializable]
[DebuggerDisplay("Nfield = {Nfield}   Iielno = {Iielno}   Ifatyp = {Ifatyp}   Ieltyp = {Ieltyp}   Npos = {Npos}")]
public class Rvfatprp
    : Card
{
    #region Constructors and Destructors

    public Rvfatprp()
        : base("RVFATPRP")
    {
    }

    #endregion
    #region Public Properties

    public int Iielno { get; protected set; }

    public int Ifatyp { get; protected set; }

    public int Ieltyp { get; protected set; }

    public int Npos { get; protected set; }

    #endregion
    #region Public Methods and Operators

    public override double[] GetLfData()
    {
        // Worked size: one position with two properties and one hot spot carrying one property
        // needs 5 + 5 + 4 + 1 + 2 + 2 = 19 slots, so Nfield must be 19. A smaller value throws
        // IndexOutOfRangeException during the writes.
        double[] dataArray = new double[Nfield];
        dataArray[0] = Nfield;
        dataArray[1] = Iielno;
        dataArray[2] = Ifatyp;
        dataArray[3] = Ieltyp;
        dataArray[4] = Npos;

        int index = 5;

        // Each nested list is written from its actual contents, while Nposprop, Nhots and Nhotprop
        // are copied as stored. The counts must therefore match the list lengths for Initialize to
        // read the result back.
        foreach (Position position in _listOfPositions)
        {
            dataArray[index++] = position.Ipos;
            dataArray[index++] = position.Iname;
            dataArray[index++] = position.Ijoint;
            dataArray[index++] = position.Irsncurv;
            dataArray[index++] = position.Nposprop;

            foreach (IParams property in position.PosProp)
            {
                // Only the id is written as a whole number. Param is a double that passes through
                // unchanged, and Initialize casts only the id back to int.
                dataArray[index++] = property.Iparam;
                dataArray[index++] = property.Param;
            }

            dataArray[index++] = position.Nhots;

            foreach (HotSpotExt hotSpot in position.HotSpots)
            {
                dataArray[index++] = hotSpot.Ihotspot;
                dataArray[index++] = hotSpot.Nhotprop;

                foreach (IParams property in hotSpot.HotSpotProperties)
                {
                    dataArray[index++] = property.Iparam;
                    dataArray[index++] = property.Param;
                }
            }
        }

        return dataArray;
    }

    public override double[] GetSifDataArray()
    {
        return GetLfData();
    }

    public override void Initialize(double[] dataArray)
    {
        Nfield = (int)dataArray[0];
        Iielno = (int)dataArray[1];
        Ifatyp = (int)dataArray[2];
        Ieltyp = (int)dataArray[3];
        Npos = (int)dataArray[4];
        int index = 5;

        // Every list is created with its declared count as capacity. A zero count gives an empty
        // list and skips the loop, while a negative count makes the List constructor throw
        // ArgumentOutOfRangeException.
        _listOfPositions = new List<Position>(Npos);
        for (int i = 0; i < Npos; i++)
        {
            Position position = new()
            {
                Ipos = (int)dataArray[index++],
                Iname = (int)dataArray[index++],
                Ijoint = (int)dataArray[index++],
                Irsncurv = (int)dataArray[index++],
                Nposprop = (int)dataArray[index++]
            };

            position.PosProp = new List<IParams>(position.Nposprop);
            for (int j = 0; j < position.Nposprop; j++)
            {
                Params property = new()
                {
                    Iparam = (int)dataArray[index++],
                    Param = dataArray[index++]
                };

                position.PosProp.Add(property);
            }

            // The hot-spot count sits after the position's property pairs, so it can be read only
            // once those pairs have been consumed.
            position.Nhots = (int)dataArray[index++];
            position.HotSpots = new List<HotSpotExt>(position.Nhots);
            for (int j = 0; j < position.Nhots; j++)
            {
                HotSpotExt hotSpot = new()
                {
                    Ihotspot = (int)dataArray[index++],
                    Nhotprop = (int)dataArray[index++]
                };

                // Each hot spot's property pairs follow directly after its Ihotspot and Nhotprop.
                // The next hot spot, or the next position, starts where this inner loop leaves the
                // index.
                hotSpot.HotSpotProperties = new List<IParams>(hotSpot.Nhotprop);
                for (int k = 0; k < hotSpot.Nhotprop; k++)
                {
                    Params property = new()
                    {
                        Iparam = (int)dataArray[index++],
                        Param = dataArray[index++]
                    };
                    hotSpot.HotSpotProperties.Add(property);
                }

                position.HotSpots.Add(hotSpot);
            }

            _listOfPositions.Add(position);
        }
    }

    public override void InitializeSif(double[] dataArray)
    {
        Initialize(dataArray);
    }

    /// <summary>
    /// Set only by Initialize. GetLfData enumerates it, so calling GetLfData first meets a null
    /// list.
    /// </summary>
    private List<Position> _listOfPositions;

    #endregion
}
