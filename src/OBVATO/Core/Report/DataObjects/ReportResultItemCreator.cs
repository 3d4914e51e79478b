/*
 * Builds report result items either by id, which loads the record, or directly from attributes
 * already in hand without reading storage; ReportResultItemCollection reaches it through its
 * shared Instance.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Report.DataObjects
{
	public class ReportResultItemCreator : Singleton<ReportResultItemCreator>, IBusinessObjectCreator<ReportResultItem>
	{
		/// <summary>
		/// Null when the record can't be loaded.
		/// </summary>
		public ReportResultItem Create(int id, Context context = null)
		{
			var bo = new ReportResultItem(id, context);
			if (bo.Load() != Status.Success)
				return null;
			return bo;
		}

		public ReportResultItem Create(JCAttributeCollection attributes, Context context = null)
		{
			return new ReportResultItem(attributes, context);
		}
	}
}
