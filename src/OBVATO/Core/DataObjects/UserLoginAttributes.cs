/*
 * Names user login attributes: identity, the encrypted password and its expiry state, enablement
 * and retry counters, the restriction settings, access type, identifier and support flag.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum UserLoginAttributes
	{
		UserName,
		UserCode,
		EmployeId,
		ActorId,
		EncryptedPassword,
		LastLogin,
		LastPasswordChange,
		PwdIsExpired,
		PwdAskChangeCount,
		IsEnabled,
		NumTries,
		NextTry,
		Restriction,

		RestrictionTimesheet,
		ExternalValidation,

		RestrictionEmployee,
		RestrictionInfoBureau,
		RestrictionChat,
		RestrictionStats,

		AllowTempPasswordLogin,
		AccessTypeCode,

		RestrictionActivity,

		RestrictionBureauIds,

		Identifiant,
		IsSupport,

		// Other names callers give the same columns.
		Login = UserName,
		/// <summary>
		/// EmployeeActorId and ActorId share one value, so they name the same attribute, and a
		/// switch cannot have a case for each.
		/// </summary>
		EmployeeActorId = ActorId,
	}
}
