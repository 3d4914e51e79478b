/*
 * Groups invoiced activities by employee and matter. It adds an employee icon column and an
 * employee name column ahead of the matter view's columns, and builds bureau, type,
 * responsible-person and matter-classification filters. Rows are sorted by employee name, then
 * matter number. The view type it reports selects the matching report layout when the view sends
 * its rows to a report.
 */
using OBVATO.Core;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Model.Filters;
using OBVATO.Reporting.Model;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections;
using System.Windows.Data;

namespace OBVATO.Business.UI
{
    public class InvoicedActivityEmployeMatterView : InvoicedActivityMatterView
  {
    public InvoicedActivityEmployeMatterView(
      IList collection,
      OBVATO.Utilities.Helpers.DateRange reportRange,
      JCContainerManager containerManager,
      int reportId)
      : base(collection, reportRange, containerManager, reportId)
    {
      // Runs after the base constructor has already built columns and filters, so it affects only
      // tags created afterwards.
      this.ModelUniqueTag = "InvoicedActivityEmployeMatterView";
    }

        public override void AddViewColumns()
        {
            // The icon column binds EmployeId, but its UniqueTag is spelled EmployeeId, unlike the
            // name column's tag.
            this.ColumnDefinitions.Add((JCColumnDefinition)new JCIconColumnDefinition(UIStrings.ActorType, "EmployeId", (IValueConverter)new JCActorIdToIconConverter(this.Context))
            {
                IsReadOnly = true,
                UniqueTag = this.ModelUniqueTag + ".EmployeeId"
            });
            this.ColumnDefinitions.Add((JCColumnDefinition)new JCTextColumnDefinition(UIStrings.Employee, "EmployeName", true, true)
            {
                IsReadOnly = true,
                IsSortable = true,
                NameFunc = (JCFilter.GetNameFunc)(() => UIStrings.Employee),
                UniqueTag = this.ModelUniqueTag + ".EmployeName"
            });
            // Called last, so the employee columns come before the matter view's columns.
            base.AddViewColumns();
        }

        public override void InitViewFilters()
    {
      // The bureau filter is offered only when the context has several bureaus; its value is the
      // bureau id and its label is the bureau identifiant.
      if (OBVATO.Core.BusinessTools.BTInfoBureau.IsMultiBureau(this.Context))
        this.CustomFilters.Add((IJCFilter) new JCDelegateFilter(CoreStrings.BureauTitle, (JCDelegateFilter.GetValueFunc) (x => (object) ((RpInvoicedActivityMatterModel) x).InfoBureauId), (JCDelegateFilter.GetLabelFunc) ((x, y) => ((RpInvoicedActivityMatterModel) x).InfoBureauIdentifiant)));
      // Filters derived from the row type's properties are added between the bureau filter and the
      // matter filters, which keeps the order in which they are listed.
      this.InitializeCustomFilters(typeof (RpInvoicedActivityEmployeMatterModel));
      this.CustomFilters.Add((IJCFilter) new JCPropertyFilter()
      {
        Name = "Type",
        Property = typeof (RpInvoicedActivityMatterModel).GetProperty("MatterType")
      });
      this.CustomFilters.Add((IJCFilter) new JCPropertyFilter()
      {
        NameFunc = (JCFilter.GetNameFunc) (() => CoreStrings.MatterRoleMatterResponsible),
        Property = typeof (RpInvoicedActivityMatterModel).GetProperty("ERDName")
      });
      this.CustomFilters.Add((IJCFilter) new JCPropertyFilter()
      {
        NameFunc = (JCFilter.GetNameFunc) (() => CoreStrings.MatterRoleClientResponsible),
        Property = typeof (RpInvoicedActivityMatterModel).GetProperty("ERCName")
      });
      // One classification filter is added for each classification definition on Matter, each
      // matching rows through their MatterId.
      foreach (OBVATO.Core.DataObjects.ClassificationDef classificationDef in OBVATO.Core.BusinessTools.BTClassification.GetClassificationDef(this.Context, new Type[1]
      {
        typeof (OBVATO.Core.DataObjects.Matter)
      }))
        this.CustomFilters.Add((IJCFilter) new JCClassificationFilter(classificationDef, (JCClassificationFilter.GetIdFunc) (x => (object) ((RpInvoicedActivityMatterModel) x.CastTo<RpInvoicedActivityEmployeMatterModel>()).MatterId), new Type[1]
        {
          typeof (OBVATO.Core.DataObjects.Matter)
        }));
    }

    public override void AttachCollection()
    {
      base.AttachCollection();
      // Nothing is sorted when no view was attached.
      if (this.CollectionView == null)
        return;
      // Any earlier sort is cleared, so employee name then matter number is the only order after
      // each attach.
      this.CollectionView.SortDescriptions.Clear();
      this.CollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("EmployeName", System.ComponentModel.ListSortDirection.Ascending));
      this.CollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("MatterNumber", System.ComponentModel.ListSortDirection.Ascending));
    }

    /// <summary>
    /// Read by the base report command to choose the employee-by-matter report layout.
    /// </summary>
    public override OBVATO.Reporting.Model.InvoicedActivityMainModel.InvoicedActivityViewType View
    {
      get
      {
        return OBVATO.Reporting.Model.InvoicedActivityMainModel.InvoicedActivityViewType.EmployeeMatter;
      }
    }
  }
}
