/*
 * Doc content kind with a Path and an IsRepeat flag; its Copy adds IsRepeat to the base fields.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Utilities;

namespace AlvoBex.Client
{
    public class ContentDocViewModel : ContentBaseViewModel
    {
        public ContentDocViewModel()
        {
            this.ElemType = ContentType.Doc;
        }

        public string Path { get; set; }
        
        public bool IsRepeat { get; set; }

        /// <summary>
        /// Path is not carried into the copy, so the new document has none until one is set.
        /// </summary>
        public override ContentBaseViewModel Copy()
        {
            var copy = base.Copy() as ContentDocViewModel;
            if (copy != null)
            {
                copy.IsRepeat = IsRepeat;
            }
            return copy;
        }
    }
}
