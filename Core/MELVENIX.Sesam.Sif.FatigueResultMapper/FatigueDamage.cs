/*
 * Builds, for one element, a tree of damage positions and hot spots from a result property record
 * and its name-text record, then fills the hot spots with damage per result case. The constructor
 * creates every position and every hot spot, each with an empty result list. Each later
 * SetFatigueDamage(Rvfatdam) call appends one result to every hot spot it matches, so results
 * accumulate in call order. FatigueDamageFactory only wraps the constructor.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
namespace MELVENIX.Sesam.Sif.FatigueResultMapper;

public class FatigueDamage:IFatigueDamage
{
    /// <summary>
    /// Keyed by position number Ipos; Add throws on a repeated Ipos.
    /// </summary>
    private readonly SortedDictionary<int, IFatigueDamagePosition> _listOfFatigueDamagePosition;
    public FatigueDamage(Rdfatdmg rdfatdmg, Tdfatdam tdfatdam)
    {
        _listOfFatigueDamagePosition = new SortedDictionary<int, IFatigueDamagePosition>();
        int k = 0;
        var gstext = tdfatdam.Gstext.Split(Environment.NewLine);
        ElementMemberName = tdfatdam.Gsname.Trim();
        MotherBeamName = gstext[k++].Trim();
        double position = 0.0;
        double memberPosition = 0.0;
        string scfCalculationRule = null;
        foreach (KeyValuePair<int, IPositionEntry> item in rdfatdmg.ListOfPos)
        {
            IFatigueDamagePosition fatigueDamagePosition = FatigueDamagePositionFactory.Create();
            IPositionEntry positionEntry = item.Value;
            fatigueDamagePosition.Iname = positionEntry.Iname;
            fatigueDamagePosition.Name = gstext[k].Trim();
            k++;
            // A position whose properties leave one of these three unset gets the helper's "not set" value.
            Rdfatdmg.GetRdfatDmgMemberPositionAndBeamPosition(positionEntry.PositionProperties, out position, out memberPosition, out scfCalculationRule);
            fatigueDamagePosition.MemberPosition = position;
            fatigueDamagePosition.BeamPosition = memberPosition;
            fatigueDamagePosition.ScfCalculationRule = scfCalculationRule;
            foreach (IHotSpotEntry hotSpotEntry in positionEntry.HotSpots)
            {
                // Hot spots start with an empty Result list; a repeated Ihotspot within one
                // position makes Add throw.
                fatigueDamagePosition.ListDamageHotSpots.Add(hotSpotEntry.Ihotspot, FatigueDamageHotSpotFactory.Create(hotSpotEntry.Ihotspot));
            }
            _listOfFatigueDamagePosition.Add(positionEntry.Ipos, fatigueDamagePosition);
        }
    }
    public void SetFatigueDamage(Rvfatdam rvfatdam)
    {
        var ires = rvfatdam.Ires;
        foreach (var position in rvfatdam.ListOfPositions)
        {
            // Positions or hot spots in the result record that the constructor did not create are
            // skipped silently.
            if(_listOfFatigueDamagePosition.TryGetValue(position.Ipos, out var damagePosition))
            {
                // This is overwritten on every call, so the last result case applied decides the
                // value.
                damagePosition.ScfComponentSideDefinition = CoreDefinitions.GetRvfatdamOrRvfatdmgInameProperty(position.Iname, true);
                foreach (var hotSpot in position.HotSpots)
                {
                    if (damagePosition.ListDamageHotSpots.TryGetValue(hotSpot.Ihotspot,out var damageHotspot))
                    {
                        damageHotspot.Result.Add(FatigueDamageResultFactory.Create(ires,hotSpot.Damage,hotSpot.Cycles));
                    }
                } 
            }            
        }
    }
    public void SetFatigueDamage(Rvfatdmg rvfatdmg) => throw new NotImplementedException("FatigueDamage.SetFatigueDamage(Rvfatdmg rvfatdmg)");

    public string MotherBeamName { get; }
    public string ElementMemberName { get; }
    public SortedDictionary<int, IFatigueDamagePosition> ListOfFatigueDamagePositions => _listOfFatigueDamagePosition;
}

public static class FatigueDamageFactory
{
  public static IFatigueDamage Create(Rdfatdmg rdfatdmg,Tdfatdam tdfatdam) => new FatigueDamage(rdfatdmg,tdfatdam);
}
