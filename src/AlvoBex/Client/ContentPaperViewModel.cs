/*
 * Paper content kind with a Path.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Utilities;

namespace AlvoBex.Client
{
    public class ContentPaperViewModel : ContentBaseViewModel
    {
        public ContentPaperViewModel()
        {
            this.ElemType = ContentType.Paper;
        }

        public string Path { get; set; }

        /// <summary>
        /// Adds nothing to the base copy: Path is not carried over, and a null cast result passes
        /// straight back.
        /// </summary>
        public override ContentBaseViewModel Copy()
        {
            var copy = base.Copy() as ContentPaperViewModel;
            return copy;
        }
    }
}
