/*
 * Text content kind holding its Text and a NoConfirmation flag, both carried over by Copy along
 * with the base fields.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Utilities;

namespace AlvoBex.Client
{
    public class ContentTextViewModel : ContentBaseViewModel
    {
        public ContentTextViewModel()
        {
            this.ElemType = ContentType.Text;
        }

        public string Text { get; set; }

        public bool NoConfirmation { get; set; }

        public override ContentBaseViewModel Copy()
        {
            // Text is copied as a string reference; strings are immutable, so neither object can
            // change the other's text through it.
            var copy = base.Copy() as ContentTextViewModel;
            if (copy != null)
            {
                copy.Text = this.Text;
                copy.NoConfirmation = this.NoConfirmation;
            }
            return copy;
        }
    }
}
