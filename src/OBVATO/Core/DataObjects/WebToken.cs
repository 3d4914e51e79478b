/*
 * Names the refresh token entity and the attributes stored per token.
 */
namespace OBVATO.Core.DataObjects
{
   public enum WebToken
   {
      RefreshToken,
   }

   public enum RefreshTokenAttributes
   {
      TokenId,
      UserName,
      Ticket,
      IssuedOn,
      ExpiresAt,
   }
}
