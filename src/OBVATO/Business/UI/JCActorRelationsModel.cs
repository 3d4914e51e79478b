/*
 * Shows DataRelation items in a read-only, sortable list with columns for object type, joined
 * relations and name. The constructor copies the items into a new ObservableCollection, adds a
 * property filter on Relations and clears the right toolbar. GetDefaultControl applies the filter
 * and binds a JCItemSelectorControl to this model.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Conflict;
using OBVATO.Core.Corporate;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Reporting;
using OBVATO.Core.SOQUIJ;
using OBVATO.Core.UI;
using OBVATO.Core.UI.GoogleCalendar;
using OBVATO.Core.UI.Reporting;
using OBVATO.Core.Unspecified;
using OBVATO.Core.Utils;
using OBVATO.Core.Exceptions;
using OBVATO.Core.UI.Conflict;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace OBVATO.Business.UI
{
    public class JCActorRelationsModel : JCCollectionView
    {
        public JCActorRelationsModel(IEnumerable<DataRelation> collection) 
            : base(new ObservableCollection<DataRelation>(collection), null, null, false)
        {
            ModelUniqueTag = "JCActorRelationsModel";

            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.ObjectType, "ObjectReference", true, true) { IsReadOnly = true, IsSortable = true});
            // The Relations column joins its values with ", " through JCStringJoinConverter.
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.ObjectRelations, "Relations", true, false, new JCStringJoinConverter()) { IsReadOnly = true, IsSortable = true ,ConverterParameter=", "});
            ColumnDefinitions.Add(new JCTextColumnDefinition(OBVATO.Core.UI.UIStrings.TxtDescription, "Name", true) { IsReadOnly = true, IsSortable = true });

            FilterWindowIsOpen = false;

            InitializeCustomFilters(typeof(DataRelation));

            RightToolbarItems.Clear();
            CustomFilters.Add(new JCPropertyFilter() { Name= "Relations", Property = typeof(DataRelation).GetProperty("Relations") });
        }

        /// <summary>
        /// An item's identity is its hash code, so items with equal hash codes share the same id.
        /// </summary>
        protected override object GetId(object item)
        {
            return item.GetHashCode();
        }

        protected override System.Windows.FrameworkElement GetDefaultControl()
        {
            // The filter is applied before the control is created, so the list opens already
            // filtered.
            UpdateFilter();
            return new JCItemSelectorControl() { DataContext = this };
        }
    }
}
