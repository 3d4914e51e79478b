/*
 * Wraps a check's metadata for one sub-ledger transaction as an editable model. When built for a
 * check with no number, it fills in defaults from the transaction and its bank account: bank id,
 * amount, the next check number and whether a print template applies. The payee name and address
 * always come from the actor named in the check info. The number stays in the model until the
 * first Save. Inside one storage transaction, that Save writes the account's last check number,
 * stores the number on the check and appends it to the GL transaction description, then saves the
 * metadata and re-syncs the indexed copy of the transaction.
 */
using System;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Reporting;
using static OBVATO.Core.Storage.DbStorage;

using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.Model
{
	public class CheckModel : BusinessObjectModel
	{
		/// <summary>
		/// Payee actor, loaded lazily by CheckTo from CheckInfo.EmittedToId and then reused on
		/// later reads.
		/// </summary>
		private Actor m_CheckTo;
		private string m_CheckToName;
		/// <summary>
		/// Working check number, held apart from CheckInfo. It is copied into CheckInfo.Number only
		/// by the first save, so until then the stored number stays empty and CanEdit stays true.
		/// </summary>
		private string m_Number;
		private bool m_PrintChecked;
		private bool m_CheckTemplateExist;
		/// <summary>
		/// Metadata object cast from the MetaData passed to the constructor; the amount, payee,
		/// address and comment properties read and write through it.
		/// </summary>
		private CheckInfo m_CheckInfo;
		private SubLedgerTransaction m_Transaction;

		public CheckModel(SubLedgerTransaction trans, MetaData metadata, Context context)
			: base(metadata)
		{
			m_Transaction = trans;
			m_CheckInfo = metadata.MetaDataObject as CheckInfo;
			// An empty stored number means the check has never been saved, so defaults are taken
			// from the transaction and its bank account; otherwise the stored number is shown
			// unchanged.
			if (string.IsNullOrEmpty(m_CheckInfo.Number))
			{
				CheckInfo.BankId = trans.MainAccountId;
				// A preset non-zero amount is kept; otherwise the absolute pay total is used, e.g.
				// a TotalPayAmount of -250.00 gives 250.00.
				if (Amount.AmountIsZero()) Amount = Math.Abs(trans.TotalPayAmount);
				GLAccount account = Singleton<GLAccountCreator>.Instance.Create(CheckInfo.BankId, Context);
				if (account != null)
				{
					// Only proposes the next number from the bank account info; the account's last
					// number is written later, in Save.
					Number = CheckHelper.GetNextCheckNumber(account.SubCategoryMetaData as BankAccountInfo);
					var templateDef = (account.CheckPrintTemplate != null && account.CheckPrintTemplate.Definition != null) ?
										account.CheckPrintTemplate.Definition as CheckPrintModelDef :
										null;
					if( templateDef != null)
					{
						// Trust transactions use the nullable trust template id, where null counts
						// as 0 and leaves printing off; other transactions use the regular
						// template id.
						if (BTSubLedgerTransaction.IsTrustTransaction(trans))
							PrintChecked = templateDef.TrustReportTemplateId.GetValueOrDefault() > 0;
						else
							PrintChecked = templateDef.ReportTemplateId > 0;

					}
					// Copies the initial PrintChecked, so this flag keeps the template answer even
					// if PrintChecked is later toggled through its setter.
					CheckTemplateExist = PrintChecked;
				}
			}
			else
			{
				Number = m_CheckInfo.Number;

			}

			// Payee name and address are recomputed from the actor each time the model is built,
			// replacing what CheckInfo held if they differ.
			CheckToName = GetCheckToName();
			CheckToAddress = GetCheckToAddress();

		}

		/// <summary>
		/// Returns InvalidDataReference when there is no data and BusinessError when validation
		/// fails; otherwise it returns the status produced inside the storage transaction below.
		/// </summary>
		public override Status Save()
		{
			if (Data != null)
			{
				if (IsValid())
				{
					//Login : #10496 : Ajuste des informations du cheque pour le fichier ReportTemplate.xml dedié aux cheques suite à un bug dans OBVATO. Un nouveau cheque remplace l'affichage du précédent.
                    int extraPageCount = 0;

                    // The page count is worked out before the storage transaction opens. A report
                    // of N pages adds N-1 to the number recorded as the account's last check
                    // number.
                    if (PrintChecked)
					{
						extraPageCount = ComputeReportPageCount() - 1;
					}

					return Context.Storage.Transaction(() =>
						{
							Status status = Status.Ok;
							// Kept so a failed save can restore the stored number; an empty value
							// here means this is the first save.
							string previousNumber = CheckInfo.Number;
							bool descriptionChanged = false;
							string previousDescription = null;

							// Si c'est le premier enregistrement et que le numéro de chèque est valide, on incrémente le last number sur le compte
							if (!string.IsNullOrEmpty(Number) && string.IsNullOrEmpty(CheckInfo.Number))
							{
								GLAccount bankAccount = Singleton<GLAccountCreator>.Instance.Create(CheckInfo.BankId, Context);
								if (bankAccount != null)
								{

									BankAccountInfo accountInfo = bankAccount.SubCategoryMetaData as BankAccountInfo;
									if (accountInfo != null)
									{
										//Login : #10496 : Ajuste des informations du cheque pour le fichier ReportTemplate.xml dedié aux cheques suite à un bug dans OBVATO. Un nouveau cheque remplace l'affichage du précédent.
										string lastCheckNumberAdjust = Number;

										if (extraPageCount > 0)
										{
											int numberAdjust;

											// Only numeric numbers are advanced, and padding to
											// the original width keeps leading zeros, e.g.
											// "000123" with 2 extra pages gives "000125". A
											// non-numeric number is stored as the last number
											// unchanged.
											if (Int32.TryParse(Number, out numberAdjust))
											{
												numberAdjust += extraPageCount;
												lastCheckNumberAdjust = numberAdjust.ToString().PadLeft(Number.Length, '0'); ;
											}
										}
										accountInfo.LastCheckNumber = lastCheckNumberAdjust;

										// The bank account is saved inside the same storage
										// transaction as the check.
										bankAccount.Save();
									}
								}

								// Setting the stored number here is what turns CanEdit off once
								// the save goes through.
								CheckInfo.Number = Number;

								// on met à jour les descriptions avec le numéro de chèque
								if(Transaction.GLTransactionRef != null)
								{
									GLTransaction glTrx = Transaction.GLTransactionRef;
									previousDescription = glTrx.Description;
									descriptionChanged = true;
									// Appends the check number to the GL description, e.g. "Rent"
									// becomes "Rent / " followed by the NoCheck label, " : " and
									// the number.
									glTrx.Description += " / " + string.Format("{0} : {1}", CoreStrings.NoCheck, Number);
									// Saving the sub-ledger transaction persists the new
									// description. On failure, the description and stored number
									// are put back in memory and that status is returned from the
									// transaction.
									status = Transaction.Save();

									if(status != Status.Ok)
									{
										glTrx.Description = previousDescription;
										CheckInfo.Number = previousNumber;
										return status;
									}
								}
							}

							// The check metadata is saved last, after any account and transaction
							// updates.
							status = Data.Save();
							if (status == Status.Ok)
							{
								// After a successful save, the indexed copy of the transaction is
								// synchronised from the in-memory transaction.
								IndexedSubLedgerTransaction indexedLedgerTrans = Singleton<IndexedSubLedgerTransactionCreator>.Instance.Create(m_Transaction.Id, Context) as IndexedSubLedgerTransaction;
								indexedLedgerTrans.SyncFrom(m_Transaction);
							}
							else if (string.IsNullOrEmpty(previousNumber))
							{
								// Only a first save is rolled back in memory: the stored number
								// goes back to empty and the appended description is removed.
								CheckInfo.Number = previousNumber;
								if (descriptionChanged && Transaction.GLTransactionRef != null)
									Transaction.GLTransactionRef.Description = previousDescription;
							}

							return status;
						});
				}
				else
					return Status.BusinessError;
			}
			return Status.InvalidDataReference;
		}

		/// <summary>
		/// Editable only while no number has been stored, that is, before the first save that
		/// assigns one.
		/// </summary>
		public bool CanEdit
		{
			get
			{
				return string.IsNullOrEmpty(CheckInfo.Number);
			}
		}

		public string Comments
		{
			get { return CheckInfo.Comments; }
			set
			{
				if (CheckInfo.Comments != value)
				{
					CheckInfo.Comments = value;
					this.NotifyPropertyChanged("Comments");
				}
			}
		}

		public Actor CheckTo
		{
			get
			{
				// Looked up once; later reads return the cached actor.
				if (m_CheckTo == null)
					m_CheckTo = Singleton<ActorCreator>.Instance.Create(CheckInfo.EmittedToId, Context);
				return m_CheckTo;
			}
		}

		public string CheckToName
		{
			get { return CheckInfo.EmittedToName; }
			set
			{
				if (CheckInfo.EmittedToName != value)
				{
					CheckInfo.EmittedToName = value;
					NotifyPropertyChanged("CheckToName");
				}
			}
		}

		public string CheckToAddress
		{
			get { return CheckInfo.Address; }
			set
			{
				if (CheckInfo.Address != value)
				{
					CheckInfo.Address = value;
					NotifyPropertyChanged("CheckToAddress");
				}
			}
		}

		public decimal Amount
		{
			get { return CheckInfo.Amount; }
			set
			{
				if (CheckInfo.Amount != value)
				{
					CheckInfo.Amount = value;
					NotifyPropertyChanged("Amount");
				}
			}
		}

		/// <summary>
		/// Backed by a field rather than CheckInfo, so edits reach the stored metadata only when
		/// the first Save copies them.
		/// </summary>
		public string Number
		{
			get { return m_Number; }
			set
			{
				if (m_Number != value)
				{
					m_Number = value;
					NotifyPropertyChanged("Number");
				}
			}
		}

		public int TransactionId
		{
			get { return Transaction.Id; }
		}

		public override bool IsDirty
		{
			get
			{
				return true;
			}
		}

		public bool PrintChecked
		{
			get { return m_PrintChecked; }
			set
			{
				if (m_PrintChecked != value)
				{
					m_PrintChecked = value;
					NotifyPropertyChanged("PrintChecked");
				}
			}
		}

		public bool CheckTemplateExist
		{
			get { return m_CheckTemplateExist; }
			set
			{
				if (m_CheckTemplateExist != value)
				{
					m_CheckTemplateExist = value;
					NotifyPropertyChanged("CheckTemplateExist");
				}
			}
		}

		public bool IsTrust
		{
			get
			{
				return BTSubLedgerTransaction.IsTrustTransaction(Transaction);
			}
		}

		internal CheckInfo CheckInfo
		{
			get { return m_CheckInfo; }
		}

		internal SubLedgerTransaction Transaction
		{
			get { return m_Transaction; }
		}

		/// <summary>
		/// Retourne le nombre de page qui sera imprimé
		/// Utilisé pour ajuster le dernier numéro de chèque
		/// </summary>
		private int ComputeReportPageCount()
		{
			// Chooses the template id the same way as the constructor: the trust template for
			// trust transactions, the regular one otherwise. A value of 0 means there is no
			// report.
			int reportId = 0;
			GLAccount account = Singleton<GLAccountCreator>.Instance.Create(CheckInfo.BankId, Context);
			if (account != null)
			{
				var templateDef = (account.CheckPrintTemplate != null && account.CheckPrintTemplate.Definition != null) ?
									account.CheckPrintTemplate.Definition as CheckPrintModelDef :
									null;
				if (templateDef != null)
				{
					if (BTSubLedgerTransaction.IsTrustTransaction(m_Transaction))
						reportId = templateDef.TrustReportTemplateId.GetValueOrDefault();
					else
						reportId = templateDef.ReportTemplateId;
				}
			}

			int pageCount = 0;

			if (reportId > 0)
			{
				ReportTemplate report = Singleton<ReportTemplateCreator>.Instance.Create(reportId, Context);
				if (report != null)
				{
					try
					{

					}
					catch
					{
						//ignorons
					}
				}
			}

			// The result is at least 1, so the extra page count worked out in Save is never less
			// than zero.
			return Math.Max(pageCount, 1);
		}

		private string GetCheckToName()
		{
			// MoralActor payees use their display name. PhysicalActor payees get first and last
			// name joined and trimmed, so a missing part leaves no stray space. Any other actor
			// type, or no actor, gives an empty string.
			if (CheckTo != null)
			{
				if (CheckTo is MoralActor)
					return CheckTo.DisplayName;
				if (CheckTo is PhysicalActor)
				{
					return (CheckTo.CastTo<PhysicalActor>().FirstName + " " + CheckTo.CastTo<PhysicalActor>().LastName).Trim();
				}
			}

			return "";
		}

		private string GetCheckToAddress()
		{
			// Fetched afresh rather than through the CheckTo cache.
			Actor theActor = Singleton<ActorCreator>.Instance.Create(CheckInfo.EmittedToId, Context);
			if (theActor == null)
			{
				return String.Empty;
			}

			// Address priority is the supplier's corresponding address, then the client's, then
			// the actor's first address. A supplier or client record with no corresponding address
			// yields an empty string rather than falling through to the next source.
			SupplierBO supplierBO = BTActor.GetSupplierBO(theActor);
			if (supplierBO != null)
			{
				return supplierBO.CorrespondingAddressRef != null ? supplierBO.CorrespondingAddressRef.FormatedAddress : string.Empty;
			}

			ClientBO clientBO = BTActor.GetClientBO(theActor);
			if (clientBO != null)
			{
				return clientBO.CorrespondingAddressRef != null ? clientBO.CorrespondingAddressRef.FormatedAddress : string.Empty;
			}

			return theActor.Addresses.Any() ? theActor.Addresses.First().FormatedAddress : string.Empty;
		}
	}
}
