using System;
using System.Linq;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A matter made to fill forms (matter types 16, 17 and 19): a plain matter kept under its own class, so its number expression, numbering and logging are its own.
    /// </summary>
    public class FormMatter : Matter
    {
        public FormMatter(Context context = null) : base(context)
        {
        }

        public FormMatter(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public FormMatter(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }
    }
}
