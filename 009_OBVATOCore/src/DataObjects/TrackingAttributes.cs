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
	}
}
