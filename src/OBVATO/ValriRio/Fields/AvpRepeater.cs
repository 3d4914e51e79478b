using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;

namespace OBVATO.ValriRio.Fields
{
  /// <summary>
  /// Repeats a section once per adverse party of the matter, in ascending Id order. Each record
  /// fills the AVP group (with the party's first representative) and the PER group.
  /// </summary>
  public class AvpRepeater : IFieldRepeater
  {
    private int m_currentIndex = 0;

    private FieldLoader90 m_Loader { get; set; }

    private List<Intervenor> ResultList;

    public AvpRepeater(IFieldLoader loader)
    {
      m_Loader = loader as FieldLoader90;
    }

    public int InitRepeater(string repeatType, string name = "")
    {
      if (m_Loader.MatterRef != null)
      {
        ResultList = m_Loader.MatterRef.Intervenors.Where(x => x.IsAdverseParty).OrderBy(x => x.Id).ToList();
        if (ResultList.Count == 0)
          m_Loader.ForceValue("AVP", null);
      }

      m_currentIndex = 0;
      return ResultList != null ? ResultList.Count : 0;
    }

    public bool NextRepeatRecord(bool isNextField = false)
    {
      if (ResultList == null) return false;

      if (m_currentIndex < ResultList.Count)
      {
        var party = ResultList[m_currentIndex++];

        m_Loader.ForceValue("AVP", party);

        m_Loader.SetLoaded(JDFieldGroup.PER);
        m_Loader.LoadValueInvervenor(party, "PER_");
        return true;
      }

      // Past the last party, the group goes back to its normal value.
      m_Loader.ReloadValue("AVP");
      return false;
    }

    public IEnumerable<FusionRepeaterData> GetRepeaterData()
    {
      List<FusionRepeaterData> dataGroup = new List<FusionRepeaterData>();
      if (ResultList != null)
      {
        foreach (var item in ResultList)
        {
          FusionRepeaterData group = new FusionRepeaterData { DataGroups = new List<FusionRepeaterGroup>() };
          group.DataGroups.Add(new FusionRepeaterGroup { GroupCode = new[] { "AVP", "PER" }, ObjectClassId = item.ClassId, ObjectId = item.Id });
          dataGroup.Add(group);
        }
      }
      return dataGroup;
    }
  }
}
