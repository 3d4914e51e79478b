/*
 * Presents a collection of PluralForm entries as a sortable list with two text columns bound to
 * MasculineSingular and ExtraKey, plus an add button at the front of the right toolbar. Selecting
 * an entry shows an editable preview from one reused JDocPluralFormModel whose Data is swapped on
 * each selection. Detaching the collection drops that cached editor. Entries flagged as deleted
 * are taken out of the list, and deleting an entry still marked new removes it directly instead of
 * going through the base delete.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;

namespace OBVATO.Business.UI.ValriRio
{
    public class JDocPluralFormCollectionModel : JCBusinessObjectCollectionView<PluralForm>
    {
        #region constructor
        public JDocPluralFormCollectionModel(ObservableCollection<PluralForm> collection, Context context, bool showSaveCancel = false)
            : base(collection, showSaveCancel, context)
        {
            this.ColumnDefinitions.Add(new OBVATO.Core.UI.JCTextColumnDefinition
            (JDUIStrings.CtrlMasculinSingular, "MasculineSingular")
            {
                IsSortable = true
            });
            this.ColumnDefinitions.Add(new OBVATO.Core.UI.JCTextColumnDefinition
            (JDUIStrings.CtrlOther, "ExtraKey")
            {
                IsSortable = true
            });
            this.RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["AddButton"] as Style
                        , this.AddItemCommand, UIStrings.AddItemCommand));
            this.ModelUniqueTag = "JDocDictionnaire";
            this.PreviewModel.IsEditable = true;
        }
        #endregion
        #region events
        protected override void OnCollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            base.OnCollectionItemModified(sender, e);
            // Only an item whose IsDeleted became true is removed. Clearing the flag leaves the
            // item in place.
            if (e.PropertyName == "IsDeleted")
            {
                if ((e.ModifiedItem as BusinessObject).IsDeleted)
                {
                    this.RemoveItem(e.ModifiedItem);
                }
            }
        }
        #endregion
        #region overrides
        public override void AttachCollection()
        {
            base.AttachCollection();
            // The collection view may not exist yet. When it does, entries are ordered by
            // masculine singular form in ascending order.
            if(this.CollectionView != null)
                this.CollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("MasculineSingular", System.ComponentModel.ListSortDirection.Ascending));
        }
        public override void DetachCollection()
        {
            base.DetachCollection();
            m_EditModel = null;
        }
        public override FrameworkElement SelectedItemPreviewControl
        {
            get
            {
                var data = this.SelectedItem as PluralForm;
                if (data != null)
                {
                    // Returns null when nothing, or something other than a PluralForm, is
                    // selected.
                    m_SelectedItemPreviewControl = this.GetEditModel(data).ControlView;
                    return m_SelectedItemPreviewControl;
                }
                return null;
            }
        }
        protected override object CreateNewItem(object parameter)
        {
            return Singleton<PluralFormCreator>.Instance.Create(0, Context);
        }

        protected override void ExecuteDeleteItem(object parameter)
        {
            // An explicit BusinessObject argument takes precedence; otherwise the current
            // selection is deleted.
            parameter = parameter as BusinessObject ?? this.SelectedItem;
            // Entries still flagged IsNew are removed straight from the collection; all others go
            // through the base delete path.
            if ((parameter as BusinessObject).IsNew)
            {
                ExecuteRemoveItem(parameter);
            }
            else
            {
                base.ExecuteDeleteItem(parameter);
            }
        }
        #endregion
        #region private methods
        private JDocPluralFormModel m_EditModel = null;
        private JDocPluralFormModel GetEditModel(PluralForm data)
        {
            // Creates the editor on first use and afterwards only swaps its Data, so one editor
            // serves every selection until DetachCollection clears it.
            if (m_EditModel == null)
            {
                m_EditModel = new JDocPluralFormModel(this.Context, data);
            }
            else
            {
                m_EditModel.Data = data;
            }
            return m_EditModel;
        }
        #endregion
    }
}
