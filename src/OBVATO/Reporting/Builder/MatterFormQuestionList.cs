/*
 * Builds one RpMatterFormQuestion per form item, along with the forms each item is linked to. When
 * FormItems has not been supplied, FetchData loads every form item. It then loads the FormItemLink
 * rows for those items, collects the distinct form ids, and loads those forms. Each item is built
 * from the full link and form collections.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Types;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Domains;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Logon.Domains;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// MatterFormQuestionList class
    /// </summary>
    public class MatterFormQuestionList : BaseReport, IReportBuilder
    {
        #region Constructors

        /// <summary>
        /// Constructor of MatterFormQuestionList <see cref="MatterFormQuestionList">MatterFormQuestionList</see>
        /// </summary>
        /// <param name="context">current context</param>
        public MatterFormQuestionList(Context context)
            : base(context)
        {
            Title = "Title";
            SubTitle = "";
        }
        #endregion

        #region IReportBuilder Members
        /// <summary>
        /// <see cref="IReportBuilder.GetReportSystemId"/>
        /// </summary>
        public override int GetReportSystemId()
        {
            return 406;
        }
        /// <summary>
        /// <see cref="IReportBuilder.GetAvailableParams"/>
        /// </summary>
        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams();
        }
        /// <summary>
        /// <see cref="IReportBuilder.FetchData"/>
        /// </summary>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var result = new List<RpMatterFormQuestion>();
            // A caller can assign FormItems beforehand to limit the report; otherwise all form
            // items are loaded.
            if (FormItems == null)
            {
                FormItems = new FormItemCollection(Context);
                FormItems.Load();
            }
            if (FormItems != null)
            {
                FormItemLinkCollection formLinks = new FormItemLinkCollection(Context);
                // Links are fetched for every form item id in a single In query.
                formLinks.Load(new Criterion(BusinessEntity.FormItemLink, FormItemLinkAttributes.FormItemId, (from x in FormItems select x.Id).ToArray()) { Operator = Criterion.Operators.In });
                // Grouping by FormId keeps each form id once. For example, links to forms 3, 3 and
                // 7 give the ids 3 and 7.
                int[] formIDs = (from x in formLinks group x by x.FormId into g select g.Key).ToArray();
                FormCollection formsAssociated = new FormCollection(Context);
                // Only the forms referenced by the links are loaded.
                formsAssociated.Load(new Criterion(BusinessEntity.Form, StandardAttributes.Id, formIDs) { Operator = Criterion.Operators.In });

                foreach (var item in FormItems)
                {
                    // Every item receives the same link and form collections; RpMatterFormQuestion
                    // is handed them as they are.
                    result.Add(new RpMatterFormQuestion(item, formLinks, formsAssociated));
                }
            }
            return result;
        }

        /// <summary>
        /// When this is null at fetch time, FetchData fills it with every form item.
        /// </summary>
        public FormItemCollection FormItems { get; set; }
        /// <summary>
        /// <see cref="IReportBuilder.GetCount"/>
        /// </summary>
        public override long GetCount()
        {
            // This returns 0 regardless of the data.
            return 0;
        }

        public override string DataName
        {
            get
            {
                return "Data";
            }
        }
        #endregion
    }
}
