namespace OBVATO.Core.UI
{
	/// <summary>
	/// Action ids of the feature permissions (PermissionManager.HasAccess): 1 reads.
	/// </summary>
	public static class BusinessOperation
	{
		public const int READ = 1;
	}
}
