/*
 * Backs the editable grid of posting rows in a transaction template. It wraps a
 * PostingTemplateCollectionModel, adds rows as PostingTemplateCollectionItemModel over new
 * GLPostingMetaData, and exposes credit and debit totals. The totals are re-announced when a row
 * is removed or when a row's Debit or Credit changes. Two commands set a row's account from a
 * search string through LedgerHelper.LookForSimilarGLAccountNumber, and they differ only in
 * whether an empty string skips the lookup.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools.Entities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Input;
using static OBVATO.Business.UI.JCObjectDependancySelectionControl;
namespace OBVATO.Business.UI
{
    public class GLPostingTemplateCollectionView : BusinessObjectCollectionView
    {
        private TransactionTemplateModel m_Template;
		private ICommand m_SearchCompteGrandLivreCommand;
		private ICommand m_ListCompteGrandLivreCommand;
		public GLPostingTemplateCollectionView(PostingTemplateCollectionModel postings, TransactionTemplateModel template, Context context = null, JCContainerManager containerManager = null) :
			base(postings, context, containerManager)
        {
			m_Template = template;
			// A new template starts with one blank row already in the collection.
			if (template.IsNew)
			{
				postings.Add(new PostingTemplateCollectionItemModel(new GLPostingMetaData(), Context));
			}
		}
		/// <summary>
		/// True when the view was constructed with a template.
		/// </summary>
		public bool CanAddItem
        {
            get
            {
                return m_Template != null;
            }
        }

		/// <summary>
		/// Totals are recomputed from the postings on every read, so bound values change only when
		/// a notification for them is raised.
		/// </summary>
		public decimal? CreditAmount
		{
			get
			{
				return Postings.GetCreditAmount();
			}
		}

		public decimal? DebitAmount
		{
			get
			{
				return Postings.GetDebitAmount();
			}
		}

		public bool ContainEmptyRow
		{
			get
			{
				return Postings.ContainEmptyRow;
			}
		}

		protected override void ExecuteRemoveItem(object parameter)
        {

            base.ExecuteRemoveItem(parameter);

        }
		protected override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			base.OnCollectionChanged(sender, e);


			// Only removals refresh the totals here; edits to existing rows are handled in
			// OnCollectionItemModified.
			if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				NotifyPropertyChanged("CreditAmount");
				NotifyPropertyChanged("DebitAmount");
			}
		}
		protected override void ExecuteAddItem(object parameter)
		{
			AddItem(new PostingTemplateCollectionItemModel(new GLPostingMetaData(), Context));
		}
		protected override void OnCollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
		{
			

			// Only the two amount properties affect the totals; any other property change goes
			// straight to the base.
			if (e.PropertyName == nameof(PostingTemplateCollectionItemModel.Debit) || e.PropertyName == nameof(PostingTemplateCollectionItemModel.Credit))
			{
				
					NotifyPropertyChanged("CreditAmount");
					NotifyPropertyChanged("DebitAmount");
			}

			base.OnCollectionItemModified(sender, e);

		}
		protected override object GetId(object item)
		{
			// An item's id is its hash code, so whether two ids match follows the item type's
			// GetHashCode.
			return item.GetHashCode();
		}

		protected PostingTemplateCollectionModel Postings
		{
			get
			{
				return Collection as PostingTemplateCollectionModel;
			}
		}

		public ICommand SearchCompteGrandLivreCommand
		{
			get
			{
				if (m_SearchCompteGrandLivreCommand==null)
				{
					m_SearchCompteGrandLivreCommand = new RelayCommand(
						delegate (object x)
						{
							SetGLAccount((x as CommandParameter));
						});
				}
				return m_SearchCompteGrandLivreCommand;
			}
		}

		public ICommand ListCompteGrandLivreCommand
		{
			get
			{
				if (m_ListCompteGrandLivreCommand == null)
				{
					m_ListCompteGrandLivreCommand = new RelayCommand(
						 delegate (object x)
						 {
							 SetGLAccount((x as CommandParameter),false);
						 });
				}
				return m_ListCompteGrandLivreCommand;
			}
		}

		private void SetGLAccount(CommandParameter param,bool removeRefOnEmpty=true)
		{
			// SearchString holds the typed account number and Data holds the row being edited; a
			// parameter whose Data is not a PostingTemplateCollectionItemModel is ignored.
			var number = param.SearchString;

			PostingTemplateCollectionItemModel posting = param.Data as PostingTemplateCollectionItemModel;

			if (posting == null)
				return;

					// With removeRefOnEmpty true (search command), a null or empty string returns
					// without touching the row. With false (list command), the lookup runs anyway.
					// For example, search with "" does nothing, while list with "" still calls the
					// lookup.
					if (!String.IsNullOrEmpty(number) || !removeRefOnEmpty)
					{
							GLAccount account = LedgerHelper.LookForSimilarGLAccountNumber(Context,number);

							// Relinks only when a match exists and differs from the current
							// account; a match with Id 12 on a row already at AccountId 12 leaves
							// the row unchanged.
							if (account != null && account.Id != posting.AccountId)
							{
								posting.LinkToNewAccount(account);
							}

					}
							

		}
	}
}
