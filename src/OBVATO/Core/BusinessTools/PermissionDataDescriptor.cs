using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// A permission on data: the feature is a class id, and the classes derived from it
    /// (DerivedClassIds) take its permissions.
    /// </summary>
    public class PermissionDataDescriptor : PermissionDescriptor
    {
        public PermissionDataDescriptor(int featureId, IEnumerable<int> derivedClassIds)
            : base(featureId)
        {
            DerivedClassIds = derivedClassIds?.ToList() ?? new List<int>();
        }

        public IEnumerable<int> DerivedClassIds { get; private set; }
    }
}
