using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
   /// <summary>
   /// Schema step 1.0 of the web token tables (DAWebTokenSchema_1_0); its version is recorded in base.schema_version.
   /// </summary>
   public sealed class WebTokenSchema_1_0 : Schema
   {
      public WebTokenSchema_1_0()
         : base("web_token")
      {
         AddDependency("BaseSchema_1_0");
      }

      internal override DASchema GetDataAccessInstance(DbStorage storage)
      {
         return new DAWebTokenSchema_1_0(storage);
      }
   }
}
