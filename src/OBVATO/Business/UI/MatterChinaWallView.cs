/*
 * Edits a matter's restriction state and its authorisation lists for WPF binding, and saves them
 * in one storage transaction together with a call that secures or unsecures the matter. Child
 * collection views, the model cast and the toolbar are built lazily on first get. DetachModel
 * clears those caches, and AttachModel's blanket property notification makes bindings read them
 * again. Saving needs a fixed order: confirm with the user, run the transaction, then DetachModel,
 * Load, close if required, and AttachModel.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.IO;

using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Business.Model;
using OBVATO.Core.UI;
using JCMsgBox = OBVATO.Core.UI.JCMsgBox;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Business.UI.ValriRio;
using System.Windows.Input;
using System.Windows.Data;
using System.Collections.ObjectModel;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
  public class MatterChinaWallView : BusinessObjectEditView, IJCToolbarMenu
  {
    #region Properties

    /// <summary>
    /// Null means not yet computed. After the first read the value is kept for the view's lifetime,
    /// and DetachModel does not reset it.
    /// </summary>
    private bool? m_IsConsultationOnly;
    public bool IsConsultationOnly
    {
      get
      {
        if (!m_IsConsultationOnly.HasValue)
        {
          // The view is consultation-only when the permission manager denies the feature at the
          // level passed for this Context.
          m_IsConsultationOnly = !Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MatterSetChinaWallFeature, 2, Context);
        }
        return m_IsConsultationOnly.Value;
      }
    }

    private AuthorizedPersonCollectionView m_AuthorizedPersonCollectionView;
    public AuthorizedPersonCollectionView AuthorizedPersonCollectionView
    {
      get
      {
        // Stays null until a MatterChinaWallModel is attached, so a binding that reads early gets
        // null and retries on its next read.
        if (MatterChinaWallModel != null && m_AuthorizedPersonCollectionView == null)
        {
          m_AuthorizedPersonCollectionView = new AuthorizedPersonCollectionView(MatterChinaWallModel.AuthorizedPersonCollectionModel);
          m_AuthorizedPersonCollectionView.Title = ModelStrings.ReferencePersonCollectionModelName;
        }
        return m_AuthorizedPersonCollectionView;
      }
    }

    private AuthorizedPersonCollectionView m_AuthorizedByUserCollectionView;
    public AuthorizedPersonCollectionView AuthorizedByUserCollectionView
    {
      get
      {
        if (MatterChinaWallModel != null && m_AuthorizedByUserCollectionView == null)
        {
          m_AuthorizedByUserCollectionView = new AuthorizedPersonCollectionView(MatterChinaWallModel.AuthorizedByUserCollectionModel);
          // Only one of the two user lists is active at a time. This one is allowed when
          // authorisation is not managed by exclusion, and the exclusion list takes the opposite
          // flag. OnDataPropertyChanged keeps both flags in step.
          m_AuthorizedByUserCollectionView.IsAllowed = !this.MatterChinaWallModel.ChinaAuthorisationManageByExclusion;
          m_AuthorizedByUserCollectionView.CanEdit = !IsConsultationOnly;
          m_AuthorizedByUserCollectionView.AllowedNewActorId = MatterChinaWallModel.GetAuthorisationAllowedActor();
          m_AuthorizedByUserCollectionView.Title = OBVATO.Business.UI.BUIStrings.ChinaWallExtraAutorisation;
        }
        return m_AuthorizedByUserCollectionView;
      }
    }

    private AuthorizedPersonCollectionView m_ExcludedByUserCollectionView;
    public AuthorizedPersonCollectionView ExcludedByUserCollectionView
    {
      get
      {
        if (MatterChinaWallModel != null && m_ExcludedByUserCollectionView == null)
        {
          m_ExcludedByUserCollectionView = new AuthorizedPersonCollectionView(MatterChinaWallModel.ExcludedByUserCollectionModel);
          m_ExcludedByUserCollectionView.IsAllowed = this.MatterChinaWallModel.ChinaAuthorisationManageByExclusion;
          m_ExcludedByUserCollectionView.AllowedNewActorId = MatterChinaWallModel.GetAuthorisationAllowedActor();
          m_ExcludedByUserCollectionView.CanEdit = !IsConsultationOnly;
          m_ExcludedByUserCollectionView.Title = OBVATO.Business.UI.BUIStrings.ChinaWallExclusions;
        }
        return m_ExcludedByUserCollectionView;
      }
    }

    /// <summary>
    /// Cached handler, created on demand by the CSRHandler getter.
    /// </summary>
    private ICSRHandler m_CSRHandler;

    private BOActivityCollectionView m_ActivityCollectionView;
    public BOActivityCollectionView ActivityCollectionView
    {
      get
      {
        if (MatterChinaWallModel != null && m_ActivityCollectionView == null)
        {
          m_ActivityCollectionView = new BOActivityCollectionView(this.MatterChinaWallModel.ChinaWallActivities);
        }
        return m_ActivityCollectionView;
      }
    }
    #endregion
    #region Property Accessors

    /// <summary>
    /// Cached cast of Model. It is null when Model is not a MatterChinaWallModel, and DetachModel
    /// clears it.
    /// </summary>
    private MatterChinaWallModel m_MatterChinaWallModel;

    protected MatterChinaWallModel MatterChinaWallModel
    {
      get
      {
        if (this.m_MatterChinaWallModel == null)
          this.m_MatterChinaWallModel = this.Model as MatterChinaWallModel;
        return this.m_MatterChinaWallModel;
      }
    }

    public ICSRHandler CSRHandler
    {
      get
      {
        // A handler is built only for a stored matter (Id > 0). For a new matter the getter
        // returns null and tries again on the next read.
        if (m_CSRHandler == null && MatterChinaWallModel.Id > 0)
        {
          m_CSRHandler = new ValriRio.CSRHandler(Context, OBVATO.Utilities.Singleton<MatterCreator>.Instance.Create(MatterChinaWallModel.Id, Context));
        }
        return m_CSRHandler;
      }
      set
      {
        if (m_CSRHandler != value)
        {
          m_CSRHandler = value;

          NotifyPropertyChanged("CSRHandler");
        }
      }
    }

    public bool IsRestrictedChanged
    {
      get
      {
        // True while the current restriction differs from the loaded state. ExecuteSaveCommand
        // reloads the model after a save, which makes this false again.
        return MatterChinaWallModel.IsRestricted != MatterChinaWallModel.WasRestricteed;
      }
    }

    public string NoteTitle
    {
      get
      {
        // NoteTitle, the toggle style and the tooltip all follow IsRestricted, and
        // OnDataPropertyChanged notifies all three when it changes.
        if (MatterChinaWallModel.IsRestricted)
        {
          return OBVATO.Business.UI.BUIStrings.ChinaWallActivationNote;
        }
        else
        {
          return OBVATO.Business.UI.BUIStrings.ChinaWallDesactivationNote;
        }
      }

    }

    public Style ToggleActiveInactiveStyle
    {
      get
      {
        // The style shows the current state, a lock when restricted, while the tooltip offers the
        // opposite action (deactivate when restricted).
        if (MatterChinaWallModel.IsRestricted)
        {
          return OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["LockButton"] as Style;
        }
        else
        {
          return OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["UnlockButton"] as Style;
        }
      }
    }

    public string ToggleActiveInactiveToolTip
    {
      get
      {
        if (MatterChinaWallModel.IsRestricted)
        {
          return OBVATO.Core.UI.UIStrings.TxtDesactivate;
        }
        else
        {
          return OBVATO.Core.UI.UIStrings.TxtActivate;
        }
      }
    }

    #endregion
    #region Public Methods

    public MatterChinaWallView(MatterChinaWallModel matterChinaWallModel, Context context = null, JCContainerManager containerManager = null)
      : base(matterChinaWallModel, context, containerManager)
    {      
    }

    public bool ShowDialog()
    {
      // The 600x600 empty window is only a host. CanCloseParentWindow is set before ShowModal so
      // that the container can close this window.
      JCEmptyWindow emtpyControl = new JCEmptyWindow { Height = 600, Width = 600 };
      ContainerManager.CanCloseParentWindow = true;
      return ContainerManager.ShowModal(emtpyControl, OBVATO.Business.UI.BUIStrings.ChinaWallTitle, ControlView, this);
    }

    #endregion
    #region Framework Overloads

    protected override void AttachModel()
    {
      base.AttachModel();
      // A null property name tells WPF that every property changed, so bindings re-read the lazy
      // getters whose caches DetachModel cleared.
      NotifyPropertyChanged(null);
    }

    protected override void DetachModel()
    {
      // Each child view detaches from the old model's collections and is set to null, so the next
      // read builds it against the newly attached model.
      base.DetachModel();
      m_MatterChinaWallModel = null;
      if (m_AuthorizedPersonCollectionView != null)
      {
        m_AuthorizedPersonCollectionView.DetachCollection();
        m_AuthorizedPersonCollectionView = null;
      }
      if (m_AuthorizedByUserCollectionView != null)
      {
        m_AuthorizedByUserCollectionView.DetachCollection();
        m_AuthorizedByUserCollectionView = null;
      }
      if (m_ExcludedByUserCollectionView != null)
      {
        m_ExcludedByUserCollectionView.DetachCollection();
        m_ExcludedByUserCollectionView = null;
      }
      if (m_ActivityCollectionView != null)
      {
        m_ActivityCollectionView.DetachCollection();
        m_ActivityCollectionView = null;
      }
    }

    protected override FrameworkElement GetDefaultControl()
    {
      FrameworkElement matterChinaWallControl = new MatterChinaWallControl();
      matterChinaWallControl.DataContext = this;
      return matterChinaWallControl;
    }

    public override void OnDataPropertyChanged(string propertyName)
    {
      base.OnDataPropertyChanged(propertyName);
      // IsRestricted feeds four derived properties, and each is re-notified here so the note and
      // the toggle button update at once.
      if (propertyName == "IsRestricted")
      {
        NotifyPropertyChanged("IsRestrictedChanged");
        NotifyPropertyChanged("NoteTitle");
        NotifyPropertyChanged("ToggleActiveInactiveStyle");
        NotifyPropertyChanged("ToggleActiveInactiveToolTip");
      }
      if (propertyName == "ChinaAuthorisationManageByExclusion")
      {
        // Only views already built are updated. A view created later reads the flag in its getter.
        if (m_AuthorizedByUserCollectionView != null)
        {
          m_AuthorizedByUserCollectionView.IsAllowed = !this.MatterChinaWallModel.ChinaAuthorisationManageByExclusion;
        }
        if (m_ExcludedByUserCollectionView != null)
        {
          m_ExcludedByUserCollectionView.IsAllowed = this.MatterChinaWallModel.ChinaAuthorisationManageByExclusion;
        }
      }
    }


    protected override bool ExecuteSaveCommand(object parameter)
    {
      bool closeAfterSave = false;

      // The user confirms before any save. Activation asks once. Deactivation asks once, then asks
      // again if BTJaltetro finds unlocked restricted documents in the matter. A No at any prompt
      // returns false and nothing is saved.
      if(IsRestrictedChanged)
      {
        if (MatterChinaWallModel.IsRestricted)
        {
          if (JCMsgBox.ShowYesNo(OBVATO.Business.UI.BUIStrings.ChinaWallActivationWarning) != MessageBoxResult.Yes)
          {
            return false;
          }
        }
        else
        {
          if (JCMsgBox.ShowYesNo(OBVATO.Business.UI.BUIStrings.ChinaWallDeactivationWarning) != MessageBoxResult.Yes)
          {
            return false;
          }

          if (BTJaltetro.ContainsUnlockedRestrictedDocuments(MatterChinaWallModel.GetMatter()))
          {
            if (JCMsgBox.ShowYesNo(OBVATO.Business.UI.BUIStrings.ChinaWallDeactivationCheckoutWarning) != MessageBoxResult.Yes)
            {
              return false;
            }
          }
        }
      }

      // A bool parameter of true asks to close after saving. Any other parameter, including null,
      // keeps the view open.
      if (parameter != null && parameter is bool)
      {
        closeAfterSave = (bool)parameter;
      }

      Status status;
      // Validation, save and the secure/unsecure call all run inside one storage transaction. The
      // secure call runs only when Save returned OK and the restriction changed;
      // IsRestrictedChanged still compares against the loaded state here because the reload comes
      // later. A false result from the call becomes Status.ERR.
      status = (Status) Context.Storage.Transaction((OBVATO.Core.Storage.DbStorage.MethodInTransaction)delegate
      {
        if (!Model.IsValid())
        {
          return Status.ModelNotValid;
        }

        status = Model.Save();

        if (status == Status.OK && IsRestrictedChanged)
        {
          Jaltetro.Common.JaltetroWallOperation jaltetroFuncs = new OBVATO.Jaltetro.Common.JaltetroWallOperation(Context);

          if(MatterChinaWallModel.IsRestricted)
          {
            status = jaltetroFuncs.SecureMatter(Model.Id) ? Status.OK : Status.ERR;
          }
          else
          {
            status = jaltetroFuncs.UnSecureMatter(Model.Id) ? Status.OK : Status.ERR;
          }
        }

        return status;

      }, true, false);

      // On failure the error is shown and the model stays attached with the user's edits.
      if (status != Status.OK)
      {
        ShowSaveErrorMsg(status);
        return false;
      }

      // Detach before Load so that caches and child views do not point at stale collections.
      // AttachModel runs afterwards even when the container was closed.
      DetachModel();
      status = Model.Load();
      // NoResult after reload means the record could not be read back, and the container closes
      // whether or not closeAfterSave was requested. Otherwise it closes only when asked to and
      // when the container manager allows it.
      if (status == Status.NoResult || (closeAfterSave && ContainerManager.CanCloseContainer()))
      {
        // The inherited m_SupressDirtyNotification flag is set before CloseContainer.
        m_SupressDirtyNotification = true;
        ContainerManager.CloseContainer(true);
      }
      AttachModel();

      return true;
    }

    private FrameworkElement GetToggleActiveButton()
    {
      // Command, tooltip and style are bound by path to properties of this view, and DataContext
      // is set explicitly so the button resolves them outside the control's own tree.
      Button rollbackButton = new Button();

      Binding BindingCommand = new Binding("ToggleActiveInactiveCommand");
      rollbackButton.SetBinding(Button.CommandProperty, BindingCommand);

      Binding BindingToolTip = new Binding("ToggleActiveInactiveToolTip");
      rollbackButton.SetBinding(Button.ToolTipProperty, BindingToolTip);

      Binding BindingStyle = new Binding("ToggleActiveInactiveStyle");
      rollbackButton.SetBinding(Button.StyleProperty, BindingStyle);
      rollbackButton.DataContext = this;

      return rollbackButton;
    }

    public System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem> LeftToolbarItems
    {
      get
      {
        // The left toolbar stays empty. It is created only once a model is present, so a read
        // before that returns null.
        if (this.m_LeftToolbarItems == null && MatterChinaWallModel != null)
        {
          this.m_LeftToolbarItems = new System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem>();
        }
        return this.m_LeftToolbarItems;
      }
    }

    public System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem> RightToolbarItems
    {
      get
      {
        if (this.m_RightToolbarItems == null && MatterChinaWallModel != null)
        {
          this.m_RightToolbarItems = new System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem>();
          // The field is assigned just above, so reading RightToolbarItems here returns the new
          // collection and does not recurse. The collection holds the single toggle button.
          this.RightToolbarItems.Add(new OBVATO.Core.UI.JCStandardToolbarItemModel(this.GetToggleActiveButton(), null));
        }
        return this.m_RightToolbarItems;
      }
    }

    private System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;

    private System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem> m_RightToolbarItems;

    private ICommand m_ToggleActiveInactiveCommand;
    public ICommand ToggleActiveInactiveCommand
    {
      get
      {
        if (m_ToggleActiveInactiveCommand == null)
        {
          // CanExecute is false for consultation-only users, which disables the bound toggle
          // button.
          m_ToggleActiveInactiveCommand = new OBVATO.Core.UI.RelayCommand(param => this.ToggleActiveInactive(), param => !IsConsultationOnly);
        }
        return m_ToggleActiveInactiveCommand;
      }
    }

    private void ToggleActiveInactive()
    {
      // Only flips the in-memory flag. Storage and the secure/unsecure call change only through
      // ExecuteSaveCommand, and until then IsRestrictedChanged reports true.
      MatterChinaWallModel.IsRestricted = !MatterChinaWallModel.IsRestricted;
    }

    #endregion
  }
}
