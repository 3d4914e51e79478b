using OBVATO.Core.Data;
using System;

namespace OBVATO.Reporting.Data
{
    /// <summary>
    /// Every Matter and Actor property forwards to an internal object, so reading one before Matter
    /// or Actor is assigned throws a null reference exception.
    /// </summary>
    public class RpRDD
    {
        /// <summary>
        /// Assigned only from inside this assembly; outside callers can read the flattened values
        /// but cannot set the source.
        /// </summary>
        internal RpMatterInfos Matter { get; set; }
        //Matter:
        public int MatterMatterId => Matter.MatterId;

        public string MatterMatterNumber => Matter.MatterNumber;
        public DateTime? MatterOpenDate => Matter.OpenDate;

        public DateTime? MatterEndDate => Matter.EndDate;

        public int MatterClientId => Matter.ClientId;

        public string MatterClientName => Matter.ClientName;

        public string MatterClientNumber => Matter.ClientNumber;

        public string MatterClientPhone => Matter.ClientPhone;

        public int MatterERDId => Matter.ERDId;

        public string MatterERDName => Matter.ERDName;

        public int MatterERCId => Matter.ERCId;

        public string MatterERCName => Matter.ERCName;

        public string MatterMatterDescription => Matter.MatterDescription;

        public string MatterMatterType => Matter.MatterType;

        public string MatterPriceMode => Matter.PriceMode;

        public int MatterPriceModeSystemId => Matter.PriceModeSystemId;

        public decimal MatterFlatRateAmount => Matter.FlatRateAmount;

        public string MatterMatterState => Matter.MatterState;

        public int MatterInfoBureauId => Matter.InfoBureauId;

        public string MatterInfoBureauIdentifiant => Matter.InfoBureauIdentifiant;

        //Actor:
        internal RpActor Actor { get; set; }

        /// <summary>
        /// Actor fields are valid only once Actor is set.
        /// </summary>
        public int ActorId => Actor.Id;

        public string ActorFullName => Actor.FullName;

        public string ActorInitial => Actor.Initial;

        /// <summary>
        /// Le pourcentage du RDD. Respecte le format 1.XXXX, 1.5
        /// </summary>
        public decimal Percent { get; set; }

        /// <summary>
        /// La date de début pour le RDD. Respecte le format 2021-07-31 01:15:00.000
        /// </summary>
        public DateTime? Start { get; set; }

        /// <summary>
        /// La date de fin pour le RDD. Respecte le format 2021-07-31 01:15:00.000
        /// </summary>
        public DateTime? End { get; set; }

        /// <summary>
        /// Si le RDD cible le client ou pas.
        /// </summary>
        public bool CibleClient { get; set; }

        /// <summary>
        /// The names of the referral sheet: the matter's client, the referrer, and what the
        /// referral targets (the client, or the matter itself).
        /// </summary>
        public string Client => Matter?.ClientName;

        public string GetReferrerString()
        {
            return Actor?.FullName ?? string.Empty;
        }

        public string TargetDisplay => CibleClient ? OBVATO.Business.Model.ColumnStrings.Col_Client : OBVATO.Business.Model.ColumnStrings.Col_Matter;
    }
}
