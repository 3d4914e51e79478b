/*
 * View model for a view that shows an HTML string. GetDefaultControl creates a JCHTMLControl bound
 * to this model, and replacing HTML raises a change notification. The toolbars expose a single
 * copy button on the left. The copy command works on the browser document inside that control, so
 * the control must already have been created before the command runs. The toolbar collections and
 * the command are created lazily on first access and then reused.
 */
using OBVATO.Classes.Protocol.Interfaces;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
  public class JCHTMLModel : JCCoreView, IJCToolbarMenu
  {
    private String m_HTML;

    public JCHTMLModel(String html, Context context = null, JCContainerManager containerManager = null) : base(context, containerManager)
    {
      m_HTML = html;
    }

    public string HTML
    {
      get { return m_HTML; }
      set
      {
        if (m_HTML != value)
        {
          m_HTML = value;
          NotifyPropertyChanged("HTML");
        }
      }
    }

    protected ObservableCollection<IJCExecutableItem> m_LeftToolbarItems = null;
    public virtual ObservableCollection<IJCExecutableItem> LeftToolbarItems
    {
      get
      {
        // Built once: the copy button takes its style from the shared control resource dictionary
        // and is wired to CopyCommand, which is itself created on first use.
        if (m_LeftToolbarItems == null)
        {
          m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
          m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["CopyButton"] as Style, CopyCommand, "Copier", null));
        }
        return m_LeftToolbarItems;
      }
    }

    protected ObservableCollection<IJCExecutableItem> m_RightToolbarItems = null;
    public virtual ObservableCollection<IJCExecutableItem> RightToolbarItems
    {
      get
      {
        // Created empty; the same instance is returned on every access, so items added to it stay.
        if (m_RightToolbarItems == null)
        {
          m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
        }
        return m_RightToolbarItems;
      }
    }

    private bool m_DisableToolbar = false;
    public bool DisableToolbar
    {
      get
      {
        return m_DisableToolbar;
      }
      set
      {
        if (m_DisableToolbar != value)
        {
          m_DisableToolbar = value;
          NotifyPropertyChanged("DisableToolbar");
        }
      }
    }

    protected override FrameworkElement GetDefaultControl()
    {
     JCHTMLControl control = new JCHTMLControl();
     // With the model as DataContext, bindings inside the control resolve against this model's
     // properties.
     control.DataContext = this;
      return control;
    }

    private ICommand m_CopyCommand;

    public ICommand CopyCommand
    {
      get
      {
        // The command is given an empty name, and CanExecuteCopyCommand always returns true, so
        // the button is always enabled.
        if (m_CopyCommand == null)
          m_CopyCommand = new NamedRelayCommand("", ExecuteCopyCommand, CanExecuteCopyCommand);
        return m_CopyCommand;
      }
    }

    private void ExecuteCopyCommand(object parameter)
    {
      // Selects the whole document, then copies it to the clipboard through the browser's own
      // editing commands; this relies on ControlView being a JCHTMLControl, and does nothing
      // until a document has loaded.
      dynamic doc = (ControlView as JCHTMLControl).WebBrowser.Document;
      if ((object)doc == null)
        return;
      doc.ExecCommand("SelectAll", false, null);
      doc.ExecCommand("Copy", false, null);
    }

    private Boolean CanExecuteCopyCommand(object parameter)
    {
      return true;
    }
  }
}
