/*
 * Flattens an external mandate into one report row. The constructor looks up cached matter infos
 * and a cached supplier actor, and reads the supplier number from the supplier business object. It
 * loads a representative only when one is set, then copies the mandate's reference, description
 * and dates. The public Matter and Supplier properties read through the private objects on each
 * access, and DaysActive is computed from the two mandate dates.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Attributes;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Reporting
{
    public class RpExternalMandate
    {
        /// <summary>
        /// Every Matter-prefixed getter below reads through this object on each call rather than
        /// holding its own copy of the value.
        /// </summary>
        private RpMatterInfos Matter { get; set; }
        public int MatterMatterId
        {
            get
            {
                return Matter.MatterId;
            }
        }
        public string MatterMatterNumber
        {
            get
            {
                return Matter.MatterNumber;
            }
        }
        public DateTime? MatterOpenDate
        {
            get
            {
                return Matter.OpenDate;
            }
        }
        public DateTime? MatterEndDate
        {
            get
            {
                return Matter.EndDate;
            }
        }
        public int MatterClientId
        {
            get
            {
                return Matter.ClientId;
            }
        }
        public string MatterClientName
        {
            get
            {
                return Matter.ClientName;
            }
        }
        public string MatterClientNumber
        {
            get
            {
                return Matter.ClientNumber;
            }
        }
        public string MatterClientPhone
        {
            get
            {
                return Matter.ClientPhone;
            }
        }
        public int MatterERDId
        {
            get
            {
                return Matter.ERDId;
            }
        }
        public string MatterERDName
        {
            get
            {
                return Matter.ERDName;
            }
        }
        public int MatterERCId
        {
            get
            {
                return Matter.ERCId;
            }
        }
        public string MatterERCName
        {
            get
            {
                return Matter.ERCName;
            }
        }
        public string MatterMatterDescription
        {
            get
            {
                return Matter.MatterDescription;
            }
        }
        public string MatterMatterType
        {
            get
            {
                return Matter.MatterType;
            }
        }
        public string MatterPriceMode
        {
            get
            {
                return Matter.PriceMode;
            }
        }
        public int MatterPriceModeSystemId
        {
            get
            {
                return Matter.PriceModeSystemId;
            }
        }
        public decimal MatterFlatRateAmount
        {
            get
            {
                return Matter.FlatRateAmount;
            }
        }
        public string MatterMatterState
        {
            get
            {
                return Matter.MatterState;
            }
        }
        public int MatterInfoBureauId
        {
            get
            {
                return Matter.InfoBureauId;
            }
        }
        public string MatterInfoBureauIdentifiant
        {
            get
            {
                return Matter.InfoBureauIdentifiant;
            }
        }


        /// <summary>
        /// Supplier-prefixed getters read through this actor. Unlike the representative, it is
        /// loaded unconditionally.
        /// </summary>
        private RpActor Supplier { get; set; }
        public int SupplierId
        {
            get
            {
                return Supplier.Id;
            }
        }
        public string SupplierFullName
        {
            get
            {
                return Supplier.FullName;
            }
        }

        /// <summary>
        /// Stays null when no supplier business object is found.
        /// </summary>
        public string SupplierNumber { get; set; }
        /// <summary>
        /// Null when the mandate has no positive representative id. RepId and RepFullName then
        /// return 0 and an empty string.
        /// </summary>
        private RpActor Represent { get; set; }
        public int RepId
        {
            get
            {
                return Represent != null ? Represent.Id : 0;
            }
        }
        public string RepFullName
        {
            get
            {
                return Represent != null ? Represent.FullName : "";
            }
        }

        public string ReferenceNumber { get; set; }
        public string Description { get; set; }
        public DateTime? MandateStart { get; set; }
        public DateTime? MandateEnd { get; set; }
        public double DaysActive
        {
            get
            {
                if (MandateStart.HasValue && MandateEnd.HasValue)
                {
                    // Both dates are cut to midnight before subtracting, so times of day are
                    // ignored. A start late one evening and an end early two days later give 2,
                    // not a fraction. An end before the start gives a negative count.
                    return (MandateEnd.Value.Date - MandateStart.Value.Date).TotalDays;
                }
                // Either date missing yields 0, the same result as a mandate that starts and ends
                // on the same day.
                return 0;
            }
        }

        public RpExternalMandate(ExternalMandate mandate)
        {
            // Matter infos and actors come from the cache-backed factories, in the mandate's own
            // context.
            Matter = RpMatterInfos.CreateWithCache(mandate.MatterId, mandate.Context);
            Supplier = RpActor.CreateWithCache(mandate.SupplierId, mandate.Context);
            var bo = BTActor.GetSupplierBO(mandate.SupplierId, mandate.Context, false);
            if (bo != null)
                SupplierNumber = bo.Number;

            // Only a positive RepresentativeId loads a representative. The value is cast to int
            // for the factory.
            if (mandate.RepresentativeId > 0)
                Represent = RpActor.CreateWithCache((int)mandate.RepresentativeId, mandate.Context);
            ReferenceNumber = mandate.ReferenceNumber;
            Description = mandate.Description;
            MandateStart = mandate.Start;
            MandateEnd = mandate.End;
        }

    }
}
