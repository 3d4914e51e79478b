/*
 * Defines a hook definition carrying an activity definition id, an activity state id, an assignee
 * type and id, and a length in minutes, plus a factory that pairs it with ActivityHook. Building
 * the factory runs HookDefFactory, which registers the definition creator and links a sample
 * ActivityHookDef to the ActivityHook creator in EventHookFactory. Each setter raises a change
 * notification only when the new value differs from the stored one.
 */
using OBVATO.Utilities;

namespace OBVATO.Core
{
  public class ActivityHookDefFactory : HookDefFactory<ActivityHookDef>
  {
    /// <summary>
    /// Both lambdas return a new instance on every call, and the base constructor also calls the
    /// first one once to get a sample definition to register.
    /// </summary>
    public ActivityHookDefFactory()
      : base(() => { return new ActivityHookDef(); }, () => { return new ActivityHook(); })
    { }
  }

  public class ActivityHookDef : HookDef
  {
    private int m_ActivityStateId;
    private double m_LengthInMinutes;
    private int m_ActivityDefinitionId;
    private AssigneeType m_AssigneeType;
    private int m_AssigneeId;

    public static string DefName = "ActivityHookDef";

    public int ActivityDefinitionId
    {
      get { return m_ActivityDefinitionId; }
      set
      {
        if (m_ActivityDefinitionId != value)
        {
          m_ActivityDefinitionId = value;
          NotifyPropertyChanged("ActivityDefinitionId");
        }
      }
    }

    public AssigneeType AssigneeType
    {
      get { return m_AssigneeType; }
      set
      {
        if (m_AssigneeType != value)
        {
          m_AssigneeType = value;
          NotifyPropertyChanged("AssigneeType");
        }
      }
    }

    public int AssigneeId
    {
      get { return m_AssigneeId; }
      set
      {
        if (m_AssigneeId != value)
        {
          m_AssigneeId = value;
          NotifyPropertyChanged("AssigneeId");
        }
      }
    }

    public double LengthInMinutes
    {
      get { return m_LengthInMinutes; }
      set
      {
        // NaN never equals itself, so assigning NaN raises a notification on every set.
        if (m_LengthInMinutes != value)
        {
          m_LengthInMinutes = value;
          NotifyPropertyChanged("LengthInMinutes");
        }
      }
    }

    public int ActivityStateId
    {
      get { return m_ActivityStateId; }
      set
      {
        if (m_ActivityStateId != value)
        {
          m_ActivityStateId = value;
          NotifyPropertyChanged("ActivityStateId");
        }
      }
    }
  }
}
