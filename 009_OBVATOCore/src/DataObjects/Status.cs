namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Success is the first member and has the value zero.
	/// </summary>
	public enum Status
	{
		Success, 
		UnknownError,
		InvalidArguments,
		AlreadyExists,
		InsufficiantPrivilege,
		InvalidCredential,
		InvalidRight,
		UnableToConnect,
		NotFound,
		InvalidObject,
		ObjectInUse,
		MoreObjectAvailable,
		ForeignObjectIsDeleted,
		MoreThanOnResult,
		AlreadyInLock,
	}
}
