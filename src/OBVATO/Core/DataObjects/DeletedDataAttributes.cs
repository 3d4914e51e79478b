/*
 * Attribute keys recording a deleted object, who deleted it and when.
 */
namespace OBVATO.Core.DataObjects
{
	public enum DeletedDataAttributes
	{
		DeletedOn,
		DeletedBy,
		Soft,
		TransactionId,
		ObjectId,
		ObjectTableName,
		ObjectSchema
	}
}
