/*
 * Provides a read-only list model of InfoBureau records. Each item exposes display fields such as
 * the identifier, actor name, formatted address and city, and the collection converts between
 * items and the records they wrap.
 */
using OBVATO.Utilities;
using OBVATO.Core;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    public class InfoSuccursaleCollectionItemModel : BusinessObjectModel
    {
        private InfoBureau m_Succursale = null;

        public InfoSuccursaleCollectionItemModel(InfoBureau succursale) : base(succursale) { }

        public string Identifiant => Succursale.Identifiant;

        /// <summary>
        /// Empty when there is no address or the address is expired, since a null IsExpired does
        /// not compare equal to false.
        /// </summary>
        public string AddressFormated => Succursale.AddressRef?.IsExpired == false ? Succursale.AddressRef.FormatedAddress : string.Empty;

        public int ActorId => Succursale.ActorId;

        public string ActorName => Succursale.ActorRef != null ? Succursale.ActorRef.DisplayName : string.Empty;

        /// <summary>
        /// City is read only from a NorthAmericanAddress; any other address type, or no address,
        /// yields an empty string.
        /// </summary>
        public string City => Succursale.AddressRef != null && Succursale.AddressRef is NorthAmericanAddress ? ((NorthAmericanAddress)Succursale.AddressRef).City : string.Empty;

        internal InfoBureau Succursale
        {
            get
            {
                if (m_Succursale == null)
                {
                    m_Succursale = Data as InfoBureau;
                }
                return m_Succursale;
            }
        }
    }


    public class InfoSuccursaleCollectionModel : BusinessObjectCollectionModel<InfoSuccursaleCollectionItemModel, InfoBureau>
    {
        /// <summary>
        /// CreateItem and GetSourceItem below form the two-way mapping between an InfoBureau and
        /// its item model.
        /// </summary>
        public InfoSuccursaleCollectionModel(InfoBureauCollection succursales) : base(succursales)
        {
            InitializeCollection();
        }

        protected override InfoSuccursaleCollectionItemModel CreateItem(InfoBureau sourceItem)
        {
            return new InfoSuccursaleCollectionItemModel(sourceItem);
        }

        protected override InfoBureau GetSourceItem(InfoSuccursaleCollectionItemModel item)
        {
            return item.Succursale;
        }

        public override string Name => ModelStrings.InfoSuccursaleCollectionModelName;
    }
}
