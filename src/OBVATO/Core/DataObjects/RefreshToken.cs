using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
   /// <summary>
   /// A refresh token of the web api, one row of web.refresh_token, found by its token id.
   /// </summary>
   public class RefreshToken : BusinessObject
   {
      public RefreshToken(Context context = null)
         : this(0, context)
      { }

      public RefreshToken(int internalId, Context context = null)
         : base(internalId, context)
      { }

      public RefreshToken(JCAttributeCollection attributes, Context context = null)
         : base(attributes, context)
      { }

      internal override DataAccessBase GetDAInstance()
      {
         return new DARefreshToken(Context.Storage);
      }

      /// <summary>
      /// The key the token is looked up by (BTRefreshToken.Get), apart from its numeric id.
      /// </summary>
      public string TokenId
      {
         get { return Attributes[RefreshTokenAttributes.TokenId] as string; }
         set { SetAttribute(RefreshTokenAttributes.TokenId, value); }
      }
   }
}
