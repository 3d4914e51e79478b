using System.ComponentModel.DataAnnotations;
using OBVATO.Core.DataObjects;
using OBVATO.FileSharing.Client;
using OBVATO.Utilities.DataSource;
using System.ServiceModel;
using OBVATO.Utilities.Common;
using OBVATO.ImportExport;
namespace OBVATO.FileSharing.WebEntity
{
    /// <summary>
    /// Maps business object ids to file sharing public keys.
    /// </summary>
    public class FileSharingMapping : BusinessObjectIdMapper
    {
        /// <summary>
        /// Every mapping stored through this class is keyed under this system name, so changing it
        /// stops lookups from finding mappings saved under the old name.
        /// </summary>
        private const string c_MappingSystem = "FileSharingPublicKey";
        /// <summary>
        /// Creates a new entry
        /// </summary>
        /// <param name="context"></param>
        public FileSharingMapping(Context context) : base(context, c_MappingSystem)
        {
        }
    }
}
