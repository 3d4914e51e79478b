using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System.Collections.Generic;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// A model of moral actor reports.
    /// </summary>
    public class JCMoralActorReportModel : JCReportModel<MoralActorReport>
    {
        /// <summary>
        /// Constructor that lays out the columns. Notice that the Keywords column
        /// is a custom filter column, and that a Properties custom filter is added. 
        /// </summary> 
        public JCMoralActorReportModel(MoralActorReport report, IEnumerable<int> presetPropertySystemIds = null) : base(report)
        {
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.MoralActorReportName, "Name", true));
            ColumnDefinitions.Add(new JCArrayColumnDefinition(UIStrings.PhysicalActorReportPhonesColumn, "Phones", true));
            ColumnDefinitions.Add(new JCArrayColumnDefinition(UIStrings.PhysicalActorReportEmailsColumn, "Emails", true));
            ColumnDefinitions.Add(new JCArrayColumnDefinition(UIStrings.PhysicalActorReportAddressesColumn, "Addresses", true));
            ColumnDefinitions.Add(new JCArrayColumnDefinition(UIStrings.PhysicalActorReportNumberIdsColumn, "NumberIds", true));
            ColumnDefinitions.Add(new JCArrayColumnDefinition(UIStrings.KeywordsTitle, "Keywords", true, true));
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.PhysicalActorReportIdColumn, "Id", false));
            // Initialize the custom filters and add a Properties filter to them. 
            this.InitializeCustomFilters(typeof(MoralActorReportItem));
            // Property definitions come from MoralActor, while the filters above are built from
            // MoralActorReportItem.
            var pf = new JCBOPropertyFilter(UIStrings.PropertiesTitle, BusinessObjectPropertyDefCollection.Get(typeof(MoralActor), Context), presetPropertySystemIds, GetPropertiesFunction);
            CustomFilters.Add(pf);
        }
    }
}
