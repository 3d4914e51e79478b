using System;
using System.Linq;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The matter that stands for a client (matter type system id 23, one for each client, never billed): the client is its intervenor in the Client role, and its number is the client number.
    /// </summary>
    public class ClientMatter : Matter
    {
        public ClientMatter(Context context = null) : base(context)
        {
        }

        public ClientMatter(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ClientMatter(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// The client record (ClientBO) of the client of the matter (null when none).
        /// </summary>
        public ClientBO ClientRef
        {
            get { return GetClientMetaData(); }
        }
    }
}
