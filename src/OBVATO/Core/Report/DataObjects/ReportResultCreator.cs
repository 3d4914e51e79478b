/*
 * Builds report results either by id, which loads the record, or directly from attributes already
 * in hand without reading storage; collections reach it through its shared Instance.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Report.DataObjects
{
	public class ReportResultCreator : Singleton<ReportResultCreator>, IBusinessObjectCreator<ReportResult>
	{
		/// <summary>
		/// Null when the record can't be loaded.
		/// </summary>
		public ReportResult Create(int id, Context context = null)
		{
			var bo = new ReportResult(id, context);
			if (bo.Load() != Status.Success)
				return null;
			return bo;
		}

		public ReportResult Create(JCAttributeCollection attributes, Context context = null)
		{
			return new ReportResult(attributes, context);
		}
	}
}
