/*
 * Template content kind with a Path, an IsUserImported flag and an associated
 * ContentPaperViewModel.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Utilities;

namespace AlvoBex.Client
{
    public class ContentTemplateViewModel : ContentBaseViewModel
    {
        public ContentTemplateViewModel()
        {
            this.ElemType = ContentType.Template;
        }

        public ContentPaperViewModel Paper { get; set; }

        public string Path { get; set; }
        
        public bool IsUserImported { get; set; }

        /// <summary>
        /// Adds IsUserImported and the Paper reference to the base fields; Path is left unset in
        /// the copy.
        /// </summary>
        public override ContentBaseViewModel Copy()
        {
            var copy = base.Copy() as ContentTemplateViewModel;
            if (copy != null)
            {
                copy.Paper = this.Paper; // no copy
                copy.IsUserImported = IsUserImported;
            }
            return copy;
        }
    }
}
