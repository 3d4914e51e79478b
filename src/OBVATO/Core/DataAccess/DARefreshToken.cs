using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.IO;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
   /// <summary>
   /// Data access for refresh tokens. It deletes expired tokens and manages the id sequence.
   /// </summary>
   internal class DARefreshToken : DataAccessBase
   {
      private const string c_SequenceName = "web.refresh_token_id_seq";

      private Logger m_logger;

      public DARefreshToken(DbStorage storage) : base(WebToken.RefreshToken, storage) { }

      #region Internal Helper Methods
      internal void Cleanup()
      {
         /* Overview
          * There are many instances where JWT tokens are left behind when a user
          * session isn't properly closed out as the user should do.  When this
          * happens, we have to remove the refresh tokens after a bit of time
          * has done by (so we don't interfere with a user that is still active.)
          * 
          * The cleanup method is intended to keep the storage area lean and clean by
          * removing anything that isn't needed anymore.
          * 
          *    1) Remove any expired refresh tokens
          */

         try
         {
            // Remove expired refresh tokens
            QueryBuilder query = Storage.CreateQueryBuilder();
               query += "DELETE FROM " + TableName;
               // The comparison is strict, so a token expiring exactly now survives until the next
               // run.
               query += " WHERE " + ColumnName(RefreshTokenAttributes.ExpiresAt) + " < " + query.FormatParam(DateTime.UtcNow, false);

            // Any exception is swallowed, so cleanup never fails the caller.
            Storage.Transaction(() => ExecuteNonQuery(query), false, false);
         }
         catch { }
      }

      /// <summary>
      /// Restarts the id sequence at 1. Failures are swallowed.
      /// </summary>
      internal void ResetSequence()
      {
         try
         {
            // Restart the sequence value back to 1
            QueryBuilder query = Storage.CreateQueryBuilder();
               query += "ALTER SEQUENCE " + c_SequenceName + " RESTART WITH 1;";

            Storage.Transaction(() => ExecuteNonQuery(query), false, false);
         }
         catch { }
      }

      /// <summary>
      /// Reads the sequence's last_value. It returns 0 if the read fails, so a failed read never
      /// triggers a reset.
      /// </summary>
      internal long GetCurrentSequenceValue()
      {
         long curVal = 0;

         QueryBuilder query = Storage.CreateQueryBuilder();
            query += "SELECT last_value FROM " + c_SequenceName;

         DbStorageRef reference = Storage.NewReference();
         try
         {
            reference.Open();

            object value = null;
            ExecuteScalar(query, out value);
            // The connection is closed on both paths. The exception is passed to Close on failure.
            curVal = value.CastTo<long>();

            reference.Close();
         }
         catch(Exception ex)
         {
            reference.Close(ex);
         }

         return curVal;
      }
      #endregion

      #region Private Properties
      private Logger Log
      {
         get
         {
            if(m_logger == null)
               m_logger = Logger.GetLogger("OBVATO.Web.CoreContext.DataAccess.DARefreshToken");
            return m_logger;
         }
      }
      #endregion
   }
}
