/*
 * Loads a folder report and rebuilds it into a tree, and supplies the filter set used with it.
 * LoadRecursive runs the data access object's recursive query on a fresh connection, fills the
 * collection flat, then links each child to its loaded parent and removes it from the top level. A
 * child whose parent is not in the results is dropped. The filter collection adds a yes/no
 * "contains files" filter whose value comes from SQL text produced by the same data access class.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class JaltetroFolderReport : BaseReport<JaltetroFolderReportItem>
    {
        private Logger m_logger;
        private Logger Log { get { if (m_logger == null) m_logger = Logger.GetLogger(typeof(JaltetroFolderReport).FullName); return m_logger; } }

        public JaltetroFolderReport(Context context) : base(context) { }

        /// <summary>
        /// loads folders matching criteria, and any child of a matching folder
        /// </summary>
        /// <param name="criteria"></param>
        /// <returns></returns>
        public Status LoadRecursive(ICriteria criteria)
        {
            // Stays UnknownError when the data access object is not a DAJaltetroFolderReport, so
            // nothing is loaded or cleared in that case.
            Status ret = Status.UnknownError;
            using (var loc_method = LoggerHelper.CreateMethodLogger(Log, nameof(LoadRecursive)))
            {
                DAJaltetroFolderReport loc_da = DataAccessInstance as DAJaltetroFolderReport;
                if (loc_da != null)
                {
                    QueryBuilder loc_qb = loc_da.BuildLoadRecursiveQuery(criteria, SortDescriptor);
                    var loc_conn = Context.Storage.NewReference();
                    try
                    {
                        // Clear runs first so rows from an earlier load are not mixed into the
                        // flat list that the hierarchy pass walks.
                        Clear(); loc_conn.Open(true);
                        ret = DoLoad(loc_qb);
                        loc_conn.Close();
                    }
                    catch (System.Exception eX)
                    { ret = loc_conn.Close(eX); loc_method.Error("an exception occurred when trying to Load Data. {0}", eX.Message); }
                    //recreate the hierarchy; Load table data puts everything back in a flat collection
                    if (ret == Status.NoError)
                    {
                        //dictionary to get the actual folder instances
                        var loc_folderlookup = this.ToDictionary(x => x.Id);
                        //for each child folder, move it into its parent folder's list of sub folders
                        foreach (JaltetroFolderReportItem loc_child in this.Where(x => x.ParentId != null).ToArray())
                        {
                            // The children are copied with ToArray because Remove below changes
                            // the collection being iterated. For example, A (id 1, no parent), B
                            // (id 2, parent 1) and C (id 3, parent 9, not loaded) leave only A at
                            // the top level, with B in A.ChildFolders and C gone.
                            if (loc_folderlookup.TryGetValue(loc_child.ParentId.Value, out JaltetroFolderReportItem loc_parent))
                            {
                                loc_child.ParentFolder = loc_parent;
                                if (loc_parent.ChildFolders == null) loc_parent.ChildFolders = new List<JaltetroFolderReportItem>();
                                // ChildFolders is created only when a first child is found, so
                                // leaf folders keep a null list.
                                loc_parent.ChildFolders.Add(loc_child);
                            }//else the parent folder wasn't loaded,
                            //so this child folder is an orphan
                            Remove(loc_child);
                        }
                    }

                }
            }
            return ret;
        }
        internal override DataAccessCollector GetDAInstance()
        { return new DAJaltetroFolderReport(Context.Storage); }

        protected override JaltetroFolderReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new JaltetroFolderReportItem(attributes, Context);
        }

    }

    public class JaltetroFolderReportFilters : FilterCollection
    {

        public JaltetroFolderReportFilters(Context context)
            :base(context)
        {
        }

        public override void Initialize(bool loadItems = true)
        {
            // The contains-file filter is added before base.Initialize runs, with the same
            // loadItems flag.
            AddContainsFileFilter(loadItems);
            base.Initialize(loadItems);
        }

        private void AddContainsFileFilter(bool loadItems)
        {
            DAJaltetroFolderReport loc_da = new DAJaltetroFolderReport(Context.Storage);
            QueryBuilder loc_qb = Context.Storage.CreateQueryBuilder();
            loc_da.BuildContainsFileQuery(loc_qb, null);
            // The generated query text, minus any trailing semicolons, becomes the filter's
            // attribute expression, and the data access column name for ContainsFile is used as
            // its alias.
            Litteral loc_litt = new Litteral(loc_qb.CommandText.TrimEnd(';'));
            string loc_attr_alias = loc_da.Column(JaltetroFolderReportAttributes.ContainsFile);
            BooleanArrayINFilter loc_filt = new BooleanArrayINFilter(CoreStrings.ContainsFilesFilter, "containsfiles",
                null, JaltetroFolderReportAttributes.ContainsFile, false, null)
            { AttributeLitteral = loc_litt, AttributeLitteralAlias = loc_attr_alias };
            // Without loadItems the filter is still added, but it has no choices.
            if (loadItems)
            {
                // Choice 0 is labelled yes and choice 1 no.
                loc_filt.Add(new FilterItem(0, CoreStrings.TxtYes, false));
                loc_filt.Add(new FilterItem(1, CoreStrings.TxtNo, false));
            }
            Add(loc_filt);
        }
    }
}
