using System;
using System.Linq;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A matter of the development type (matter type system id 12): a plain matter kept under its own class, so its number expression and permissions are its own.
    /// </summary>
    public class DevMatter : Matter
    {
        public DevMatter(Context context = null) : base(context)
        {
        }

        public DevMatter(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public DevMatter(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }
    }
}
