/*
 * Tree menu for a single share category. The constructor fills the top list with six entries that
 * all share the same model, Context and container manager, while the bottom list is left empty. It
 * also exposes a retract flag and a command that toggles it, although RetractableTreeview is
 * hard-coded to false.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Methods;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Methods;
using OBVATO.Utilities.Extensions;
using BT = OBVATO.Core.BusinessTools;
using CORP = OBVATO.Core.Corporate;
using CLA = OBVATO.Core.BusinessTools.BTClassification;
using JCCUtil = OBVATO.Utilities;


namespace OBVATO.Business.UI
{
    public class JCShareCategoryMenu
        : JCCoreView, IJCTreeViewMenu
    {
        #region Fields

        private ObservableCollection<IJCExecutableItem> m_TopTreeViewItems;
        private ObservableCollection<IJCExecutableItem> m_BottomTreeViewItems;

        private bool m_TreeviewRetracted;

        #endregion

        #region Constructors

        /// <summary>
        /// The order of these Add calls is the order of the entries: info, dividends, rights,
        /// dispositions, certificate and notes. Each entry gets the same shareCategoryModel
        /// instance, so edits made in one view show up in the others.
        /// </summary>
        public JCShareCategoryMenu(JCShareCategoryModel shareCategoryModel, Context context, JCContainerManager containerManager = null)
            : base(context, containerManager)
        {
            this.TopTreeViewItems.Add(new JCShareCategoryInfoMenuItem(context, containerManager)
            {
                ShareCategoryModel = shareCategoryModel
            });

            this.TopTreeViewItems.Add(new JCShareCategoryDividendsMenuItem(context, containerManager)
            {
                ShareCategoryModel = shareCategoryModel
            });

            this.TopTreeViewItems.Add(new JCShareCategoryRightsMenuItem(context, containerManager)
            {
                ShareCategoryModel = shareCategoryModel
            });

            this.TopTreeViewItems.Add(new JCShareCategoryDispositionsMenuItem(context, containerManager)
            {
                ShareCategoryModel = shareCategoryModel
            });

            this.TopTreeViewItems.Add(new JCShareCategoryCertificateMenuItem(context, containerManager)
            {
                ShareCategoryModel = shareCategoryModel
            });

            this.TopTreeViewItems.Add(new JCShareCategoryNotesMenuItem(context, containerManager)
            {
                ShareCategoryModel = shareCategoryModel
            });
        }

        #endregion

        #region Properties

        /// <summary>
        /// Created on first access, and the constructor fills it. The same instance is returned
        /// afterwards.
        /// </summary>
        public ObservableCollection<IJCExecutableItem> TopTreeViewItems
        {
            get
            {
                if (this.m_TopTreeViewItems == null)
                {
                    this.m_TopTreeViewItems = new ObservableCollection<IJCExecutableItem>();
                }
                return this.m_TopTreeViewItems;
            }
        }

        /// <summary>
        /// Nothing in this class adds items, so the list stays empty unless a caller fills it.
        /// </summary>
        public ObservableCollection<IJCExecutableItem> BottomTreeViewItems
        {
            get
            {
                if (this.m_BottomTreeViewItems == null)
                {
                    this.m_BottomTreeViewItems = new ObservableCollection<IJCExecutableItem>();
                }
                return this.m_BottomTreeViewItems;
            }
        }

        public bool TreeviewRetracted
        {
            get { return this.m_TreeviewRetracted; }
            // Unlike the item properties, this setter raises the notification even when the value
            // does not change.
            set
            {
                this.m_TreeviewRetracted = value;
                this.NotifyPropertyChanged("TreeviewRetracted");
            }
        }

        public ICommand ToggleTreeview
        {
            get
            {
                // A new command object is created on every read. Each execution flips
                // TreeviewRetracted, for example false to true and back to false on the next run.
                return new RelayCommand(x =>
                    {
                        this.TreeviewRetracted = !TreeviewRetracted;
                    });
            }
        }

        public bool RetractableTreeview
        {
            get
            {
                // Always false, whatever TreeviewRetracted holds.
                return false;
            }
        }

        public ContainerModel MenuContainerModel { get; set; }

        #endregion
    }
}
