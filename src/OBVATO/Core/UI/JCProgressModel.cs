namespace OBVATO.Core.UI
{
  using OBVATO.Core.Types;
  using System;
  using System.Windows;
  using System.Windows.Input;
  using System.Threading.Tasks;
  using System.Timers;

  /// <summary>
  /// View model for the modal progress dialog: it shows the window, runs the start action off the
  /// UI thread once loaded, and refreshes a remaining-time estimate every second.
  /// </summary>
  public class JCProgressModel : JCCoreView
  {
    #region Private Members

    private DateTime m_firstTime;
    private JCProgress m_Progress;
    private bool m_CanCancel;
    private Action m_OnCancelAction;
    private string m_EstimatedTime;
    private ICommand m_CancelCommand;
    private JCCoreWindow m_ProgressWindow;
    private Window m_Owner;
    private Timer m_EstimateTimer;
    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the JCProgressModel class.
    /// </summary>
    public JCProgressModel(JCProgress progress, Window owner = null) : base(null, new JCContainerManager(null))
    {
      Progress = progress;
      m_Owner = owner;
      Title = UIStrings.Txt_DowloadTitle;
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Start computing estimated time.
    /// </summary>
    public void StartCalculatingEstimatedTime()
    {
      m_firstTime = DateTime.Now;

      // The timer is created once and reused, so calling this again only resets the start time and
      // restarts it.
      if (m_EstimateTimer == null)
      {
        m_EstimateTimer = new Timer(1000d);
        m_EstimateTimer.AutoReset = true;
        m_EstimateTimer.Elapsed += m_EstimateTimer_Elapsed;
      }

      m_EstimateTimer.Start();
    }

    /// <summary>
    /// Runs on a thread-pool thread because System.Timers.Timer does not raise Elapsed on the UI
    /// thread.
    /// </summary>
    private void m_EstimateTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
      if (Progress.Value != 0)
      {
        string format = "Terminé dans approx.: {0} - Temps écoulé.: {1}";
        // Remaining work as a multiple of work already done, e.g. Maximum 100 and Value 25 give 3,
        // so 20 s elapsed projects 60 s more. Value 0 is skipped above to avoid dividing by zero.
        double value = (Progress.Maximum - Progress.Value) / ((double)Progress.Value);
        TimeSpan ts = (DateTime.Now - m_firstTime);
        ts = TimeSpan.FromSeconds(value * ts.TotalSeconds);
        string f1 = ts.ToString(@"h\:mm\:ss");
        ts = (DateTime.Now - m_firstTime);
        EstimatedTime = string.Format(format, f1, ts.ToString(@"h\:mm\:ss"));
      }
    }

    /// <summary>
    /// Stop computing estimated time.
    /// </summary>
    public void StopCalculatingEstimatedTime()
    {
      if (m_EstimateTimer != null)
      {
        m_EstimateTimer.Stop();
      }
    }

    /// <summary>
    /// Start progress.
    /// </summary>
    public bool Start()
    {
      bool result = true;

      try
      {
        m_ProgressWindow = (ControlView as JCCoreWindow);
        m_ProgressWindow.DataContext = this;
        m_ProgressWindow.Title = Title;
        m_ProgressWindow.Loaded += ProgressWindow_Loaded;

        // ShowModal is expected to block until End closes the window; false is returned only if
        // the view is not a JCCoreWindow or showing throws.
        m_ProgressWindow.ShowModal(
          Title,
          null,
          m_Owner,
          this);
      }
      catch (Exception)
      {
        result = false;
      }

      return result;
    }

    /// <summary>
    /// Stop progress.
    /// </summary>
    public void End()
    {
      // End before Start does nothing.
      if (m_ProgressWindow == null)
      {
        return;
      }

      // Tell the dispatcher to run the code below. Since this is async using the dispatcher allows
      // this class to work with both thread and task.
      m_ProgressWindow.Dispatcher.Invoke(() =>
      {
        m_ProgressWindow.Close();
      });
    }
    #endregion

    #region Protected Methods

    /// <summary>
    /// Get default control.
    /// </summary>
    /// <returns>A framework element.</returns>
    protected override FrameworkElement GetDefaultControl()
    {
      return new JCProgressDialog(m_Owner) { SizeToContent = SizeToContent.Height };
    }
    #endregion

    #region Public Properties

    /// <summary>
    /// Gets or sets progress object.
    /// </summary>
    /// <value>Progress object.</value>
    public JCProgress Progress
    {
      get
      {
        return m_Progress;
      }

      set
      {
        if (m_Progress != value)
        {
          m_Progress = value;
          NotifyPropertyChanged("Progress");
        }
      }
    }

    /// <summary>
    /// Gets or sets a flag telling whether the progress can be cancelled.
    /// </summary>
    /// <value>Can cancel the operation.</value>
    public bool CanCancel
    {
      get
      {
        return m_CanCancel;
      }

      set
      {
        if (m_CanCancel != value)
        {
          m_CanCancel = value;
          NotifyPropertyChanged("CanCancel");
        }
      }
    }

    /// <summary>
    /// Gets or sets a function to execute when the progress window is loaded.
    /// </summary>
    /// <value>Action to execute when the window is loaded.</value>
    public Action OnStartAction { get; set; }

    /// <summary>
    /// Gets or sets a function to execute when the user press cancel.
    /// </summary>
    /// <value>Action to execute when the user close the window.</value>
    public Action OnCancelAction
    {
      get
      {
        return m_OnCancelAction;
      }

      // Assigning a cancel action is what enables the Cancel button; assigning null disables it.
      set
      {
        CanCancel = (value != null);
        m_OnCancelAction = value;
      }
    }

    public string EstimatedTime
    {
      get
      {
        return m_EstimatedTime;
      }

      set
      {
        if (m_EstimatedTime != value)
        {
          m_EstimatedTime = value;
          NotifyPropertyChanged("EstimatedTime");
        }
      }
    }
    #endregion

    #region Private Methods

    private void ProgressWindow_Loaded(object sender, EventArgs e)
    {
      if (OnStartAction != null)
      {
        // The start action runs on a worker task so the modal window stays responsive; it is
        // cleared so a second Loaded cannot run it twice.
        Task.Run(OnStartAction).ContinueWith(t =>
        {
          t.Exception.Handle(ex => true);
          End();
        }, TaskContinuationOptions.OnlyOnFaulted);
        OnStartAction = null;
      }

      // Detached after the first load so the handler fires only once per window.
      m_ProgressWindow.Loaded -= ProgressWindow_Loaded;
    }
    #endregion

    #region Relay Commands

    /// <summary>
    /// Cancel command.
    /// </summary>
    public ICommand CancelCommand
    {
      get
      {
        if (m_CancelCommand == null)
        {
          // Built lazily and cached so bindings always get the same command instance.
          m_CancelCommand = new NamedRelayCommand(UIStrings.BtnCancel, ExecuteCancelCommand, CanExecuteCancelCommand);
        }

        return m_CancelCommand;
      }
    }

    private void ExecuteCancelCommand(object parameter)
    {
      if (OnCancelAction != null)
      {
        OnCancelAction();
      }
    }

    private bool CanExecuteCancelCommand(object parameter)
    {
      return CanCancel;
    }
    #endregion
  }
}
