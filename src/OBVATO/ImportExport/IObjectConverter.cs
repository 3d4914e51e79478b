using OBVATO.Core.DataObjects;
using OBVATO.DataContracts;

namespace OBVATO.ImportExport
{
    /// <summary>
    /// Untyped converter between a data contract and a business object, as ConvertHelpers uses it.
    /// </summary>
    public interface IObjectConverter
    {
        /// <summary>
        /// Data contract to business object (loaded or created under the parent).
        /// </summary>
        BusinessObject Convert(IDCObject dataContract, BusinessObject parent);

        /// <summary>
        /// Business object to data contract.
        /// </summary>
        IDCObject Convert(BusinessObject businessObject);
    }
}
