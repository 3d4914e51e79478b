using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
	//===============================================
	// IMPORTANT : if you change this class,
	//             change CreateLogin in InternalLoginSql
	//===============================================
	public enum RestrictionLevel
	{
		[LocalizableDescriptionAttribute("EmployeeViewTypeAll", typeof(CoreStrings))]
		None                    = 0,
		[LocalizableDescriptionAttribute("EmployeeViewTypeTeam", typeof(CoreStrings))]
		CurrentUserAndColleaguesOnly  = 1,
		[LocalizableDescriptionAttribute("EmployeeViewTypeCurrent", typeof(CoreStrings))]
		CurrentUserOnly         = 2,
		[LocalizableDescriptionAttribute("EmployeeViewTypeInfoBureau", typeof(CoreStrings))]
		CurrentInfoBureauOnly   = 3,
		/// <summary>
		/// Limits the view to an explicit selection, not to a derived group.
		/// </summary>
		[LocalizableDescriptionAttribute("EmployeeViewTypeSelection", typeof(CoreStrings))]
		Selection				= 4,
	}
}
