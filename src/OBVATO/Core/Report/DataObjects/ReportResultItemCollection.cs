/*
 * A typed collection of report result items. ReportResultItemCreator builds each instance,
 * DAReportResultItem on the context's storage does the data access, and each instance the
 * collection initializes gets the collection's tracker as its parent. The second constructor binds
 * the items to a parent object through parentIdAttribute.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Report.DataAccess;

namespace OBVATO.Core.Report.DataObjects
{
	public class ReportResultItemCollection : BusinessObjectCollection<ReportResultItem>
	{
		public ReportResultItemCollection(Context context = null)
			: base(context)
		{
		}

		public ReportResultItemCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
			: base(parent, parentIdAttribute, assignParentTracker, context)
		{
		}

		protected override IBusinessObjectCreator<ReportResultItem> InstanceCreator
		{
			get { return ReportResultItemCreator.Instance; }
		}

		internal override DataAccessBase CreateDAInstance()
		{
			return new DAReportResultItem(Context.Storage);
		}

		protected override void InitializeInstance(ReportResultItem instance)
		{
			// A new item is tracked with the collection.
			instance.Tracker.ParentTracker = Tracker;
		}
	}
}
