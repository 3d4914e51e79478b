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

		// The other names that callers give "no restriction" (every record is visible).
		EditAll = None, Unrestricted = None, NoRestriction = None, NoLimits = None, All = None, none = None, NONE = None, Full = None,
		// A login that may see nothing of its own beyond itself.
		NoAccess = CurrentUserOnly,
	}
}
