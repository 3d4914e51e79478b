/*
 * Classification shapes that nest: a link form points to an item, an item points to its
 * definition, and a definition lists the object classes it links to. Names and values use
 * LocalizableStringForm, and items carry role links.
 */
using System.Collections.Generic;
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class ClassificationDefLinkForm
    {
        public int Id { get; set; }
        public int ObjectClassId { get; set; }
    }

    public class ClassificationDefForm
    {
        public int Id { get; set; }
        public bool IsDeprecated { get; set; }
        public bool IsUnique { get; set; }
        public bool IsAlwaysVisible { get; set; }
        public bool IsObligatory { get; set; }
        public LocalizableStringForm Name { get; set; }
        public List<ClassificationDefLinkForm> DefLinks { get; set; }
    }

    public class ClassificationItemLinkForm
    {
        public int Id { get; set; }
        public ClassificationItemForm ClassificationItem { get; set; }
        /// <summary>
        /// A link holds both the nested ClassificationItem and its ClassificationItemId; nothing
        /// here keeps the two in step.
        /// </summary>
        public int ClassificationItemId { get; set; }
        public int ClassificationDefId { get; set; }
        public int Rank { get; set; }
    }

    public class ClassificationItemForm
    {
        public int Id { get; set; }
        public ClassificationDefForm Definition { get; set; }
        public LocalizableStringForm Value { get; set; }
        public bool IsActive { get; set; }
        public bool IsSelectable { get; set; }
        /// <summary>
        /// Not nullable, so an unset parent reads as 0.
        /// </summary>
        public int ItemParentId { get; set; }
        public RoleObjectLinkItemForm[] RoleObjectLinks { get; set; }
    }


}
