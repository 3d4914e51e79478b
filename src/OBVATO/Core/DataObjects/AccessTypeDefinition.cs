using System.Collections.Generic;
using OBVATO.Core.Licensing.MetaData;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// What an access type (a kind of user licence) allows, as the licence server gives it in
    /// JSON: the actions allowed on each system feature, and the restrictions that apply.
    /// </summary>
    public class AccessTypeDefinition
    {
        public List<Permission> Permissions { get; set; }

        public List<RestrictionMetaData> Restrictions { get; set; }

        /// <summary>
        /// The actions (ids) allowed on a system feature.
        /// </summary>
        public class Permission
        {
            public int FeatureSystemId { get; set; }

            public List<int> AllowedActionIds { get; set; }
        }
    }
}
