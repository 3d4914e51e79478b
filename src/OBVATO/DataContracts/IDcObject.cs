namespace OBVATO.DataContracts
{
   /// <summary>
   /// Représente une classe comportant un Id Unique.
   /// </summary>
   public interface IDCObject
   {
 
      /// <summary>
      /// Identifiant unique
      /// </summary>
      string Id { get; set; }
   }
}
