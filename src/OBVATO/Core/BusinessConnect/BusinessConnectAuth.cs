/*
 * Keeps a copy of an Auth's token data as a module metadata value, so the settings store can hold
 * it. The copy covers the expiry spans and times, token type, owner, scope, both tokens and the
 * remember flag. The factory below registers the type so it can be created empty.
 */
namespace OBVATO.Core.BusinessConnect
{
    public class BusinessConnectAuth : BaseMetaData
    {
        public BusinessConnectAuth()
        {

        }

        /// <summary>
        /// Copies each field of the given Auth one by one, so auth must not be null.
        /// </summary>
        public BusinessConnectAuth(Auth auth)
        {

            AccessTokenExpiresIn = auth.AccessTokenExpiresIn;
            AccessTokenExpireTime = auth.AccessTokenExpireTime;
            RefreshTokenExpiresIn = auth.RefreshTokenExpiresIn;
            RefreshTokenExpireTime = auth.RefreshTokenExpireTime;
            TokenType = auth.TokenType;
            OwnerId = auth.OwnerId;
            Scope = auth.Scope;
            AccessToken = auth.AccessToken;
            RefreshToken = auth.RefreshToken;
            Remember = auth.Remember;
        }

        public long AccessTokenExpiresIn { get; set; }
        public long AccessTokenExpireTime { get; set; }
        public long RefreshTokenExpiresIn { get; set; }
        public long RefreshTokenExpireTime { get; set; }
        public string TokenType { get; set; }
        public string OwnerId { get; set; }
        public string Scope { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public bool Remember { get; set; }
    }

     /// <summary>
     /// Registers BusinessConnectAuth with the metadata factory through a lambda, which needs the
     /// parameterless constructor above.
     /// </summary>
     public class BusinessConnectAuthMetaDataFactory : MetaDataFactoryRegister<BusinessConnectAuth>
    {
        public BusinessConnectAuthMetaDataFactory() : base(() => new BusinessConnectAuth()) { }
    }
}
