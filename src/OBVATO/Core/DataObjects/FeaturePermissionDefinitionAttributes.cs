/*
 * Attribute keys defining a feature, its parent, license and available flags.
 */
namespace OBVATO.Core.DataObjects
{
	public enum FeaturePermissionDefinitionAttributes
	{
		FeatureId,
		ParentId,
		License,
		AvailableFlags,
		ObjectClassId,
		ObjectId,
		ParentFeatureId,
		Description
	}
}
