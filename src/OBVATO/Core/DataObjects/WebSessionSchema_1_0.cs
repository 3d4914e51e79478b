using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
   /// <summary>
   /// Schema step 1.0 of the web session table (DAWebSessionSchema_1_0); its version is recorded in base.schema_version.
   /// </summary>
   public sealed class WebSessionSchema_1_0 : Schema
   {
      public WebSessionSchema_1_0()
         : base("web_session")
      {
         AddDependency("BaseSchema_1_0");
      }

      internal override DASchema GetDataAccessInstance(DbStorage storage)
      {
         return new DAWebSessionSchema_1_0(storage);
      }
   }
}
