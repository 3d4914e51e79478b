using OBVATO.Classes;

namespace OBVATO.Business.Model
{
	/// <summary>
	/// The permission features that the activity-code mapping screen checks before it offers a
	/// relation type (PermissionManager.HasAccess takes them as feature ids): time entries, invoices,
	/// the time sheet and the task schedule of the activity report.
	/// </summary>
	public enum ClassIdEnum
	{
		TimeEntry = FeatureIds.ActivitiesTimeSheetFeature,
		Invoice = FeatureIds.LedgerTransactionTypeARInvoice,
		TimeSheet = FeatureIds.MainTimeSheetTab,
		ActRepTaskSchedule = FeatureIds.ActivitiesPlanningFeature
	}
}
