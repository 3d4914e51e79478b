/*
 * Names five tracking columns, codes 0 to 4: a deleted flag, then creation time and user, then
 * modification time and user. Every other member is an alias of one of these. For example,
 * IsSystem reads as Deleted (0), RowVersion and LockedDate as ModifiedOn (3), and DeletedBy as
 * ModifiedBy (4).
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum TrackingAttributes
	{
		// optional -> should be there on each table
		Deleted,
		CreatedOn,
		CreatedBy,
		ModifiedOn,
		ModifiedBy,

		// The other names that callers give these attributes.
		IsDeleted = Deleted, ToBeDeleted = Deleted, DeletedDate = Deleted, IsSystem = Deleted,
		CreationDate = CreatedOn, CreationTime = CreatedOn, DateCreated = CreatedOn, CreatedDate = CreatedOn,
		Created = CreatedOn,
		CreationUser = CreatedBy, CreationUserId = CreatedBy, CreatedUser = CreatedBy, UserCreated = CreatedBy,
		ModificationDate = ModifiedOn, ModificationTime = ModifiedOn, DateModified = ModifiedOn,
		ModifiedDate = ModifiedOn, Modified = ModifiedOn, RowVersion = ModifiedOn, Version = ModifiedOn,
		LockedDate = ModifiedOn,
		ModificationUser = ModifiedBy, ModificationUserId = ModifiedBy, ModifiedUser = ModifiedBy,
		UserModified = ModifiedBy, DeletedBy = ModifiedBy, LockedBy = ModifiedBy,
	}
}
