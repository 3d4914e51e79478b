using System;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// Parameters of an entity clone job (JSON in the job): the entity to clone by key, the name
    /// and lifetime of the copy, whether the GED (documents) is copied too, and who asked and why.
    /// </summary>
    public class CloneEntityJobParams
    {
        public string EntityKey { get; set; }

        public string Name { get; set; }

        public DateTime? Start { get; set; }

        public DateTime? End { get; set; }

        public bool CloneGED { get; set; }

        /// <summary>
        /// E-mail of the user who asked for the clone.
        /// </summary>
        public string Email { get; set; }

        public string UserLanguageCode { get; set; }

        public string ReasonForCloning { get; set; }

        /// <summary>
        /// A clone needs the source entity's key, the copy's name and the asking user.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrWhiteSpace(EntityKey) && !string.IsNullOrWhiteSpace(Name) && !string.IsNullOrWhiteSpace(Email);
        }
    }
}
