/*
 * Builds the filters for the deleted-document report. Unlike the other filter collections, it runs
 * the base initialization first and then adds info bureau, folder and deletion date, in that
 * order. The folder filter depends on ObjectClassId and ObjectId. Both must be set before
 * Initialize, otherwise no folder filter is added. When they are set, the folder tree is limited
 * to that one object's folders, built depth-first in name order.
 */
using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    public class JaltetroDocDeletedReportFilters : FilterCollection
    {
        #region Constants

        public const string c_JaltetroDeleteDate = "jaltetroDeleteDate";

        #endregion

        #region Constructor

        //*************************************************************************************************
        public JaltetroDocDeletedReportFilters(Context context) : base(context) { }

        #endregion

        #region Properties

        /// <summary>
        /// Together with ObjectId, this selects the object whose folders are offered. A null value
        /// in either property leaves the folder filter out.
        /// </summary>
        public int? ObjectClassId { get; set; }
        public int? ObjectId { get; set; }

        #endregion

        #region Methods

        //*************************************************************************************************
        public override void Initialize(bool loadItems = true)
        {
            base.Initialize(loadItems);

            //InfoBureau 
            AddInfoBureauFilter(loadItems);

            //Folder 
            AddFolderFilter(loadItems);

            //Delete date
            AddDeleteDateFilter(loadItems);
        }

        //*************************************************************************************************
        private void AddDeleteDateFilter(bool loadItems)
        {
            // Filters on the deletion date of the deleted-document entry. DateOnly is set, and no
            // items are loaded whatever the value of loadItems.
            DateRangeFilter filter = new DateRangeFilter(CoreStrings.TxtDeleted, c_JaltetroDeleteDate, (Enum)IndexedJaltetroEntity.DocDeleted, (Enum)IndexedJaltetroDocDeletedAttributes.DeletedDate) { DateOnly = true };

            Add(filter);
        }

        //*************************************************************************************************
        private void AddInfoBureauFilter(bool loadItems)
        {
            // The bureau is filtered through the Matter entity's InfoBureauId and aliased to the
            // report's InfoBureauId column. Empty items are not allowed, so no -1 item is added.
            IntArrayINFilter filter = new IntArrayINFilter(CoreStrings.BureauTitle, "infobureau", IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, false, null) { AsAlias = JaltetroDocDeletedReportAttributes.InfoBureauId };

            if (loadItems)
            {
                InfoBureauCollection coll = new InfoBureauCollection(Context);
                coll.Query(new Enum[] { StandardAttributes.Id, InfoBureauAttributes.Identifiant });
                foreach (InfoBureau item in coll)
                {
                    filter.Add(new FilterItem(item.Id, item.Identifiant));
                }
            }

            Add(filter);
        }

        //*************************************************************************************************
        private void AddFolderFilter(bool loadItems)
        {
            if (ObjectClassId.HasValue)
            {
                if (ObjectId.HasValue)
                {
                    IntArrayINTreeViewFilter folderFilter = new IntArrayINTreeViewFilter(CoreStrings.JaltetroFolder, "gdefolder", IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.FolderId, true, null) { AsAlias = JaltetroDocDeletedReportAttributes.FolderId };

                    if (loadItems)
                    {
                        JaltetroFolderCollection coll = new JaltetroFolderCollection(Context);

                        Enum[] attributes = { StandardAttributes.Id, JaltetroFolderAttributes.Name, HierarchicalAttributes.ParentId };
                        Criteria criteria = new Criteria();
                        // Both criteria are joined with And, so only folders that match the class
                        // id and the object id are queried.
                        criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectClassId, ObjectClassId.Value, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                        criteria.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectId, ObjectId.Value, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                        coll.Query(attributes, criteria);

                        // A null parent places the empty item at the root of the tree, ahead of
                        // the folders.
                        folderFilter.Add(new TreeViewEmptyFilterItem(-1, CoreStrings.EmptyFilterItemName), null);

                        if (coll.Count > 0)
                        {
                            // Each queried folder is added at the root in name order, with its
                            // Children added beneath it.
                            foreach (JaltetroFolder folder in coll.OrderBy(x => x.Name))
                            {
                                AddSubFolderFilter(folderFilter, folder, null);
                            }
                        }
                    }

                    Add(folderFilter);
                }
            }
        }

        //*************************************************************************************************
        private void AddSubFolderFilter(IntArrayINTreeViewFilter folderFilter, JaltetroFolder folder, TreeViewFilterItem parent)
        {
            TreeViewFilterItem item = new TreeViewFilterItem(folder.Id, folder.Name);
            folderFilter.Add(item, parent);

            foreach (JaltetroFolder childFolder in folder.Children.Cast<JaltetroFolder>().OrderBy(x => x.Name))
            {
                AddSubFolderFilter(folderFilter, childFolder, item);
            }
        }

        #endregion
    }
}
