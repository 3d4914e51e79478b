/*
 * A field Code with its Description, on a JCBaseModel base.
 */
using OBVATO.Utilities;

namespace AlvoBex.Client
{
    public class JDFieldViewModel: JCBaseModel
    {
        public string Code { get; set; }

        public string Description { get; set; }
    }
}
