/*
 * Converts the RVMCCRUN card. Five header integers follow Nfield, then Nccmem member ids and Ncclc
 * load-case ids, all stored as doubles. Initialize reads the two counts first and uses them to
 * split the tail into two private lists. GetLfData joins the lists back after the header, members
 * first.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes;

[Serializable]
[DebuggerDisplay(
    "Nfield = {Nfield}   Imccrun = {Imccrun}   Imcccop = {Imcccop}   Imcctyp = {Imcctyp}   Nccmem = {Nccmem}   Ncclc = {Ncclc}"
)]
public class Rvmccrun
    : Card
{
    #region Constructors and Destructors

    public Rvmccrun()
        : base("RVMCCRUN")
    {
    }

    #endregion
    #region Public Properties

    public int Imccrun { get; protected set; }

    public int Imcccop { get; protected set; }

    public int Imcctyp { get; protected set; }

    public int Nccmem { get; protected set; }

    public int Ncclc { get; protected set; }

    #endregion
    #region Public Methods and Operators

    public override double[] GetLfData()
    {
        // Nfield has to equal 6 + Nccmem + Ncclc. For example, 3 members and 2 load cases give 11
        // slots, with indices 6 to 8 for members and 9 to 10 for load cases.
        double[] dataArray = new double[Nfield];
        dataArray[0] = Nfield;
        dataArray[1] = Imccrun;
        dataArray[2] = Imcccop;
        dataArray[3] = Imcctyp;
        dataArray[4] = Nccmem;
        dataArray[5] = Ncclc;

        int index = 6;
        foreach (int id in _listOfMembers)
        {
            dataArray[index++] = id;
        }

        foreach (int id in _listOfLoadCases)
        {
            dataArray[index++] = id;
        }

        return dataArray;
    }

    public override double[] GetSifDataArray()
    {
        return GetLfData();
    }

    public override void Initialize(double[] dataArray)
    {
        // An empty array returns early and leaves both lists null, so GetLfData can run only after
        // a non-empty array has been loaded.
        if (dataArray.Length == 0)
        {
            return;
        }

        Nfield = (int)dataArray[0];
        Imccrun = (int)dataArray[1];
        Imcccop = (int)dataArray[2];
        Imcctyp = (int)dataArray[3];
        Nccmem = (int)dataArray[4];
        Ncclc = (int)dataArray[5];
        int index = 6;

        _listOfMembers = new List<int>(Nccmem);
        for (int i = 0; i < Nccmem; i++)
        {
            _listOfMembers.Add((int)dataArray[index++]);
        }

        // Load cases start where the member loop left the index, which is why members must be read
        // first.
        _listOfLoadCases = new List<int>(Ncclc);
        for (int i = 0; i < Ncclc; i++)
        {
            _listOfLoadCases.Add((int)dataArray[index++]);
        }
    }

    public override void InitializeSif(double[] dataArray)
    {
        Initialize(dataArray);
    }

    /// <summary>
    /// Both lists are created only in Initialize, sized by Ncclc and Nccmem, and read by GetLfData.
    /// </summary>
    private List<int> _listOfLoadCases;
    private List<int> _listOfMembers;

    #endregion
}
