/*
 * Builds and post-processes a shareholder report for one corporation. The query reads non-deleted
 * corporate-actor records and joins the actor for id and full name, and the physical or moral
 * actor for a composed name. It also joins the title classification item, whose system id must be
 * in the configured list. StartDate and EndDate, read by BuildLoadQuery, restrict results to terms
 * overlapping that window. DoLoad then always regroups the rows so each actor gets one row per
 * date range returned by DateRange.Merge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;


namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// This class was created to abstract the Load queries and return a 
    /// shareholder reports
    /// </summary>
    internal class DAShareholderReport : DataAccessCollector
    {
        private int m_corpoId;
        private string m_language;
        /// <summary>
        /// System ids matched against the title item (alias t). Both null and an empty array fall
        /// back to ShareholderAndDerivatives, so the IN filter always receives that list or a
        /// non-empty caller list.
        /// </summary>
        private int[] m_titleSystemIds;

        /// <summary>
        /// Initializes a new DAShareholderReport instance.
        /// </summary>
        /// <param name="storage">
        /// DBStorage obj.
        /// </param>
        public DAShareholderReport(DbStorage storage, int corporationId, string language, int[] titleSystemIds = null)
            : base(storage, "shh", typeof(ShareholderReportAttributes))
        {
            this.m_corpoId = corporationId;
            this.m_language = language;
            this.m_titleSystemIds = titleSystemIds == null || titleSystemIds.Length==0 ? CorpoActorTitleAndFunctionIds.ShareholderAndDerivatives : titleSystemIds;
        }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        #region Virtual methods

       

        /// <summary>
        /// Entry point for constructing the select queries.
        /// </summary>
        /// <param name="criteria">Specifies the search criteria.</param>
        /// <param name="sortDescriptor">Specifies sort order and direction.</param>
        /// <param name="offset">Specifies starting offset.</param>
        /// <param name="limit"> Number of rows to retrieve.</param>
        /// <returns>Query builder</returns>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder commandParameters = Storage.CreateQueryBuilder();

            commandParameters += "SELECT " + Column(CorporateEntities.CorpoActor, StandardAttributes.Id, true) + As(StandardAttributes.Id);
            commandParameters += "      ," + Column("a", BusinessEntity.Actor, StandardAttributes.Id) + As(ShareholderReportAttributes.ActorId);
            // The actor's full name is selected as OrderedName and used for the ORDER BY, while
            // Name is composed separately from the first, last and moral name parts.
            commandParameters += "      ," + Column("a", BusinessEntity.Actor, ActorAttributes.FullName) + As(ShareholderReportAttributes.OrderedName);
            commandParameters += "      ," + BuildNaturalNameQuery("p", "m") + As(ShareholderReportAttributes.Name);
            commandParameters += "      ," + Column(CorporateEntities.CorpoActor, LifetimeAttributes.Start, true) + As(ShareholderReportAttributes.StartDate);
            commandParameters += "      ," + Column(CorporateEntities.CorpoActor, LifetimeAttributes.End, true) + As(ShareholderReportAttributes.EndDate);

            commandParameters += "FROM " + TableName(CorporateEntities.CorpoActor);

            // Inner join: records whose actor id has no actor row are dropped.
            commandParameters += "JOIN " + TableName(BusinessEntity.Actor) + " a";
            commandParameters += "   ON " + Column("a", BusinessEntity.Actor, StandardAttributes.Id);
            commandParameters += "       = " + Column(CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId, true);


            // Both actor kinds are LEFT JOINed on the same id, so a record is kept whether it
            // matches the physical or the moral table.
            commandParameters += "LEFT JOIN " + TableName(BusinessEntity.PhysicalActor) + " p";
            commandParameters += "   ON " + Column("p", BusinessEntity.Actor, StandardAttributes.Id);
            commandParameters += "       = " + Column(CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId, true);

            commandParameters += "LEFT JOIN " + TableName(BusinessEntity.MoralActor) + " m";
            commandParameters += "   ON " + Column("m", BusinessEntity.Actor, StandardAttributes.Id);
            commandParameters += "       = " + Column(CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId, true);


            // Inner join on the title item, needed because the WHERE clause filters its system id.
            // Unlike the administrator report, no function item or position lookup is joined.
            commandParameters += "JOIN " + TableName(ListEntity.ClassificationItem) + " t";
            commandParameters += "   ON " + Column("t", ListEntity.ClassificationItem, StandardAttributes.Id);
            commandParameters += "       = " + Column(CorporateEntities.CorpoActor, CorpoActorAttributes.TitleId, true);

            commandParameters += "WHERE";
            commandParameters += "   " + Column(CorporateEntities.CorpoActor, CorpoActorAttributes.CorporationId, true);
            commandParameters += "   = " + commandParameters.FormatParam(m_corpoId);
            commandParameters += "   AND " + Column("t", ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId);
            commandParameters += "   in " + commandParameters.FormatParam(m_titleSystemIds, true);

            // Keeps terms with no end or ending on or after StartDate, so a term ending exactly on
            // StartDate is included.
            if (StartDate.HasValue)
            {
                commandParameters += "   AND (";
                commandParameters += "   " + Column(CorporateEntities.CorpoActor, LifetimeAttributes.End, true) + " is NULL OR ";
                commandParameters += "   " + Column(CorporateEntities.CorpoActor, LifetimeAttributes.End, true) + " >= " + commandParameters.FormatParam(StartDate);
                commandParameters += "       )";
            }

             // Keeps terms with no start or starting strictly before EndDate, so a term starting
             // exactly on EndDate is excluded. Both checks together select terms overlapping the
             // window.
             if (EndDate.HasValue)
            {
                commandParameters += "   AND (";
                commandParameters += "   " + Column(CorporateEntities.CorpoActor, LifetimeAttributes.Start, true) + " is NULL OR ";
                commandParameters += "   " + Column(CorporateEntities.CorpoActor, LifetimeAttributes.Start, true) + " < " + commandParameters.FormatParam(EndDate);
                commandParameters += "       )";
            }

            // Deleted records are always excluded, regardless of the caller's criteria.
            commandParameters += "   AND " + Column(CorporateEntities.CorpoActor, TrackingAttributes.Deleted, true);
            commandParameters += "   = " + commandParameters.FormatParam(false);
            // where criteria
            if (criteria != null && !criteria.IsEmpty)
            {
                // Parentheses keep any OR in the caller's criteria from escaping the fixed
                // corporation, title, date and deleted conditions.
                commandParameters += "AND ";
                commandParameters += "(" + criteria.ToString(this) + ")";
            }

            // The sortDescriptor, offset and limit arguments are ignored. Rows are ordered by the
            // ordered name and then start date, so within one actor the earliest-starting record
            // comes first.
            commandParameters += "ORDER BY " + Column(ShareholderReportAttributes.OrderedName) + ", " + Column(ShareholderReportAttributes.StartDate);
            return commandParameters;
        }

        #endregion

        /// <summary>
        /// Joins first name, last name and moral name with single spaces and trims spaces from both
        /// ends. The aliases are parameters so the expression matches the FROM clause.
        /// </summary>
        private string BuildNaturalNameQuery(string physicalTable, string moralTable)
        {
            return "trim(both ' ' from concat(" + Column(physicalTable, BusinessEntity.PhysicalActor, PhysicalActorAttributes.FirstName) + ",' '," + Column(physicalTable, BusinessEntity.PhysicalActor, PhysicalActorAttributes.LastName) + ",' '," + Column(moralTable, BusinessEntity.MoralActor, MoralActorAttributes.Name) + "))";
        }


        /// <summary>
        /// Unlike the administrator report, regrouping here is unconditional. Rows are grouped by
        /// ActorId and each group's start/end pairs are passed to DateRange.Merge. For example, an
        /// actor with three records that Merge returns as two ranges yields two rows.
        /// </summary>
        internal override void DoLoad(QueryBuilder query, StorageAttributesMapper attributeMappings, out List<JCAttributeCollection> rows)
        {
            base.DoLoad(query, attributeMappings, out rows);
            if (rows != null)
            {
                List<JCAttributeCollection> result = new List<JCAttributeCollection>();
                foreach (IGrouping<object,JCAttributeCollection>g in rows.GroupBy(x => x[ShareholderReportAttributes.ActorId]))
                {
                    
                    foreach (DateRange dr in DateRange.Merge(g.Select(x => new DateRange(x[ShareholderReportAttributes.StartDate].CastTo<DateTime?>(), x[ShareholderReportAttributes.EndDate].CastTo<DateTime?>()))))
                    {
                        // Columns other than the dates come from the group's first row, which the
                        // ORDER BY makes the actor's earliest-starting record.
                        JCAttributeCollection cloned = g.First().Clone();
                        cloned[ShareholderReportAttributes.StartDate] = dr.Start;
                        cloned[ShareholderReportAttributes.EndDate] = dr.End;
                        result.Add(cloned);
                    }
                    
                }
                // Callers receive only the regrouped rows; a null base result is passed through
                // unchanged.
                rows = result;
            }
        }

    }
}
