using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;

namespace OBVATO.ValriRio.Fields
{
  /// <summary>
  /// Repeats over objects given by the caller (share transactions of a list, the records of a
  /// mail merge), forcing each in turn into the loader's group. The group is the repeat type given
  /// to InitRepeater, else the group of the objects' kind (PER for actors, CRA for corporate
  /// actors, WRK for intervenors, SHT for share transactions).
  /// </summary>
  public class ObjectRepeater : IFieldRepeater
  {
    private readonly List<object> m_Objects;
    private int m_currentIndex = 0;
    private string m_GroupCode;

    public ObjectRepeater(IFieldLoader loader, IEnumerable<object> objects)
    {
      Loader = loader as FieldLoader90;
      m_Objects = objects != null ? objects.Where(x => x != null).ToList() : new List<object>();
    }

    /// <summary>
    /// The loader filled for each record; a mail merge sets it from its first generator.
    /// </summary>
    public FieldLoader90 Loader { get; set; }

    public string GroupCode
    {
      get
      {
        if (!string.IsNullOrEmpty(m_GroupCode)) return m_GroupCode;
        object first = m_Objects.FirstOrDefault();
        if (first is CorpoActor) return JDFieldGroup.CRA.ToString();
        if (first is Actor) return JDFieldGroup.PER.ToString();
        if (first is Intervenor) return JDFieldGroup.WRK.ToString();
        if (first is ShareTransaction) return JDFieldGroup.SHT.ToString();
        return first != null ? first.GetType().Name : string.Empty;
      }
    }

    public object Current { get; private set; }

    /// <summary>
    /// The current record as a choice answer, "[GROUP:classId:id]" like JDFieldChoice.AnswerRefId;
    /// empty before the first record.
    /// </summary>
    public string CurrentAnswer
    {
      get
      {
        BusinessObject bo = Current as BusinessObject;
        return bo != null ? string.Format("[{0}:{1}:{2}]", GroupCode, bo.ClassId, bo.Id) : string.Empty;
      }
    }

    public int InitRepeater(string repeatType, string name = "")
    {
      if (!string.IsNullOrEmpty(repeatType)) m_GroupCode = repeatType;
      m_currentIndex = 0;
      Current = null;
      return m_Objects.Count;
    }

    public bool NextRepeatRecord(bool isNextField = false)
    {
      if (m_currentIndex < m_Objects.Count)
      {
        Current = m_Objects[m_currentIndex++];
        if (Loader != null) Loader.ForceValue(GroupCode, Current);
        return true;
      }

      Current = null;
      if (Loader != null) Loader.ReloadValue(GroupCode);
      return false;
    }

    public IEnumerable<FusionRepeaterData> GetRepeaterData()
    {
      List<FusionRepeaterData> dataGroup = new List<FusionRepeaterData>();
      foreach (BusinessObject item in m_Objects.OfType<BusinessObject>())
      {
        FusionRepeaterData group = new FusionRepeaterData { DataGroups = new List<FusionRepeaterGroup>() };
        group.DataGroups.Add(new FusionRepeaterGroup { GroupCode = new[] { GroupCode }, ObjectClassId = item.ClassId, ObjectId = item.Id });
        dataGroup.Add(group);
      }
      return dataGroup;
    }
  }
}
