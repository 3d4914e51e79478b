/*
 * Holds an entity-creation job's entity id and template and reports whether both are set.
 */
namespace OBVATO.Core.MultiEntities
{
    public class CreateEntityJobParams
	{
        /// <summary>
        /// Gets or sets the entity identifier.
        /// </summary>
        /// <value>The entity identifier.</value>
        public int EntityId { get; set; }

        /// <summary>
        /// Gets or sets the template.
        /// </summary>
        /// <value>The template.</value>
        public string Template { get; set; }

        /// <summary>
        /// Determines whether [is valid].
        /// </summary>
        /// <returns><c>true</c> if [is valid]; otherwise, <c>false</c>.</returns>
        public bool IsValid()
        {
            // Both must hold: an id of 0 or below, or a null or blank template, fails.
            return EntityId > 0 && !string.IsNullOrWhiteSpace(Template);
        }
    }
}
