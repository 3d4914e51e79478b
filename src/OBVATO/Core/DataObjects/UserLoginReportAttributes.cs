/*
 * Names the user login report columns: the user's actor details, then the login's code, access
 * type and role ids.
 */
namespace OBVATO.Core.DataObjects
{
	public enum UserLoginReportAttributes
	{
		// Actor
		UserActorId,
		UserActorName,
		UserActorAddress,
		UserActorCity,
		UserActorProperties,
		UserActorClassificationItems,
		UserActorClassificationDefs,
		UserActorType,
		UserActorGender,
		UserActorEnd,
		UserActorLegalForm,
		UserActorSearchString,

		// UserLogin
		UserCode,
		AccessTypeCode,
		AccessTypeDescription,
		UserLoginRolesIds,
	}
}
