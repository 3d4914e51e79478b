/*
 * Base for report services that holds a Context. UnrestrictedContext asks the PermissionManager
 * singleton on every get, so it follows later changes to Context.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Reporting.Services
{
	public class BaseReportService
    {
		public BaseReportService(Context context)
		{
			Context = context;
		}
		
		public Context Context { get; set; }
		
		public Context UnrestrictedContext
		{
			get
			{
				return Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.GetUnrestrictedContext(Context);
			}
		}
	}
}
