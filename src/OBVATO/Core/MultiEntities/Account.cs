namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// A person's account asked for through the web API: the registration of a physical actor,
    /// with the entity it joins (when the hub is free) and the roles it gets there as given, one
    /// text (BTAccount.CreateAccount splits it into RoleNames).
    /// </summary>
    public class Account : AccountRegisterInfoPhysicalActor
    {
        public string EntityKey { get; set; }

        public string RoleName { get; set; }
    }
}
