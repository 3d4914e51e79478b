using OBVATO.Core.ThirdParty.DataObjects;

namespace OBVATO.Consigno
{
    /// <summary>
    /// The kind of a signing order (ConsignoMetadata.OrderType).
    /// </summary>
    public static class ConsignoOrderType
    {
        /// <summary>
        /// A signing workflow created from a signing project.
        /// </summary>
        public const int Create = (int)IndexedRequestData.RequestMode.Create;
    }
}
