/*
 * Holds a collection of hook definitions and turns each Changed event of that collection into a
 * "Hooks" notification on the owner; a factory registers its creator.
 */
using OBVATO.Utilities;
using System;

namespace OBVATO.Core
{
  public class HookDefs : BaseMetaData
  {
    private ObservableItemCollection<HookDef> m_Hooks;
    public ObservableItemCollection<HookDef> Hooks
    {
      get
      {
        // The getter creates an empty collection on first read, so after null is assigned, the
        // next read creates and subscribes to a fresh one.
        if (m_Hooks == null)
        {
          m_Hooks = new ObservableItemCollection<HookDef>();
          m_Hooks.Changed += m_Hooks_Changed;
        }
        return m_Hooks;
      }
      set
      {
        if (m_Hooks != value)
        {
          // The old collection is unsubscribed first so that it stops raising notifications on
          // this object.
          if (m_Hooks != null)
          {
            m_Hooks.Changed -= m_Hooks_Changed;
          }

          m_Hooks = value;

          if (m_Hooks != null)
          {
            m_Hooks.Changed += m_Hooks_Changed;
          }
        }
      }
    }

    void m_Hooks_Changed(object sender, System.EventArgs e)
    {
      NotifyPropertyChanged("Hooks");
    }
  }

  public class HookDefsFactory : MetaDataFactoryRegister<HookDefs>
  {
    public HookDefsFactory() : base(() => { return new HookDefs(); }) { }
  }
}
