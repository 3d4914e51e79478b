/*
 * Builds a DataGrid template column from a JCColumnDefinition, copying its size limits, header,
 * sorting and edit settings once at construction; later changes to ColumnDefinition are not
 * applied to the column.
 */
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
    public class JCDataGridTemplateColumn : DataGridTemplateColumn
    {
        public JCDataGridTemplateColumn(JCColumnDefinition columnDefinition)
        {
            ColumnDefinition = columnDefinition;
            Initialize();
        }

        public JCColumnDefinition ColumnDefinition { get; set; }

        private void Initialize()
        {
            // Null Width means Auto, exactly 0 means one star share of the free space, and
            // anything else is pixels, e.g. 120 gives a 120-pixel column.
            if (ColumnDefinition.Width != null)
            {
                if (ColumnDefinition.Width == default(double)) //this.ColumnDefinition.Width is treated by default as * (Star)
                    this.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                else
                    this.Width = new DataGridLength((double)ColumnDefinition.Width);
            }
            else
            {
                this.Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
            }

            if (ColumnDefinition.MinWidth != null)
                this.MinWidth = (double)ColumnDefinition.MinWidth;

            if (ColumnDefinition.MaxWidth != null)
                this.MaxWidth = (double)ColumnDefinition.MaxWidth;

            this.Header = ColumnDefinition.Name;

            if (ColumnDefinition.HeaderStyle!=null)
                this.HeaderStyle = ColumnDefinition.HeaderStyle;

            this.CanUserSort = ColumnDefinition.IsSortable;

            if (ColumnDefinition.IsSortable)
                this.SortMemberPath = string.IsNullOrEmpty(ColumnDefinition.SortPathMember) ? ColumnDefinition.BindingName : ColumnDefinition.SortPathMember;

            // A StartEdit makes the column editable even when the definition marks it read-only.
            this.IsReadOnly = ColumnDefinition.IsReadOnly && ColumnDefinition.StartEdit == null;
        }
    }
}
