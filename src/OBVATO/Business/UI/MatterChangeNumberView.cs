/*
 * Shows a matter number change as a modal dialog over a MatterChangeNumberModel. ShowDialog builds
 * a 600x600 empty window, takes its icon style from the core resource dictionary, and hands this
 * view's control to the container manager to show modally. GetDefaultControl binds a
 * MatterChangeNumberControl to the view itself, so the XAML reads IsConsultationOnly and the
 * toolbar collections from this object. The typed model and the read-only flag are each worked out
 * on first read and cached after that.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Core.Security;
using OBVATO.Business.Model;

namespace OBVATO.Business.UI
{
    public class MatterChangeNumberView : BusinessObjectEditView, IJCToolbarMenu
    {
        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        /// <summary>
        /// Nullable so that "not yet computed" is kept apart from false; IsConsultationOnly fills
        /// it on first read.
        /// </summary>
        private bool? m_IsConsultationOnly;
        private MatterChangeNumberModel m_MatterChangeNumberModel;

        // constructors and overriden methods ==================================
        public MatterChangeNumberView(MatterChangeNumberModel matterChangeNumberModel, Context context = null, JCContainerManager containerManager = null) : base(matterChangeNumberModel, context, containerManager) { }
        // public methods ======================================================
        public bool ShowDialog()
        {
            JCEmptyWindow win = new JCEmptyWindow();
            win.Height = 600;
            win.Width = 600;
            win.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ChangeMatterNumberIcon"] as System.Windows.Style;
            // Set on the shared container manager before ShowModal, so the flag is already in
            // place while the modal window is open.
            ContainerManager.CanCloseParentWindow = true;
            // The bool from ShowModal goes straight back to the caller; this view is passed along
            // with its control and the window.
            return this.ContainerManager.ShowModal(win, BUIStrings.ChangeNumberMatterTitle, this.ControlView, this);
        }

        // properties ==========================================================
        

        public bool IsConsultationOnly
        {
            get
            {
                // Worked out once from the model's CanEdit and then frozen. A later change to
                // CanEdit does not change this value, and no change notification is raised for it.
                if (!m_IsConsultationOnly.HasValue)
                {
                    m_IsConsultationOnly = !this.MatterChangeNumberModel.CanEdit;
                }
                return m_IsConsultationOnly.Value;
            }
        }
        
        // protected -----------------------------------------------------------
        
        protected override System.Windows.FrameworkElement GetDefaultControl()
        {
            System.Windows.FrameworkElement result = new MatterChangeNumberControl();
            result.DataContext = this;
            return result;
        }

        protected MatterChangeNumberModel MatterChangeNumberModel
        {
            get
            {
                if (m_MatterChangeNumberModel == null)
                {
                    // If Model is another type, the as-cast yields null. Null is not cached, so
                    // the cast is tried again on every read.
                    m_MatterChangeNumberModel = this.Model as MatterChangeNumberModel;
                }
                return m_MatterChangeNumberModel;
            }
        }

        #region IJCToolbarMenu Members
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (m_LeftToolbarItems == null)
                {
                    // The left toolbar stays empty. It is created on first read so that bindings
                    // get a collection rather than null.
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }
                return m_LeftToolbarItems;
            }
        }

        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();

                    // Built once, holding only the save item. Later reads return this same
                    // instance, so the item is never added twice.
                    m_RightToolbarItems.Add(this.GetSaveToolbarItemModel());
                }
                return m_RightToolbarItems;
            }
        }
        #endregion
    }
}
