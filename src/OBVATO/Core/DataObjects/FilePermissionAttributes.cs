/*
 * Attribute keys of a published login's access and notification on a published file.
 */
namespace OBVATO.Core.DataObjects;

public enum FilePermissionAttributes
{
	PublishedFileId,
	PublishedLoginId,
	Notification,
	CanEditVdr
}
