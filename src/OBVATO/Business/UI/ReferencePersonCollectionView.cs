using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The reference people of a matter (responsible lawyer, clerk...): each row an actor with its
	/// role. An actor is added by choosing a person; a row that the matter's activities still need
	/// is not removed.
	/// </summary>
	public class ReferencePersonCollectionView : BusinessObjectCollectionView
	{
		public ReferencePersonCollectionView(ReferencePersonCollectionModel referencePeople, Context context = null, JCContainerManager containerManager = null)
			: base(referencePeople, context, containerManager)
		{
		}

		protected ReferencePersonCollectionModel ReferencePeople
		{
			get { return Collection as ReferencePersonCollectionModel; }
		}

		protected override void ExecuteAddItem(object parameter)
		{
			Actor actor = ActorHelper.SelectActor(Context, ActorMenuType.PhysicalActor);
			if (actor != null)
				AddItem(new IntervenorCollectionItemModel(new Intervenor(Context) { Actor = actor }));
		}

		/// <summary>
		/// The row is removed unless the model refuses, in which case the user is told why.
		/// </summary>
		protected override void ExecuteRemoveItem(object parameter)
		{
			IntervenorCollectionItemModel item = (parameter ?? SelectedItem) as IntervenorCollectionItemModel;
			if (item != null && !item.CanBeRemoved(out string message))
			{
				JCMsgBox.ShowWarning(message, string.Empty);
				return;
			}
			base.ExecuteRemoveItem(parameter);
		}

		/// <summary>
		/// Brings the client's row (the client role's intervenor, null when the matter has none)
		/// forward: the matter wizard shows it once the matter is created.
		/// </summary>
		public void SetClientCard(IntervenorCollectionItemModel clientCard)
		{
			if (clientCard != null)
				SelectedItem = clientCard;
		}

		/// <summary>
		/// The same for the supplier's row of a supplier matter.
		/// </summary>
		public void SetSupplierCard(IntervenorCollectionItemModel supplierCard)
		{
			if (supplierCard != null)
				SelectedItem = supplierCard;
		}

		protected override string GetCollectionErrorMsg(int errorLvl = 0)
		{
			return ReferencePeople != null ? ReferencePeople.GetCollectionErrorMsg("  • ", errorLvl) : null;
		}

		protected override void BuildColumnDefinitions()
		{
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ActorName, "Name") { Width = 250, IsReadOnly = true, IsSortable = true });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ContactRole, "Role") { Width = 200, IsReadOnly = true, IsSortable = true });
		}
	}
}
