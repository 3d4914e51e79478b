/*
 * Recipient-selection model for email that narrows the base list of Destinataire items through a
 * view filter. ForNotification and the inherited ShowEmploye flag decide which active recipients
 * appear, and changing ForNotification refreshes the view.
 */
using OBVATO.Core.UI;
using System.Collections.Generic;

namespace OBVATO.Business.UI.ValriRio
{
  internal class JDocSelectDestinataireEmailModel : SelectDestinaireModel
  {
    public const string c_ExtraPropForNotification = "ForNotification";

    private bool m_ForNotification;
    private bool m_ShowNotification;

    public JDocSelectDestinataireEmailModel(IEnumerable<Destinataire> actors, bool showNotification)
      : base(actors, true, true)
    {
      DestinatairesView.Filter = view_filter;
      this.ShowNotification = showNotification; 
    }

    /// <summary>
    /// Inactive items never appear. With ShowEmploye on, employee-only items always show and others
    /// show unless ForNotification is on and the item is not a notification one. With it off,
    /// employee-only items are hidden. For example, an active non-employee item that is not a
    /// notification one is hidden once ForNotification is true.
    /// </summary>
    private bool view_filter(object obj)
    {
      Destinataire item = (Destinataire)obj;
      if (item.IsActive)
      {
        bool itemIsEmployee = item.IsEmployeeOnly;
        bool itemIsNotif = item.IsNotif;

        if (ShowEmploye)
        {
          return itemIsEmployee || !ForNotification || itemIsNotif;
        }
        else
        {
          return !itemIsEmployee && (!ForNotification || itemIsNotif);
        }
      }
      return false;
    }

    public bool ForNotification
    {
      get { return m_ForNotification; }
      set 
      {
        if (m_ForNotification != value)
        {
          m_ForNotification = value;
          // Raised under the shared constant name so callers can refer to it as an extra property.
          this.NotifyPropertyChanged(c_ExtraPropForNotification);
          DestinatairesView.Refresh();
          NotifyPropertyChanged("AvalaiblePersonTitle");
        } 
      }
    }

    public bool ShowNotification
    {
      get { return m_ShowNotification; }
      set
      {
        if (m_ShowNotification != value)
        {
          m_ShowNotification = value;
          this.NotifyPropertyChanged("ShowNotification");
        }
      }
    }
  }
}
