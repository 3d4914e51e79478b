/*
 * Passes session add and delete requests straight to a DAWebSession built on the context's
 * storage, returning its status along with the isFirst or isLast flag it reports.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.BusinessTools
{
   public class BTWebSession
   {

      public static Status AddSession(Context context, string key, out bool isFirst)
      {
         DAWebSession dataaccess = new DAWebSession(context.Storage);
         return dataaccess.AddSession(key, out isFirst);
      }

      public static Status DeleteSession(Context context, string key, out bool isLast)
      {
         DAWebSession dataaccess = new DAWebSession(context.Storage);
         return dataaccess.DeleteSession(key, out isLast);
      }
   }
}
