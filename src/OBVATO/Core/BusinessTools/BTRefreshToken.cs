using System;

using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.BusinessTools
{
   public class BTRefreshToken
   {
      /// <summary>
      /// Returns null when no token with this token id loads successfully.
      /// </summary>
      public static RefreshToken Get(string tokenId, Context context)
      {
         RefreshToken token = new RefreshToken(context);
         if(token.Load(new Criterion(WebToken.RefreshToken, RefreshTokenAttributes.TokenId, tokenId)) != Status.NoError)
            return null;

         return token;
      }

      /// <summary>
      /// Copies a token under a fresh 32-character hex id. Returns null if the source is missing or
      /// the save fails.
      /// </summary>
      public static RefreshToken Duplicate(string tokenId, Context context)
      {
         // Get existing token and duplicate it
         RefreshToken sourceToken = Get(tokenId, context);
         if(sourceToken != null)
         {
            RefreshToken copyToken = new RefreshToken(context);
            copyToken.CopyFrom(sourceToken);

            // We created a new copy of the original so assign it a new token ID
            copyToken.TokenId = Guid.NewGuid().ToString("n");

            // Save the copy and return it to the caller
            if(copyToken.Save() == Status.NoError) return copyToken;
         }

         return null;
      }

      /// <summary>
      /// Deletes expired tokens, then restarts the id sequence once it reaches maxRefreshTokenId.
      /// Every failure is swallowed.
      /// </summary>
      public static void Cleanup(int maxRefreshTokenId, Context context)
      {
         try
         {
            DARefreshToken dataaccess = new DARefreshToken(context.Storage);

            // Step 1: Cleanup refresh tables
            dataaccess.Cleanup();

            // Step 2: Is sequence value getting massive?
            if (dataaccess.GetCurrentSequenceValue() >= maxRefreshTokenId)
            {
               // Yes -> Restart the sequence
               dataaccess.ResetSequence();
            }
         }
         catch { }
      }
   }
}
