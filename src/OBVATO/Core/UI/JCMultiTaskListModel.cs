/*
 * View model for a modal dialog that lists tasks and enables Accept only once every task reports
 * IsCompleted. Any change to the Tasks collection, or replacing the collection, recomputes
 * AllTasksCompleted through m_Tasks_Changed, and the Accept command reads that flag. Show selects
 * the first task, opens the default control in a JCEmptyWindow through the container manager and
 * returns what ShowModal returns. Accept closes the container with true and Cancel with false, and
 * subclasses can override the virtual hooks to change this.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
  public class JCMultiTaskListModel : JCCoreView
  {
    /// <summary>
    /// Stays null until first read; the Tasks getter then creates it and attaches both handlers.
    /// </summary>
    private ObservableItemCollection<JCTaskModel> m_Tasks = null;
    private ICommand m_AcceptCommand = null;
    private ICommand m_CancelCommand = null;

    private string m_TaskDescription = null;
    private string m_TaskTitle = null;
    private bool m_AllTasksCompleted = false;
    private FrameworkElement m_TaskControl = null;
    private JCTaskModel m_SelectedTask = null;

    public JCMultiTaskListModel(Context context = null, JCContainerManager containerManager = null)
      : base(context, containerManager)
    {
    }

    public string TaskTitle
    {
      get { return m_TaskTitle; }
      set
      {
        if(m_TaskTitle != value)
        {
          m_TaskTitle = value;
          NotifyPropertyChanged("TaskTitle");
        }
      }
    }

    public string TaskDescription
    {
      get { return m_TaskDescription; }
      set
      {
        if(m_TaskDescription != value)
        {
          m_TaskDescription = value;
          NotifyPropertyChanged("TaskDescription");
        }
      }
    }

    public FrameworkElement TaskControl
    {
      get { return m_TaskControl; }
      set
      {
        if(m_TaskControl != value)
        {
          m_TaskControl = value;
          NotifyPropertyChanged("TaskControl");
        }
      }
    }

    public ObservableItemCollection<JCTaskModel> Tasks
    {
      get
      {
        // Because of this, the getter never returns null, even after the setter has been given
        // null.
        if(m_Tasks == null)
        {
          m_Tasks = new ObservableItemCollection<JCTaskModel>();
          m_Tasks.Changed += m_Tasks_Changed;
          m_Tasks.CollectionItemModified += m_Tasks_CollectionItemModified;
        }
        return m_Tasks;
      }
      set
      {
        if(m_Tasks != value)
        {
          // Detaches from the old collection so it no longer updates AllTasksCompleted.
          if(m_Tasks != null)
          {
            m_Tasks.Changed -= m_Tasks_Changed;
            m_Tasks.CollectionItemModified -= m_Tasks_CollectionItemModified;
          }

          m_Tasks = value;

          if (m_Tasks != null)
          {
            m_Tasks.Changed += m_Tasks_Changed;
            m_Tasks.CollectionItemModified += m_Tasks_CollectionItemModified;
          }

          NotifyPropertyChanged("Tasks");
          // The new collection raises no Changed event when it is assigned, so the flag is
          // recomputed here. Reading Tasks also turns a null value into a new empty collection,
          // which counts as all completed.
          m_Tasks_Changed(Tasks, EventArgs.Empty);
        }
      }
    }

    public JCTaskModel SelectedTask
    {
      get { return m_SelectedTask; }
      set
      {
        if(m_SelectedTask != value)
        {
          m_SelectedTask = value;
          NotifyPropertyChanged("SelectedTask");
        }
      }
    }

    public ICommand AcceptCommand
    {
      get
      {
        if (m_AcceptCommand == null)
        {
          // WPF asks the RelayCommand for CanDoAcceptCommand, so the Accept button stays disabled
          // until AllTasksCompleted is true.
          m_AcceptCommand = new RelayCommand(x => { DoAcceptCommand(); }, x => { return CanDoAcceptCommand(); });
        }
        return m_AcceptCommand;
      }
    }

    public ICommand CancelCommand
    {
      get
      {
        if (m_CancelCommand == null)
        {
          m_CancelCommand = new RelayCommand(x => { DoCancelCommand(); }, x => { return CanDoCancelCommand(); });
        }
        return m_CancelCommand;
      }
    }

    public bool AllTasksCompleted
    {
      get { return m_AllTasksCompleted; }
      set
      {
        if(m_AllTasksCompleted != value)
        {
          m_AllTasksCompleted = value;
          NotifyPropertyChanged("AllTasksCompleted");
        }
      }
    }

    public bool Show()
    {
      // Preselects the first task; with an empty list SelectedTask keeps its previous value.
      if(Tasks.Count > 0)
      {
        SelectedTask = Tasks[0];
      }

      JCEmptyWindow window = new JCEmptyWindow();
      // Subclasses override window_Closing to react to the window closing, for example by setting
      // e.Cancel.
      window.Closing += window_Closing;

      return this.ContainerManager.ShowModal<JCEmptyWindow>(window, this.TaskTitle, this.ControlView, this);
    }

    protected virtual void window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {

    }

    protected virtual void m_Tasks_Changed(object sender, EventArgs e)
    {
      // All returns true for an empty collection, so zero tasks count as completed. For three
      // tasks with one incomplete, the flag is false.
      this.AllTasksCompleted = Tasks.All(x => x.IsCompleted);
    }

    /// <summary>
    /// The base handler does nothing, so a change to one item's properties does not recompute
    /// AllTasksCompleted unless a subclass handles it here.
    /// </summary>
    protected virtual void m_Tasks_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
    {

    }

    protected virtual void DoAcceptCommand()
    {
      // Passes true to the container to signal acceptance; Cancel passes false.
      this.ContainerManager.CloseContainer(true);
    }

    protected virtual bool CanDoAcceptCommand()
    {
      return AllTasksCompleted;
    }

    protected virtual void DoCancelCommand()
    {
      this.ContainerManager.CloseContainer(false);
    }

    protected virtual bool CanDoCancelCommand()
    {
      return true;
    }

    protected override FrameworkElement GetDefaultControl()
    {
      // Binds the control to this model through DataContext so it can use Tasks, SelectedTask and
      // the commands.
      return new JCMultiTaskListControl() { DataContext = this };
    }
  }
}
