/*
 * Holds the key of the entity that a deletion job acts on and checks that the key is set.
 */
namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// Delete Entity Job indicating what to delete in entity
    /// </summary>
    public class DeleteEntityJobParams
	{
        /// <summary>
        /// Entity key
        /// </summary>
        public string EntityKey { get; set; }

        /// <summary>
        /// Is valid
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // Null, empty and whitespace-only keys all fail.
            return !string.IsNullOrWhiteSpace(EntityKey);
        }
    }
}
