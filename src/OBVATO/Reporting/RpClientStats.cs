/*
 * Defines report data objects for form questions and client statistics. RpMatterFormQuestion is
 * the only class with logic: its constructor copies a form item's fields and resolves, through the
 * link records, the names of the forms that use the item. The other classes are property bags that
 * callers fill. A client row nests lists of classification and matter rows, and each
 * classification row nests its value rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Options;
using OBVATO.Core.Data;
using OBVATO.Utilities.Windows;
using OBVATO.Classes.SearchCriterias;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Enums;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
    #region Classification

    public class RpMatterFormQuestion
    {        
        /// <summary>
        /// Joins the item's codes with single spaces, so codes "A" and "B" give "A B". It keeps the
        /// form ids of the links whose FormItemId matches this item and maps the forms with those
        /// ids to their names. UsedForms is an empty list when no link points to the item.
        /// </summary>
        public RpMatterFormQuestion(FormItem formItem, FormItemLinkCollection formLinks, FormCollection forms)
        {
            Name = formItem.Name;
            Label = formItem.Label.Value;
            Type = formItem.ItemType.GetEnumDescription();
            Code = String.Join(" ", formItem.Codes);

            var usedFormIds = formLinks.Where(x => x.FormItemId == formItem.Id).Select(x => x.FormId);
            UsedForms = forms.Where(o => usedFormIds.Contains(o.Id)).Select(x => x.Name.Value).ToList();
        }

        public string Name { get; set; }
        public string Label { get; set; }
        public string Type { get; set;}
        public string Code { get; set; }
        public List<string> UsedForms { get; set; }

    }

    #endregion Classification

    #region CorporativeStatistics

    /// <summary>
    /// Groups the per-value statistic rows under one classification definition name.
    /// </summary>
    public class RpClientStatsPerClassification
    {
        public RpClientStatsPerClassification()        
        {
        }

        public String ClassificationDefName { get; set; }
        public List<RpClientStatsPerClassificationItem> ClientStatItems { get; set; }

    }
    /// <summary>
    /// One classification value with its client count, file count and fee total, as filled by the
    /// caller.
    /// </summary>
    public class RpClientStatsPerClassificationItem
    {
        public RpClientStatsPerClassificationItem()
        {
        }

        public string ClassificationItemValue { get; set; }
        public int NbrClient { get; set; }
        public int NbrDossier { get; set; }
        public decimal Honoraires { get; set; }
    }

    /// <summary>
    /// Per-client statistics row that carries its own classification breakdown and matter rows.
    /// </summary>
    public class RpClientStatsPerClient
    {
        public RpClientStatsPerClient()
        {
        }

        public String ClientNumber { get; set; }
        public String ClientName { get; set; }
        public DateTime? ClientStart { get; set; }
        public String ERCName { get; set; }

        public List<RpClientStatsPerClassification> Classifications { get; set; }
        public List<RpClientStatsPerMatter> Matters { get; set; }

        public int NbrDossier { get; set; }
        public decimal Honoraires { get; set; }

    }

    public class RpClientStatsPerMatter
    {
        public RpClientStatsPerMatter()
        {
        }

        public String MatterNumber { get; set; }
        public String MatterDescription { get; set; }
        public DateTime? MatterStart { get; set; }
        public DateTime? MatterEnd { get; set; }
        public String ERCName { get; set; }
        public String ERDName { get; set; }

        public String InfoBureauIdentifiant { get; set; }
        public decimal Honoraires { get; set; }

    }

    /// <summary>
    /// One named group of clients with its client count, file count and fee total.
    /// </summary>
    public class RpClientStatsAggregateItem
    {
        public RpClientStatsAggregateItem()
        {
        }

        public String GroupName { get; set; }
        public int NbrClient { get; set; }
        public int NbrDossier { get; set; }
        public decimal Honoraires { get; set; }
    }

    #endregion CorporativeStatistics
}
