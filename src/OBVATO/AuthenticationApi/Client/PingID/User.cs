namespace OBVATO.AuthenticationApi.Client.PingID
{
    /// <summary>
    /// A user of the multi-factor service, as listed in an AuthenticationToken; UserWithDevices
    /// adds the user's devices. Status holds a UserStatus value.
    /// </summary>
    public class User
    {
        public string Username { get; set; }
        public string Status { get; set; }
    }
}
