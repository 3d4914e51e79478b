namespace OBVATO.AuthenticationApi.Client
{
    /// <summary>
    /// The kind of client that an entity of the authentication server serves, by which the entity list
    /// is filtered (EntitiesListForm.AllowedType, with the "type:Office" filter for the Office add-ins).
    /// </summary>
    public enum EntityViewType
    {
        Office
    }
}
