/*
 * Lists a corporation's other names with sortable name, start and end columns, and a toolbar to
 * add, remove and hide entries. Each new entry is linked to the parent corporation of the list.
 */
using OBVATO.Core.UI;
using System.Collections;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.UI.ViewFilterBuilder;

namespace OBVATO.Business.UI
{
    public class JCOtherNameCollectionModel : JCLifetimeCollectionView<OtherName>
    {
        /// <summary>
        /// CreateNewItem reads the parent through an as-cast to OtherNameCollection, so the list
        /// should be of that type.
        /// </summary>
        public JCOtherNameCollectionModel(IList collection, bool showSaveCancel = false) : base(collection, showSaveCancel)
        {
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.OtherNamesName, "Name", true, false, null, null) { Width = JCCollectionView.s_ActorNameWidth, IsSortable = true, });
            ColumnDefinitions.Add(new JCDateColumnDefinition(UIStrings.OtherNamesStart, "Start", Context, false, false) { Width = JCCollectionView.s_DateWidth, IsSortable = true });
            ColumnDefinitions.Add(new JCDateColumnDefinition(UIStrings.OtherNamesEnd, "End", Context, false, false) { Width = JCCollectionView.s_DateWidth, IsSortable = true});
            AddRemoveItemCommand();
            ToolbarCommandDefinitions.Add(AddItemCommand);
            AddHideToggleButton();
        }

        public override string Name
        {
            get { return UIStrings.OtherNames; }
        }

        protected override object CreateNewItem(object parameter)
        {
            OtherName otherName = new OtherName(null);
            otherName.Corporation = this.OtherNames.Parent as CorporationInfo;
            if (otherName.Corporation != null && otherName.Corporation.IsNew)
            {
                otherName.Corporation.IsDirty = false;
                otherName.Corporation.IsDirty = true;
            }
            return otherName;
        }

        private OtherNameCollection OtherNames
        {
            get { return Collection as OtherNameCollection; }
        }
    }
}
