/*
 * Exposes one row of an account aging report as typed, read-only properties over an attribute
 * collection given at construction. Every property, and GetAgingByAttribute, looks up a key of
 * AccountAgingReportAttributes in the inherited Attributes collection and converts the stored
 * value with CastTo each time it is read. Nothing is cached, and the class declares no fields of
 * its own. There are no setters, so every value comes from whoever builds the collection.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Providers.TaskQueue;

namespace OBVATO.Core.DataObjects
{
    public class AccountAgingReportItem : BaseReportItem
    {
        /// <summary>
        /// Passes both arguments straight to BaseReportItem and adds no checks, so the collection
        /// must carry every key the properties below read.
        /// </summary>
        public AccountAgingReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context) {}

        /// <summary>
        /// Reads any attribute by key and converts it to decimal, so a caller can pick a column at
        /// run time, for example by looping over Aging_0 to Aging_9, instead of naming each
        /// property. The key is not limited to amount columns, so passing a text or date key leaves
        /// the outcome to CastTo.
        /// </summary>
        public decimal GetAgingByAttribute(AccountAgingReportAttributes attribute)
        {
            return Attributes[attribute].CastTo<decimal>();
        }

        /// <summary>
        /// Identifier columns are read as int with no nullable form, so the stored value must be
        /// something CastTo can turn into an int.
        /// </summary>
        public int ClientId
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.ClientId].CastTo<int>();
            }
        }

        public string ClientName
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.ClientName].CastTo<string>();
            }
        }

        public string ClientNumber
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.ClientNumber].CastTo<string>();
            }
        }

        /// <summary>
        /// ERCId and ERCName, like ERDId and ERDName below, are an id and name pair read from
        /// separate keys, and nothing here checks that the two agree.
        /// </summary>
        public int ERCId
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.ERCId].CastTo<int>();
            }
        }

        public string ERCName
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.ERCName].CastTo<string>();
            }
        }
        public int ERDId
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.ERDId].CastTo<int>();
            }
        }

        public string ERDName
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.ERDName].CastTo<string>();
            }
        }
        public int InfoBureauId
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.InfoBureauId].CastTo<int>();
            }
        }

        public string InfoBureauIdentifiant
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.InfoBureauIdentifiant].CastTo<string>();
            }
        }

        public int MatterId
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.MatterId].CastTo<int>();
            }
        }

        public string MatterDescription
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.MatterDescription].CastTo<string>();
            }
        }

        public string MatterNumber
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.MatterNumber].CastTo<string>();
            }
        }

        public string Facturation
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.Facturation].CastTo<string>();
            }
        }

        /// <summary>
        /// Aging_0 through Aging_9 are ten amounts, each read from its own key with the same
        /// pattern. Adding a column means adding a key to AccountAgingReportAttributes and a
        /// matching property.
        /// </summary>
        public decimal Aging_0
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.Aging_0].CastTo<decimal>();
            }
        }

        public decimal Aging_1
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.Aging_1].CastTo<decimal>();
            }
        }

        public decimal Aging_2
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.Aging_2].CastTo<decimal>();
            }
        }

        public decimal Aging_3
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.Aging_3].CastTo<decimal>();
            }
        }

        public decimal Aging_4
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.Aging_4].CastTo<decimal>();
            }
        }

        public decimal Aging_5
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.Aging_5].CastTo<decimal>();
            }
        }
        public decimal Aging_6
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.Aging_6].CastTo<decimal>();
            }
        }

        public decimal Aging_7
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.Aging_7].CastTo<decimal>();
            }
        }

        public decimal Aging_8
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.Aging_8].CastTo<decimal>();
            }
        }

        public decimal Aging_9
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.Aging_9].CastTo<decimal>();
            }
        }

        /// <summary>
        /// AgingTotal is read from its own attribute rather than summed from Aging_0 to Aging_9, so
        /// it shows whatever the source supplied, even if that differs from the sum.
        /// </summary>
        public decimal AgingTotal
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.AgingTotal].CastTo<decimal>();
            }
        }

        public decimal ProvBadDebt
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.ProvBadDebt].CastTo<decimal>();
            }
        }

        /// <summary>
        /// Unlike the amount and id properties, LastInvoice is nullable, so a row with no date can
        /// come back as null when CastTo yields one; LastPayment below works the same way.
        /// </summary>
        public DateTime? LastInvoice
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.LastInvoice].CastTo<DateTime?>();
            }
        }

        public DateTime? LastPayment
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.LastPayment].CastTo<DateTime?>();
            }
        }

        public bool HasOpenCollection
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.HasOpenCollection].CastTo<bool>();
            }
        }

        /// <summary>
        /// TransactionId, PayerId and PayerName are read like the client columns, and the class
        /// does not relate them to ClientId or MatterId.
        /// </summary>
        public int TransactionId
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.TransactionId].CastTo<int>();
            }
        }

        public int PayerId
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.PayerId].CastTo<int>();
            }
        }

        public string PayerName
        {
            get
            {
                return Attributes[AccountAgingReportAttributes.PayerName].CastTo<string>();
            }
        }
    }
}
