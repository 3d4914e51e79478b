/*
 * Steps through the relations of a matter's workers, filtered by an optional worker code and
 * relation code, and loads each relation into the field loader as a WKA record. InitRepeater
 * parses the filter, builds the list, saves the loader's intervenor selection, clears it when
 * there are results, and resets the cursor. NextRepeatRecord then loads one relation per call;
 * past the end, it puts the saved selection back and reloads WKA. GetRepeaterData lists the same
 * relations with the field-group codes that NextRepeatRecord fills, so both depend on the codes
 * kept from the last InitRepeater.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Core.BusinessTools;
using OBVATO.Core;

namespace OBVATO.ValriRio.Fields
{
  public class WorkerRepRepeater : IFieldRepeater
  {
    private int m_currentIndex = 0;

    private FieldLoader90 m_Loader { get; set; }

    private string m_WorkerCode { get; set; }
    private string m_WorkerRepCode { get; set; }

    private IntervenorSelector oldSelector;

    private List<IntervenorRelation> ResultList;

    public WorkerRepRepeater(IFieldLoader loader)
    {
      m_Loader = loader as FieldLoader90;
      m_WorkerCode = "";
      m_WorkerRepCode = "";
    }

    public int InitRepeater(string repeatType, string name = "")
    {
      if (m_Loader.MatterRef != null)
      {
        ResultList = new List<IntervenorRelation>();

        // repeatType has the form "worker|relation" and is upper-cased, so "abc|def" gives ABC and
        // DEF; anything without exactly one bar, such as "ABC" or "A|B|C", falls back to "*" for
        // both codes.
        string[] parameters = repeatType.Split('|');
        if (parameters.Length == 2)
        {
          m_WorkerCode = parameters[0].ToUpper();
          m_WorkerRepCode = parameters[1].ToUpper();
        }
        else
        {
          m_WorkerCode = "*";
          m_WorkerRepCode = "*";
        }

        IEnumerable<Intervenor> intervenants = null;
        // With "*" or an empty worker code, every intervenor is kept unless its role is a
        // reference-person role for the matter's type.
        if (m_WorkerCode == "*" || string.IsNullOrEmpty(m_WorkerCode))
          intervenants = m_Loader.MatterRef.Intervenors.Where(x => !BTIntervenor.IsIntervenorReferencePersonRole(x.Role, m_Loader.MatterRef.MatterTypeSystemId));
        else
          intervenants = BTIntervenorSelector.GetWorkers(m_WorkerCode, m_Loader.MatterRef.Intervenors, m_Loader.Context);

        IEnumerable<IntervenorRelation> relations = null;
        if (m_WorkerRepCode == "*" || string.IsNullOrEmpty(m_WorkerRepCode))
          relations = intervenants.SelectMany(x => x.Relations);
        else
          relations = BTIntervenorSelector.GetWorkersRelations(m_WorkerRepCode, intervenants, m_Loader.Context);

        ResultList.AddRange(relations);
        // The selector is saved so it can be put back after the last record; on an empty result
        // it is saved but not cleared.
        oldSelector = m_Loader.SelectIntervenor;
        if (ResultList.Count == 0)
        {
          m_Loader.ForceValue("WKA", null);
        }
        else
        {
          m_Loader.SelectIntervenor = null;
        }
      }

      // When the matter is absent, the earlier list and codes are kept and only the cursor
      // restarts.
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

          // The worker-specific field set loads only when neither code is "*"; an empty part such
          // as "ABC|" still passes and gives the prefix "WKA-ABC-_".
          if (m_WorkerCode != "*" && m_WorkerRepCode != "*")
            m_Loader.LoadValueInvervenorRep(money, "WKA-" + m_WorkerCode + "-" + m_WorkerRepCode + "_");

          m_Loader.SetLoaded(JDFieldGroup.PER);
          m_Loader.LoadValueInvervenorRep(money, "PER_");

          hasValue = true;
        }
        else
        {
          // The selection saved in InitRepeater goes back on the loader before WKA is reloaded,
          // and false is returned.
          m_Loader.SelectIntervenor = oldSelector;
          m_Loader.ReloadValue("WKA");
        }
      }
      return hasValue;
    }

    public IEnumerable<FusionRepeaterData> GetRepeaterData()
    {
      List<FusionRepeaterData> dataGroup = new List<FusionRepeaterData>();
      if (ResultList != null)
      {
        foreach (var item in ResultList)
        {
          List<string> groups = new List<string>();
          groups.Add("WKA");
          // Follows the same rule as NextRepeatRecord, without the trailing underscore, so the
          // group codes match the field set that was loaded.
          if (m_WorkerCode != "*" && m_WorkerRepCode != "*")
          {
            groups.Add("WKA-" + m_WorkerCode + "-" + m_WorkerRepCode);
          }
          groups.Add("PER");

          FusionRepeaterData group = new FusionRepeaterData { DataGroups = new List<FusionRepeaterGroup>() };
          group.DataGroups.Add(new FusionRepeaterGroup { GroupCode = groups.ToArray(), ObjectClassId = item.ClassId, ObjectId = item.Id });
          dataGroup.Add(group);
        }
      }
      return dataGroup;
    }
  }
}
