/*
 * Names the web cache entity and its cache row attributes.
 */
namespace OBVATO.Core.DataObjects
{
   public enum WebCacheEntity
   {
      WebCache
   }

   public enum WebCacheAttributes
   {
      Key,
      ExpiresOn,
      ExtendLifetime,
      JsonData
   }
}
