/*
 * Persistable UI settings for a pivot view: whether the preview and filter panes are closed, a
 * text filter, the selected filters as one string, and per-column layout. Register adds a factory
 * to UISettingCreators under c_Name, the same name passed to the base constructor, so instances
 * can be recreated by that name. PivotColumnSettings copies a DataGridColumn's identity, width,
 * display position, visibility and sort direction into plain properties.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    public class PivotSettings : UISettings, OBVATO.Core.DataObjects.IRegister
    {
        public const string c_Name = "PivotSettings";

        /// <summary>
        /// Nullable flags, where null means no value has been stored and is distinct from false.
        /// </summary>
        private bool? m_PreviewClosed = null;
        private bool? m_FiltersClosed = null;
        private string m_TextFilter = null;
        private string m_SelectedFilters = null;
        /// <summary>
        /// Per-column layout, null until a list is assigned.
        /// </summary>
        private List<PivotColumnSettings> m_Columns = null;

        public PivotSettings()
            : base(c_Name)
        {
        }

        public bool? PreviewClosed
        {
            get
            {
                return m_PreviewClosed;
            }
            set
            {
                if(m_PreviewClosed != value)
                {
                    m_PreviewClosed = value;
                    NotifyPropertyChanged("PreviewClosed");
                }
            }
        }

        public bool? FiltersClosed
        {
            get
            {
                return m_FiltersClosed;
            }
            set
            {
                if(m_FiltersClosed != value)
                {
                    m_FiltersClosed = value;
                    NotifyPropertyChanged("FiltersClosed");
                }
            }
        }

        public string TextFilter
        {
            get
            {
                return m_TextFilter;
            }
            set
            {
                if(m_TextFilter != value)
                {
                    m_TextFilter = value;
                    NotifyPropertyChanged("TextFilter");
                }
            }
        }

        public string SelectedFilters
        {
            get
            {
                return m_SelectedFilters;
            }
            set
            {
                if(m_SelectedFilters != value)
                {
                    m_SelectedFilters = value;
                    NotifyPropertyChanged("SelectedFilters");
                }
            }
        }

        public List<PivotColumnSettings> Columns
        {
            get
            {
                return m_Columns;
            }
            set
            {
                if(m_Columns != value)
                {
                    m_Columns = value;
                    NotifyPropertyChanged("Columns");
                }
            }
        }

        public void Register()
        {
            Singleton<UISettingCreators>.Instance.Register(c_Name, () => new PivotSettings());
        }
    }

    public class PivotColumnSettings
    {
        /// <summary>
        /// Leaves every property at its default, for building an instance without a source column.
        /// </summary>
        public PivotColumnSettings()
        {
        }

        public PivotColumnSettings(DataGridColumn src)
        {
            // UniqueId is filled only for these two column types, and any other column leaves it
            // null.
            if(src is JCDataGridTemplateColumn)
            {
                UniqueId = ((JCDataGridTemplateColumn)src).ColumnDefinition.UniqueTag;
            }
            else if(src is JCConfigurableDataGridTemplateColumn)
            {
                // The id joins the model tag and the column identifier with a dot. Example: tag
                // "M" and identifier "C" give "M.C".
                UniqueId = ((JCConfigurableDataGridTemplateColumn)src).ModelUniqueTag + "." + ((JCConfigurableDataGridTemplateColumn)src).GetIdentifier();
            }

            // Only fixed widths are recorded, taken from the rendered ActualWidth. Star or auto
            // widths leave Width at 0.
            if(src.Width.IsAbsolute)
            {
                Width = src.ActualWidth;
            }

            // DisplayIndex is the column's current on-screen position, which may differ from its
            // order in the grid's column list.
            DisplayIndex = src.DisplayIndex;

            // Both Hidden and Collapsed count as hidden.
            IsHidden = src.Visibility != System.Windows.Visibility.Visible;

            // The sort direction is encoded as 0 for none, 1 for ascending and 2 for descending.
            if(!src.SortDirection.HasValue)
            {
                SortOrder = 0;
            }
            else if(src.SortDirection.Value == System.ComponentModel.ListSortDirection.Ascending)
            {
                SortOrder = 1;
            }
            else
            {
                SortOrder = 2;
            }
        }

        public string UniqueId
        {
            get;
            set;
        }

        public double Width
        {
            get;
            set;
        }

        public int DisplayIndex
        {
            get;
            set;
        }

        public bool IsHidden
        {
            get;
            set;
        }

        public int SortOrder
        {
            get;
            set;
        }
    }
}
