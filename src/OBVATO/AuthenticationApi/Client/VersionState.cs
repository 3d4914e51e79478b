namespace OBVATO.AuthenticationApi.Client
{

    /// <summary>
    /// Describes the result of a version control check for an application. This informs the caller of the application's version state.
    /// </summary>
    public enum VersionState
    {

        /// <summary>
        /// The version is current, no updates are required.
        /// </summary>
        UpToDate,        

        /// <summary>
        /// The version is not current, updates are required.
        /// </summary>
        NeedUpdate
    }
}
