/*
 * Email content kind carrying a body Text, a Subject and a NoConfirmation flag, all three carried
 * over by Copy on top of the base fields.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Utilities;

namespace AlvoBex.Client
{
    public class ContentEmailViewModel : ContentBaseViewModel
    {
        public ContentEmailViewModel()
        {
            this.ElemType = ContentType.Email;
        }

        public string Text { get; set; }

        public string Subject { get; set; }

        public bool NoConfirmation { get; set; }

        public override ContentBaseViewModel Copy()
        {
            // If ElemType was changed to another handled kind, base.Copy builds that kind, the
            // cast gives null and this method returns null.
            var copy = base.Copy() as ContentEmailViewModel;
            if (copy != null)
            {
                copy.Text = this.Text;
                copy.Subject = this.Subject;
                copy.NoConfirmation = this.NoConfirmation;
            }
            return copy;
        }
    }
}
