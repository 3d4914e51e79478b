using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataAccess
{
   /// <summary>
   /// Data access for web sessions: one row of web.mapping per open session, several sessions
   /// may share one key. Adding tells whether the key had no session yet, deleting whether it
   /// has none left.
   /// </summary>
   internal class DAWebSession : DataAccessBase
   {
      public DAWebSession(DbStorage storage) : base(WebSessionEntity.WebSession, storage) { }

      /// <summary>
      /// Adds a session for the key; isFirst is true when it is the only session of that key.
      /// </summary>
      internal Status AddSession(string key, out bool isFirst)
      {
         long count = 0;
         Status status = Storage.Transaction(() =>
         {
            QueryBuilder query = Storage.CreateQueryBuilder();
               query += "INSERT INTO " + TableName + " (" + ColumnName(WebSessionAttributes.Key) + ", " + ColumnName(TrackingAttributes.CreatedOn) + ")";
               query += " VALUES (" + query.FormatParam(key, false) + ", " + query.FormatParam(DateTime.UtcNow, false) + ")";

            Status result = ExecuteNonQuery(query);
            if(result == Status.NoError)
               result = CountSessions(key, out count);
            return result;
         }, false, false);

         isFirst = status == Status.NoError && count == 1;
         return status;
      }

      /// <summary>
      /// Deletes one session of the key (the oldest); isLast is true when the key has no session
      /// left.
      /// </summary>
      internal Status DeleteSession(string key, out bool isLast)
      {
         long count = 0;
         Status status = Storage.Transaction(() =>
         {
            QueryBuilder query = Storage.CreateQueryBuilder();
               query += "DELETE FROM " + TableName + " WHERE " + ColumnName(StandardAttributes.Id) + " IN (SELECT " + ColumnName(StandardAttributes.Id);
               query += " FROM " + TableName + " WHERE " + ColumnName(WebSessionAttributes.Key) + " = " + query.FormatParam(key, false);
               query += " ORDER BY " + ColumnName(StandardAttributes.Id) + " LIMIT 1)";

            Status result = ExecuteNonQuery(query);
            if(result == Status.NoError)
               result = CountSessions(key, out count);
            return result;
         }, false, false);

         isLast = status == Status.NoError && count == 0;
         return status;
      }

      private Status CountSessions(string key, out long count)
      {
         QueryBuilder query = Storage.CreateQueryBuilder();
            query += "SELECT COUNT(*) FROM " + TableName + " WHERE " + ColumnName(WebSessionAttributes.Key) + " = " + query.FormatParam(key, false);

         object value;
         Status status = ExecuteScalar(query, out value);
         count = status == Status.NoError ? value.CastTo<long>() : 0;
         return status;
      }
   }
}
