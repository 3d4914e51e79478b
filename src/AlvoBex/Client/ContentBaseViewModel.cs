/*
 * Base for every content kind: the static Create factory maps a ContentType to its subclass, and
 * each subclass constructor stamps its own ElemType. Copy builds a new instance of the same kind
 * through Create, copies the shared fields and classification links, and records the source Id in
 * CopyOf; subclasses override Copy to add their own fields.
 */
using System;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Utilities;

namespace AlvoBex.Client
{
    public class ContentBaseViewModel : JCBaseModel
    {
        /// <summary>
        /// Returns null for any ContentType without a case; the JSON converters rely on this to
        /// choose the concrete class.
        /// </summary>
        public static ContentBaseViewModel Create(ContentType type)
        {
            switch (type)
            {
                case ContentType.Doc: return new ContentDocViewModel();
                case ContentType.Text: return new ContentTextViewModel();
                case ContentType.Group: return new ContentGroupViewModel();
                case ContentType.Paper: return new ContentPaperViewModel();
                case ContentType.Template: return new ContentTemplateViewModel();
                case ContentType.Chain: return new ContentChainViewModel();
                case ContentType.Email: return new ContentEmailViewModel();
                default: return null;
            }
        }

        public ContentBaseViewModel()
        {
            // Starting non-null lets Copy loop over Classifications without a null check.
            Classifications = new ObservableItemCollection<ClassificationItemLinkViewModel>();
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public bool CanActivateTemplate { get; set; }
        
        public string Description { get; set; }

        public ContentType ElemType { get; set; }

        public string Library { get; set; }

        public bool IsEditingLibrary { get; set; }

        public string Version { get; set; }

        public string TutorialHelpId { get; set; }

        public string LicenceCode { get; set; }

        public bool IsInactive { get; set; }

        public string UniqueGuid { get; set; }

        public string FieldCode { get; set; }

        public int CopyOf { get; set; }

        public ObservableItemCollection<ClassificationItemLinkViewModel> Classifications { get; set; }

        public virtual ContentBaseViewModel Copy()
        {
            // ElemType must be one of the seven handled kinds; otherwise Create returns null and
            // the next line throws.
            var copy = Create(this.ElemType);
            copy.Name = Name;
            copy.CanActivateTemplate = CanActivateTemplate;
            copy.Description = Description;
            // Id itself is not copied, so the copy keeps 0 and refers back to its source only
            // through CopyOf.
            copy.CopyOf = Id;
            foreach (var cl in Classifications)
            {
                copy.Classifications.Add(cl.Copy());
            }
            return copy;
        }
    }    
}
