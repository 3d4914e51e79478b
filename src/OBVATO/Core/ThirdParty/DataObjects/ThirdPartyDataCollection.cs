using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.ThirdParty.DataAccess;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// A list of requests; each row is built as its own type by ThirdPartyDataCreator.
    /// </summary>
    public class ThirdPartyDataCollection : BusinessObjectCollection<ThirdPartyData>
    {
        public ThirdPartyDataCollection(Context context = null)
            : base(context)
        {
        }

        protected override IBusinessObjectCreator<ThirdPartyData> InstanceCreator
        {
            get { return ThirdPartyDataCreator.Instance; }
        }

        /// <summary>
        /// A request list has no owner to give its new requests.
        /// </summary>
        protected override void InitializeInstance(ThirdPartyData instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAThirdPartyData(Context.Storage);
        }
    }
}
