/*
 * Lists the relations that still point to one localizable string and lets the user open them in a
 * modal selector. Opening an actor relation edits that actor. If the edit succeeds, the relations
 * are searched again with the stored owner and list type name. The dialog closes with true once
 * none remain, which is what lets ShowDialog report success to its caller.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using System.Windows;
using Queue = OBVATO.Utilities.Queue;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Business.UI
{
    public class JCLocalizableStringRelationsModel : JCCollectionView
    {
        #region Fields
        /// <summary>
        /// Owner and list type name are kept only to rerun the relation search after an edit.
        /// </summary>
        private LocalizableString m_RelationsOwner;
        private string m_OwnerListTypeName;
        #endregion

        #region Constructors

        /// <summary>
        /// The incoming sequence is copied into a new ObservableCollection before being handed to
        /// the base view.
        /// </summary>
        public JCLocalizableStringRelationsModel(IEnumerable<DataRelation> collection, LocalizableString relationsOwner, string ownerListTypeName)
            : base(new ObservableCollection<DataRelation>(collection))
        {
            ModelUniqueTag = "JCLocalizableStringRelationsModel";
            m_RelationsOwner = relationsOwner;
            m_OwnerListTypeName = ownerListTypeName;
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.ObjectType, "ObjectReference", true, true) { IsReadOnly = true, IsSortable = true});
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtDescription, "Name", true) { IsReadOnly = true, IsSortable = true});
            FilterWindowIsOpen = false;
            InitializeCustomFilters(typeof(DataRelation));
            RightToolbarItems.Clear();
        }

        #endregion

        #region Methods
        public bool ShowDialog(string title)
        {
            JCDialog window = new JCDialog();
            return ContainerManager.ShowModal(window, title, ControlView, this);
        }



        #endregion

        #region Overrides

        protected override object GetId(object item)
        {
            return item.GetHashCode();
        }

        protected override FrameworkElement GetDefaultControl()
        {
            // The filter is updated before the selector control is created with this model as its
            // data context.
            UpdateFilter();
            return new JCItemSelectorControl { DataContext = this };
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            bool ret = false;
            object obj = (SelectedItem as DataRelation).Ref;
            // Only actor relations open an editor; for any other reference ret stays false and
            // nothing is refreshed.
            if (obj is Actor)
            {
                JCEditActorModel editActorModel = new JCEditActorModel(obj as Actor, false, null, true);
                ret = editActorModel.ShowDialog("");
                editActorModel.Data = null;
            }


            if (ret)
            {
               List<DataRelation> relations = LocalizableStringRelationFinders.FindRelations(Context,m_RelationsOwner, m_OwnerListTypeName);
               // With no relations left, closing with true makes ShowDialog return true; otherwise
               // the grid is fed the new list.
               if (!relations.Any())
               {
                   ContainerManager.CloseContainer(true);
               }
               else
               {
                   Collection = relations;
               }
            }         
        }
        #endregion


    }
}
