/*
 * Steps one at a time through the relations attached to a matter's adverse-party intervenors,
 * pushing each one into the field loader so fields can be filled per record. InitRepeater builds
 * the list and resets the cursor. NextRepeatRecord then moves the cursor and loads the WKA and AVP
 * values plus the AVP_WKA and PER_ field sets. GetRepeaterData describes the same list as object
 * identifiers. Until InitRepeater has run with a matter present, the list is null and the other
 * two methods do nothing.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using System.Linq;

namespace OBVATO.ValriRio.Fields
{
  public class AvpRepRepeater : IFieldRepeater
  {
    private int m_currentIndex = 0;

    private FieldLoader90 m_Loader { get; set; }

    private string m_WorkerRepCode { get; set; }

    private System.Collections.Generic.List<IntervenorRelation> ResultList;

    public AvpRepRepeater(IFieldLoader loader)
    {
      m_Loader = loader as FieldLoader90;
      m_WorkerRepCode = "";
    }

    public int InitRepeater(string repeatType, string name = "")
    {
      if (m_Loader.MatterRef != null)
      {
        ResultList = new System.Collections.Generic.List<IntervenorRelation>();

        m_WorkerRepCode = repeatType;

        var intervenorsToProcess = m_Loader.MatterRef.Intervenors.Where(x => x.IsAdverseParty);

        System.Collections.Generic.IEnumerable<IntervenorRelation> relations = null;
        // A repeatType of "*", empty or null keeps every relation; any other value keeps only
        // relations whose code equals it exactly, with no case change, so "abc" does not match
        // "ABC".
        if (m_WorkerRepCode == "*" || string.IsNullOrEmpty(m_WorkerRepCode))
          relations = intervenorsToProcess.SelectMany(x => x.Relations);
        else
          relations = intervenorsToProcess.SelectMany(x =>
                                                            x.Relations.Where(y => y.Relation.Code == m_WorkerRepCode)
                                                      );

        ResultList.AddRange(relations);
        // With no match, WKA and AVP are forced to null; with matches, the loader's intervenor
        // selection is cleared instead, and this class never sets it back.
        if (ResultList.Count == 0)
        {
          m_Loader.ForceValue("WKA", null);
          m_Loader.ForceValue("AVP", null);
        }
        else
        {
          m_Loader.SelectIntervenor = null;
        }
      }

      // The cursor resets even when the matter is absent, so a list from an earlier call is
      // replayed from its start.
      m_currentIndex = 0;
      return ResultList != null ? ResultList.Count : 0;
    }

    public bool NextRepeatRecord(bool isNextField = false)
    {
      bool hasValue = false;

      if (ResultList != null)
      {
        if (m_currentIndex < ResultList.Count)
        {
          var money = ResultList[m_currentIndex++];

          m_Loader.ForceValue("WKA", money);
          m_Loader.ForceValue("AVP", money.Intervenor);

          m_Loader.LoadValueInvervenorRep(money, "AVP_WKA");

          m_Loader.SetLoaded(JDFieldGroup.PER);
          m_Loader.LoadValueInvervenorRep(money, "PER_");

          hasValue = true;
        }
        else
        {
          // Past the last record, WKA and AVP are handed to ReloadValue and false is returned.
          m_Loader.ReloadValue("WKA");
          m_Loader.ReloadValue("AVP");
        }
      }
      return hasValue;
    }

    public System.Collections.Generic.IEnumerable<FusionRepeaterData> GetRepeaterData()
    {
      System.Collections.Generic.List<FusionRepeaterData> dataGroup = new System.Collections.Generic.List<FusionRepeaterData>();
      if (ResultList != null)
      {
        foreach (var item in ResultList)
        {
          FusionRepeaterData group = new FusionRepeaterData { DataGroups = new System.Collections.Generic.List<FusionRepeaterGroup>() };
          group.DataGroups.Add(new FusionRepeaterGroup { GroupCode = new[] { "WKA", "AVP_WKA", "PER" }, ObjectClassId = item.ClassId, ObjectId = item.Id });
          // The AVP group is identified by the Intervenor class id and the relation's
          // IntervenorId, not by the relation's own ids.
          group.DataGroups.Add(new FusionRepeaterGroup { GroupCode = new[] { "AVP" }, ObjectClassId = OBVATO.Classes.ClassIds.Get(typeof(Intervenor)), ObjectId = item.IntervenorId });
          dataGroup.Add(group);
        }
      }
      return dataGroup;
    }
  }
}
