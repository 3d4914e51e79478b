namespace OBVATO.Core.DataObjects;

/// <summary>
/// Values are positional, so new members belong at the end.
/// </summary>
public enum FormAttributes
{
	Name,
	ApprovalRequired,
	IsGuide,
	MatterTypeId,
	MatterDescription,
	IntervenorRoles,
	Repititive,
	NoApproverSelection,
	MainMatterDescription,
	FormGroupId,
	HideDescription,
	DisplayMatterNumber,
	ApproverId,
	// The form is private: the public form wizard leaves it out.
	IsPrivate
}
