/*
 * Exposes one row of a detailed client statistics report as typed properties covering client,
 * classification, ERC, ERD, InfoBureau and matter columns, plus the count and fee columns. Every
 * property is an expression body over the attribute collection passed through the constructor to
 * BaseReportItem. Values are therefore read again on each access and reflect whatever that
 * collection holds at that moment.
 */
namespace OBVATO.Core.DataObjects
{
    using System;
    
    using OBVATO.Core.DataAccess;
    using OBVATO.Utilities.Extensions;

    public class ClientStatsDetailedItem : BaseReportItem
    {
        public ClientStatsDetailedItem(JCAttributeCollection attributes, Context context)
            : base(attributes, context)
        {
        }

        public int ClientId => Attributes[ClientStatsDetailedAttributes.ClientId].CastTo<int>();
        public string ClientName => Attributes[ClientStatsDetailedAttributes.ClientName].CastTo<string>();
        public string ClientNumber => Attributes[ClientStatsDetailedAttributes.ClientNumber].CastTo<string>();
        /// <summary>
        /// Typed DateTime? so a missing start can come back as null instead of a default date,
        /// unlike the int identifiers above.
        /// </summary>
        public DateTime? ClientStart => Attributes[ClientStatsDetailedAttributes.ClientStart].CastTo<DateTime?>();

        /// <summary>
        /// The collection key is ClientClassificationItemIds while the property name drops the Item
        /// part, so search for both names when tracing usages.
        /// </summary>
        public int[] ClientClassificationIds => Attributes[ClientStatsDetailedAttributes.ClientClassificationItemIds].CastTo<int[]>();

        public int ERCId => Attributes[ClientStatsDetailedAttributes.ERCId].CastTo<int>();
        public string ERCName => Attributes[ClientStatsDetailedAttributes.ERCName].CastTo<string>();

        public int ERDId => Attributes[ClientStatsDetailedAttributes.ERDId].CastTo<int>();
        public string ERDName => Attributes[ClientStatsDetailedAttributes.ERDName].CastTo<string>();

        public int InfoBureauId => Attributes[ClientStatsDetailedAttributes.InfoBureauId].CastTo<int>();
        public string InfoBureauIdentifiant => Attributes[ClientStatsDetailedAttributes.InfoBureauIdentifiant].CastTo<string>();

        public int MatterId => Attributes[ClientStatsDetailedAttributes.MatterId].CastTo<int>();
        public string MatterDescription => Attributes[ClientStatsDetailedAttributes.MatterDescription].CastTo<string>();
        public string MatterNumber => Attributes[ClientStatsDetailedAttributes.MatterNumber].CastTo<string>();
        public DateTime? MatterStart => Attributes[ClientStatsDetailedAttributes.MatterStart].CastTo<DateTime?>();
        public DateTime? MatterEnd => Attributes[ClientStatsDetailedAttributes.MatterEnd].CastTo<DateTime?>();

        /// <summary>
        /// These have the same names as NbrClient, NbrMatter and Fee on the aggregate item, but
        /// they are read through ClientStatsDetailedAttributes keys rather than the aggregate ones.
        /// </summary>
        public int NbrMatter => Attributes[ClientStatsDetailedAttributes.NbrMatter].CastTo<int>();
        public int NbrClient => Attributes[ClientStatsDetailedAttributes.NbrClient].CastTo<int>();
        public decimal Fee => Attributes[ClientStatsDetailedAttributes.Fee].CastTo<decimal>();
    }
}
