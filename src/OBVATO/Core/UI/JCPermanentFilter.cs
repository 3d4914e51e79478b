/*
 * Filter that is always active and decides each item with the function passed to its constructor.
 * It carries no name, key or selection: those members return empty strings and discard
 * assignments. FilterChanged ignores subscribers, so it never fires. Clean does nothing, and
 * BuildCustomFilters returns null rather than a task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OBVATO.Core.UI
{
  public class JCPermanentFilter : IJCFilter
{
    public delegate Boolean FilterFunc(object item);

    FilterFunc m_FilterFunction;

    public JCPermanentFilter(FilterFunc func)
    {
      m_FilterFunction = func;
    }

    #region IJCFilter Members

    public event EventHandler FilterChanged
    {
      add { }
      remove { }
    }

    public String GetCurrentCultureName()
    {
      return String.Empty;
    }

    public String Name
    {
      get
      {
        return "";
      }
      set
      {
      }
    }

    public String Key
    {
      get
      {
        return "";
      }
    }

    public string SelectedValues
    {
      get
      {
        return "";
      }
      set
      {
      }
    }

    public bool IsSet()
    {
      // Reporting itself as always set keeps the predicate applied whatever else is selected.
      return true;
    }

    public bool Filter(object item)
    {
      return m_FilterFunction.Invoke(item);
    }

    public void Clean()
    {
    }

    public Task BuildCustomFilters(System.Collections.IEnumerable l)
    {
      return null;
    }

    #endregion
  }
}
