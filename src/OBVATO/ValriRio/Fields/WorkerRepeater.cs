/*
 * Steps through a matter's intervenors picked by a worker code, ordered by Id, and loads each into
 * the field loader as a WRK record with its WRK-code and PER field sets. InitRepeater builds the
 * list only when needed and saves the loader's intervenor selection. NextRepeatRecord advances one
 * intervenor per call and puts the saved selection back at the end. GetRepeaterData describes the
 * list by class and object id.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;


namespace OBVATO.ValriRio.Fields
{
  public class WorkerRepeater : IFieldRepeater
  {
    private int m_currentIndex = 0;

    private FieldLoader90 m_Loader { get; set; }

    private string m_WorkerCode { get; set; }

    private IntervenorSelector oldSelector;

    private List<Intervenor> ResultList;

    public WorkerRepeater(IFieldLoader loader)
    {
      m_Loader = loader as FieldLoader90;
      m_WorkerCode = "";
    }

    public int InitRepeater(string repeatType, string name = "")
    {
      // The list is rebuilt only for a non-empty repeatType when no list exists yet or the type
      // differs from the stored code; because the code is stored upper-cased, "abc" never equals
      // it and rebuilds on every call, while "ABC" twice reuses the list.
      if (!string.IsNullOrEmpty(repeatType) && (ResultList == null || repeatType != m_WorkerCode) && m_Loader.MatterRef != null)
      {
        ResultList = new List<Intervenor>();

        m_WorkerCode = repeatType.ToUpper();

        // GetWorkers receives repeatType as given, while the field prefix used later takes the
        // upper-cased copy.
        IEnumerable<Intervenor> intervenants = BTIntervenorSelector.GetWorkers(repeatType, m_Loader.MatterRef.Intervenors, m_Loader.Context);

        ResultList.AddRange(intervenants.OrderBy(x => x.Id));
        oldSelector = m_Loader.SelectIntervenor;
        if (ResultList.Count == 0)
        {
          m_Loader.ForceValue("WRK", null);
        }
        else
        {
          m_Loader.SelectIntervenor = null;
        }
      }

      // The cursor resets even when the list is reused, so a repeated call replays from the first
      // intervenor.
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

          m_Loader.ForceValue("WRK", money);

          m_Loader.LoadValueInvervenor(money, "WRK-" + m_WorkerCode + "_");

          m_Loader.SetLoaded(JDFieldGroup.PER);
          m_Loader.LoadValueInvervenor(money, "PER_");

          hasValue = true;
        }
        else
        {
          m_Loader.SelectIntervenor = oldSelector;
          m_Loader.ReloadValue("WRK");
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
          FusionRepeaterData group = new FusionRepeaterData { DataGroups = new List<FusionRepeaterGroup>() };
          group.DataGroups.Add(new FusionRepeaterGroup { GroupCode = new[] { "WRK", "WRK-" + m_WorkerCode, "PER" }, ObjectClassId = item.ClassId, ObjectId = item.Id });
          dataGroup.Add(group);
        }
      }
      return dataGroup;
    }
  }
}
