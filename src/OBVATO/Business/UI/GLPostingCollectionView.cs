using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Input;
using OBVATO.Core.Filter;
using OBVATO.Classes;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Business.Model;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Collection d'items (Affectations) de transaction au Grand Livre
	/// </summary>
	public class GLPostingCollectionView : BusinessObjectCollectionView
	{
		private bool m_AutoBalanceNewPosting;
		GLTransaction m_Transaction;
		private int? m_DefaultBurreauId;
		private ICommand m_SearchCompteGrandLivreCommand;
		private ICommand m_ListCompteGrandLivreCommand;
		private ICommand m_EditGLAccountCommand;

		/// <summary>
		/// Constructeur d'une collection d'item d'affectation de transaction
		/// </summary>
		/// <param name="postings">Liste d'affectation</param>
		/// <param name="transaction">Transaction associé aux affectations</param>
		/// <param name="autoBalance">Indique si on doit automatiquement ajuster le montant par défaut d'apres le total (Débit total - Crédit total)</param>
		/// <param name="context">Context de travail</param>
		/// <param name="containerManager">Gestionnaire de container</param>
		public GLPostingCollectionView(PostingCollectionModel postings, TransactionModel transaction, bool autoBalance, Context context = null, JCContainerManager containerManager = null)
			: base(postings, context, containerManager)
		{
			AutoBalanceNewPosting = autoBalance;
			m_Transaction = transaction.GetTransaction();
			// An entry is always shown with at least one posting line; together with
			// ExecuteRemoveItem this keeps the count at one or more.
			if (postings.Count == 0) {
				postings.Add(new PostingCollectionItemModel(new GLPosting(Context) { TransactionRef=m_Transaction}));
			}
		}

		/// <summary>
		/// Total des crédits (en $)
		/// </summary>
		public decimal CreditAmount
		{
			get
			{
				return Postings.GetCreditAmount();
			}
		}

		/// <summary>
		/// Total des débits (en $)
		/// </summary>
		public decimal DebitAmount
		{
			get
			{
				return Postings.GetDebitAmount();
			}
		}

		/// <summary>
		/// Indique si on doit automatiquement ajuster le montant par défaut d'apres le total (Débit total - Crédit total)
		/// </summary>
		public bool AutoBalanceNewPosting
		{
			get
			{
				return m_AutoBalanceNewPosting;
			}
			set
			{
				if (m_AutoBalanceNewPosting != value) {
					m_AutoBalanceNewPosting = value;
					NotifyPropertyChanged("AutoBalanceNewPosting");
				}
			}
		}

		/// <summary>
		/// Indique si plusieurs bureaux sont référés par les affectations
		/// </summary>
		public bool HasMultiBureau
		{
			get
			{
				return Postings.HasMultiBureau;
			}
		}

		/// <summary>
		/// Bureau par défaut maintenu lors de l'ajout de nouvelles affectations
		/// </summary>
		public int? DefaultBurreauId
		{
			get
			{
				return m_DefaultBurreauId;
			}
			set
			{
				if (m_DefaultBurreauId != value) {
					m_DefaultBurreauId = value;
					NotifyPropertyChanged("DefaultBurreauId");
					// Only a positive bureau id is pushed down, and only onto postings whose
					// bureau is still 0, so values already chosen are kept.
					if ((value.GetValueOrDefault() > 0) && Postings != null && Postings.Any()) // Mise a jour du bureau sur affectations existantes si non défini
					{
						foreach (var item in Postings.ToList()) {
							if (item.InfoBureauId == 0)
								item.InfoBureauId = value.GetValueOrDefault();
						}
					}
				}
			}
		}

		protected override void ExecuteRemoveItem(object parameter)
		{ 
			// Une transaction doit avoir au moins une affectation
			if (Postings.Count() > 1)
				base.ExecuteRemoveItem(parameter);
		}

		protected override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			base.OnCollectionChanged(sender, e);
			if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Add)
			{
				NotifyPropertyChanged("CreditAmount");
				NotifyPropertyChanged("DebitAmount");
			}
		}

		protected override void ExecuteAddItem(object parameter)
		{
			GLPosting model = new GLPosting(Context) { TransactionRef = m_Transaction };
			if (AutoBalanceNewPosting) {
				// The new line offsets the current imbalance. With debits of 100 and credits of 40
				// the new line gets a credit of 60. With debits of 40 and credits of 100 it gets a
				// debit of 60. A balanced entry gets a debit of 0.
				decimal balance = DebitAmount - CreditAmount;
				if (balance > 0)
					model.Credit = balance;
				else
					model.Debit = -balance;
			}
			PostingCollectionItemModel item = new PostingCollectionItemModel(model);
			if (DefaultBurreauId.HasValue)
				item.InfoBureauId = DefaultBurreauId.Value;
			AddItem(item);
		}

		protected override void OnCollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
		{
			// Mise a jour des totaux
			if (e.PropertyName == "Debit" || e.PropertyName == "Credit") {
				NotifyPropertyChanged("CreditAmount");
				NotifyPropertyChanged("DebitAmount");
			}
			base.OnCollectionItemModified(sender, e);
		}

		protected override object GetId(object item)
		{ // L'identifiant d'une affectation doit correspondre a l'id de l'édition plutot qu'au compte de grand-livre (autorisé les multiples affectations par compte)
			var itemModel = item as PostingCollectionItemModel;
			if (itemModel != null)
				return itemModel.Id;
			return 0;
		}

		protected PostingCollectionModel Postings
		{
			get
			{
				return Collection as PostingCollectionModel;
			}
		}

		public ICommand SearchCompteGrandLivreCommand
		{
			get
			{
				if (m_SearchCompteGrandLivreCommand == null)
					m_SearchCompteGrandLivreCommand = new RelayCommand( x => { SetGLAccount(x as JCObjectDependancySelectionControl.CommandParameter);  } );
				return m_SearchCompteGrandLivreCommand;
			}
		}

		public ICommand ListCompteGrandLivreCommand
		{
			get
			{
				if (m_ListCompteGrandLivreCommand == null)
					m_ListCompteGrandLivreCommand = new RelayCommand(x => { SetGLAccount(x as JCObjectDependancySelectionControl.CommandParameter, false); });
				return m_ListCompteGrandLivreCommand;
			}
		}

		private void SetGLAccount(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
		{
			string searchString = param.SearchString;
			PostingCollectionItemModel itemModel = param.Data as PostingCollectionItemModel;
			if (itemModel == null)
				return;

			// With an empty search string, the search command does nothing. The list command still
			// looks up an account, so the list can open.
			if (!string.IsNullOrEmpty(searchString) || !removeRefOnEmpty)
			{
				GLAccount account = LedgerHelper.LookForSimilarGLAccountNumber(Context, searchString);
				// The lookup does not relink when it finds the account that is already linked.
				if (account != null && account.Id != itemModel.AccountId)
					itemModel.LinkToNewAccount(account);
			}
		}

		public ICommand EditGLAccountCommand
		{
			get
			{
				if (m_EditGLAccountCommand == null)
					m_EditGLAccountCommand = new RelayCommand(x => { EditGLAccount(x); });
				return m_EditGLAccountCommand;
			}
		}

		private void EditGLAccount(object param)
		{
			if (param != null && param is int)
			{
				LedgerHelper.EditGLAccount((int)param, Context);
			}
		}
	}
}
