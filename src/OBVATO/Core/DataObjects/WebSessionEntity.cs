/*
 * Names the web session entity and its single Key attribute.
 */
namespace OBVATO.Core.DataObjects
{
   public enum WebSessionEntity
   {
      WebSession
   }

   public enum WebSessionAttributes
   {
      Key
   }
}
