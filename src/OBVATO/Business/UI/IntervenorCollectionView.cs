using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The parties of a matter (client, adverse party, other parties, with their roles, relations
	/// and reference numbers). A party is added by choosing an actor; a party that the matter still
	/// needs is not removed.
	/// </summary>
	public class IntervenorCollectionView : BusinessObjectCollectionView
	{
		private ObservableCollection<IntervenorCollectionItemView> m_ItemViews;
		private bool m_IsLegalMatter;

		public IntervenorCollectionView(IntervenorCollectionModel intervenors, int matterTypeSystemId, Context context = null, JCContainerManager containerManager = null)
			: base(intervenors, context, containerManager)
		{
			MatterTypeSystemId = matterTypeSystemId;
			ModelUniqueTag = "IntervenorCollectionView";
		}

		public int MatterTypeSystemId { get; private set; }

		/// <summary>
		/// True for a litigation matter, whose parties can be marked adverse.
		/// </summary>
		public bool IsLegalMatter
		{
			get { return m_IsLegalMatter; }
			set
			{
				if (m_IsLegalMatter != value)
				{
					m_IsLegalMatter = value;
					NotifyPropertyChanged("IsLegalMatter");
				}
			}
		}

		protected IntervenorCollectionModel Intervenors
		{
			get { return Collection as IntervenorCollectionModel; }
		}

		/// <summary>
		/// The rows of the parties, kept in step with the collection.
		/// </summary>
		public ObservableCollection<IntervenorCollectionItemView> ItemViews
		{
			get
			{
				if (m_ItemViews == null)
				{
					m_ItemViews = new ObservableCollection<IntervenorCollectionItemView>();
					if (Intervenors != null)
					{
						foreach (IntervenorCollectionItemModel item in Intervenors)
							m_ItemViews.Add(new IntervenorCollectionItemView(item, this));
					}
				}
				return m_ItemViews;
			}
		}

		protected override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			base.OnCollectionChanged(sender, e);
			m_ItemViews = null;
			NotifyPropertyChanged("ItemViews");
		}

		protected override void ExecuteAddItem(object parameter)
		{
			Actor actor = ActorHelper.SelectActor(Context, ActorMenuType.All);
			if (actor != null)
				AddItem(new IntervenorCollectionItemModel(new Intervenor(Context) { Actor = actor }));
		}

		protected override void ExecuteRemoveItem(object parameter)
		{
			object item = parameter ?? SelectedItem;
			IntervenorCollectionItemModel intervenor = item is IntervenorCollectionItemView ? ((IntervenorCollectionItemView)item).Model : item as IntervenorCollectionItemModel;
			if (intervenor != null && !intervenor.CanBeRemoved(out string message))
			{
				JCMsgBox.ShowWarning(message, string.Empty);
				return;
			}
			base.ExecuteRemoveItem(intervenor ?? item);
		}

		/// <summary>
		/// Asks for the reference number of a party's relation (its file number at the other party).
		/// </summary>
		public void ShowReferenceNumber(IntervenorRelationCollectionItemModel relation)
		{
			if (relation == null)
				return;
			string reference = relation.ReferenceNumber ?? string.Empty;
			if (JCInputDialog.AskInput(ref reference, UIStrings.TxtReference, relation.Name, UIStrings.BtnOK, UIStrings.BtnCancel, null, null))
				relation.ReferenceNumber = reference;
		}

		/// <summary>
		/// Asks for the reference number of a party (its file number for this matter).
		/// </summary>
		public void ShowReferenceNumber(IntervenorCollectionItemView item)
		{
			if (item == null || item.Model == null)
				return;
			string reference = item.Model.ReferenceNumber ?? string.Empty;
			if (JCInputDialog.AskInput(ref reference, UIStrings.TxtReference, item.Model.Name, UIStrings.BtnOK, UIStrings.BtnCancel, null, null))
				item.Model.ReferenceNumber = reference;
		}

		protected override string GetCollectionErrorMsg(int errorLvl = 0)
		{
			return Intervenors != null ? Intervenors.GetCollectionErrorMsg("  • ", errorLvl) : null;
		}

		protected override FrameworkElement GetDefaultControl()
		{
			return new JCIntervenorCollectionControl() { DataContext = this };
		}
	}
}
