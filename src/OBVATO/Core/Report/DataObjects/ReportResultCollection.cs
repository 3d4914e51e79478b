/*
 * A typed collection of report results. ReportResultCreator builds each instance, DAReportResult
 * on the context's storage does the data access, and every instance the collection initializes is
 * linked to the collection's tracker. The second constructor ties the collection to a parent
 * object through parentIdAttribute.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Report.DataAccess;

namespace OBVATO.Core.Report.DataObjects
{
	public class ReportResultCollection : BusinessObjectCollection<ReportResult>
	{
		public ReportResultCollection(Context context = null)
			: base(context)
		{
		}

		public ReportResultCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
			: base(parent, parentIdAttribute, assignParentTracker, context)
		{
		}

		protected override IBusinessObjectCreator<ReportResult> InstanceCreator
		{
			get { return ReportResultCreator.Instance; }
		}

		internal override DataAccessBase CreateDAInstance()
		{
			return new DAReportResult(Context.Storage);
		}

		protected override void InitializeInstance(ReportResult instance)
		{
			// A new item is tracked with the collection.
			instance.Tracker.ParentTracker = Tracker;
		}
	}
}
