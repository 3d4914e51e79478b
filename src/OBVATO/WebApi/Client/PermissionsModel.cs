/*
 * Data holder listing permissions per feature id, each as a map from int keys to bool flags.
 */
using System.Collections.Generic;

namespace OBVATO.WebApi.Client
{
    public class PermissionsModel
    {
        public PermissionAccesses[] Permissions { get; set; }
    }

    public class PermissionAccesses
    {
        public int FeatureId { get; set; }
        public Dictionary<int, bool> Accesses { get; set; }
    }
}
