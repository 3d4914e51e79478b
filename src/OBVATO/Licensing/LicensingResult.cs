/*
 * Carries the outcome of a licence check: a Successful flag set inside the assembly and a lazily
 * created list of (message, caption) error pairs that can be merged from other results and
 * cleared.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.Licensing
{
  /// <summary>
  /// Licensing verification operation result
  /// </summary>
  public class LicensingResult
  {
    /// <summary>
    /// Stays null until the first error is added, so GetErrors returns null rather than an empty
    /// list when there are no errors or after ClearErrors.
    /// </summary>
    private List<Tuple<string, string>> m_Errors;

    public LicensingResult()
    {
    }
    public bool Successful { get; internal set; }

    internal void AddError(string errorMsg, string errorCaption)
    {
      if (m_Errors == null)
      {
        m_Errors = new List<Tuple<string, string>>();
      }
      m_Errors.Add(new Tuple<string, string>(errorMsg, errorCaption));
    }

    internal void AddErrors(LicensingResult otherResult)
    {
      if( otherResult.m_Errors != null)
      {
        foreach (var error in otherResult.m_Errors)
        {
          if (m_Errors == null)
          {
            m_Errors = new List<Tuple<string, string>>();
          }
          m_Errors.Add(error);
        }
      }
    }

    internal void ClearErrors()
    {
      if (m_Errors != null)
      {
        m_Errors.Clear();
      }
      m_Errors = null;
    }

    public List<Tuple<string, string>> GetErrors()
    {
      return m_Errors;
    }

  }
}
