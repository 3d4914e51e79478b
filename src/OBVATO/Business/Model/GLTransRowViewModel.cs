/*
 * Display row for one ledger transaction. The constructor copies the id, description, number,
 * reference, date and type from a GLTransaction, showing the type as its enum description text.
 * The account, amount, source, client, matter, office and group properties stay at their defaults
 * until the caller sets them.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Licensing;
using OBVATO.Utilities.Extensions;
using System;
using OBVATO.Web.CoreContext;

namespace OBVATO.Business.Model
{
    public class GLTransRowViewModel
    {
        public GLTransRowViewModel(GLTransaction data)
        {
            LoadData(data);

        }

        #region Methods
        /// <summary>
        /// Data must be non-null, since every field is read from it directly.
        /// </summary>
        private void  LoadData(GLTransaction data)
        {

            Id = data.Id;
            Description = data.Description;
            Number = data.Number;
            Ref = data.Reference;

            // Reading Value assumes a date is present; a nullable date with no value throws
            // InvalidOperationException here.
            TransDate = data.TransDate.Value;
            // Stores display text rather than the enum, so the row cannot be filtered by enum
            // value afterwards.
            TransType = data.TransType.GetEnumDescription();
            

        }
        #endregion

        #region Properties


        public int Id { get; set; }

        public string Description { get; set; }

        public string Number { get; set; }

        public string Ref { get; set; }

        public string TransType { get; set; }

        public DateTime TransDate { get; set; }

        public string AccountName { get; set; }
        public string AccountNumber { get; set; }

        public decimal Debit { get; set; }
        public decimal Credit { get; set; }

        /// <summary>
        /// Montant signé avec devise de consolidation
        /// </summary>
        public decimal Normalized { get; set; }

        public int SrcTransId { get; set; }

        public string SrcNumber { get; set; }

        public string ClientNumber { get; set; }

        public string ClientName { get; set; }

        public string MatterNumber { get; set; }
        public string MatterDescription { get; set; }

        public string Office { get; set; }

        public string Group { get; set; }

       	public decimal TotalTransAmount { get; set; }

		public int ClientId { get; set; }

		public int MatterId { get; set; }

		#endregion
	}
}
