using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
   /// <summary>
   /// Schema step 1.0 of the web cache tables (DAWebCacheSchema_1_0); its version is recorded in base.schema_version.
   /// </summary>
   public sealed class WebCacheSchema_1_0 : Schema
   {
      public WebCacheSchema_1_0()
         : base("web_cache")
      {
         AddDependency("BaseSchema_1_0");
      }

      internal override DASchema GetDataAccessInstance(DbStorage storage)
      {
         return new DAWebCacheSchema_1_0(storage);
      }
   }
}
