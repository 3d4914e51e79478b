/*
 * Provides a base for named hook definitions, whose Name setter notifies only on change, and a
 * generic factory base that registers both the definition and its hook creator.
 */
using OBVATO.Utilities;
using System;

namespace OBVATO.Core
{
  public abstract class HookDef : BaseMetaData
  {
    private string m_Name;

    public string Name
    {
      get { return m_Name; }
      set
      {
        if (m_Name != value)
        {
          m_Name = value;
          NotifyPropertyChanged("Name");
        }
      }
    }
  }

  public abstract class HookDefFactory<T> : MetaDataFactoryRegister<T> where T : HookDef
  {
    public HookDefFactory(Func<T> hookDefFactoryFunction, Func<BaseEventHook> hookFactoryFunction) : base(hookDefFactoryFunction)
    {
      // The definition creator is invoked once here, at construction, to give RegisterHook a
      // sample definition paired with the hook creator.
      Singleton<EventHookFactory>.Instance.RegisterHook(hookDefFactoryFunction(), hookFactoryFunction);
    }
  }
}
