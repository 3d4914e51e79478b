/*
 * Builds the filter set for report template listings from two integer IN filters: one on the
 * "classid" column and one on "report_familysystemid". Initialize adds the default filters to the
 * collection before base initialization runs, so they are already in place at that point.
 * CreateFilter maps the two key constants to their builders and passes every other key to the base
 * class. When loadItems is true, the class filter gets two fixed items and the family filter is
 * filled by loading the report template families for the same Context.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Filter;
using OBVATO.Core.DataAccess.DataTableExtensions;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;

namespace OBVATO.Core.DataObjects
{
    public class ReportTemplateReportFilters : FilterCollection
    {
        /// <summary>
        /// The two keys CreateFilter handles itself; any other key is passed to the base class.
        /// </summary>
        public const string c_ReportTypeKey="report_type";
        public const string c_FamilyKey="family_name";
         public ReportTemplateReportFilters(Context context) : base(context) { }
         public override void Initialize(bool loadItems = true){
            
            // The default set here is the same two filters as GetAllFilters.
            IEnumerable<IFilter> defFilters=GetDefaultFilters(loadItems);
            if(defFilters!=null&&defFilters.Any()){
                base.AddRange(defFilters);
            }
            base.Initialize(loadItems);
        }
        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch(key){
                case c_ReportTypeKey:
                    return CreateReportTypeFilter(loadItems);
                case c_FamilyKey:
                    return  CreateFamilyFilter(loadItems);
                default:
                    return base.CreateFilter(key,loadItems);
            }
        }
        /// <summary>
        /// Each call builds new filter objects, so callers never share instances; loadItems
        /// defaults to false here, unlike in CreateFilter.
        /// </summary>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            List<IFilter>reps=new List<IFilter>();
            reps.Add(CreateReportTypeFilter(loadItems));
            reps.Add(CreateFamilyFilter(loadItems));
            return reps;
        }
        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            return GetAllFilters(loadItems);
        }
        /// <summary>
        /// Binds the "classid" column to the ClassId attribute.
        /// </summary>
        IFilter CreateReportTypeFilter(bool loadItems=true){
            IntArrayINFilter itemInFilter = new IntArrayINFilter(
                    CoreStrings.ActorTypeFilterNane,
                    "classid",
                    attributeRefField: ReportTemplateReportAttributes.ClassId);
            // Without loadItems, the filter is returned with no items; with it, the items are the
            // fixed ids 249 and 366, labelled with the system and personalized report names.
            if(loadItems){
                itemInFilter.Add(new FilterItem(249,CoreStrings.ReportSystemName));
                itemInFilter.Add(new FilterItem(366,CoreStrings.ReportPersonalizedName));
            }
            // IsOpen is set whether or not items were loaded.
            itemInFilter.IsOpen = true;
            return itemInFilter;
        }
        /// <summary>
        /// Binds the "report_familysystemid" column to the FamilySystemId attribute.
        /// </summary>
        IFilter CreateFamilyFilter(bool loadItems=true){
            IntArrayINFilter  itemInFilter = new IntArrayINFilter(
                    CoreStrings.Family,
                    "report_familysystemid",
                    attributeRefField: ReportTemplateReportAttributes.FamilySystemId);
            if(loadItems)
            {
                var familyColl = new ReportTemplateFamilyCollection(base.Context);
                // If Load does not return OK, or returns no families, the filter stays empty and
                // no error is raised.
                Status loadStatus = familyColl.Load();
                if (loadStatus == Status.OK && familyColl.Count > 0) {
                    foreach(ReportTemplateFamily rt in familyColl){
                        // Each family adds its SystemId as the item value and its Name.Value as
                        // the label.
                        itemInFilter.Add(new FilterItem(rt.SystemId, rt.Name.Value));
                    }
                }
            }
            itemInFilter.IsOpen=true;
            return itemInFilter;
        }
    }

    

    
}
