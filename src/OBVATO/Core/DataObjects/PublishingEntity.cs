namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Lists the entity kinds handled by the publishing side: logins, files, file permissions and
	/// file definitions.
	/// </summary>
	public enum PublishingEntity
	{
		PublishedLogin,
		PublishedFile,
		FilePermission,
		FileDefinition,

		// Other names callers give the same values.
		File = PublishedFile,
	}
}
