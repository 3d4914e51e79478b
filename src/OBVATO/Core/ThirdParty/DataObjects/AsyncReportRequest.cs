/*
 * Adds no members to ThirdPartyData; each constructor forwards its arguments, with an optional
 * context, to the base.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    public class AsyncReportRequest : ThirdPartyData
    {
        /// <summary>
        /// Passes internal id 0 through the id constructor.
        /// </summary>
        public AsyncReportRequest(Context context = null) : this(0, context) { }
        public AsyncReportRequest(int internalId, Context context = null) : base(internalId, context) { }
        public AsyncReportRequest(JCAttributeCollection attributes, Context context = null) : base(attributes, context) { }
    }
}
