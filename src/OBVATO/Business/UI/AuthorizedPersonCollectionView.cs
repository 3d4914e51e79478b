using System.Collections.Generic;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The people of a matter's Chinese wall: the authorized people, or the people the user adds or
	/// excludes by hand. People are added from the actors allowed (AllowedNewActorId), and only
	/// while the list is allowed (IsAllowed) and editable (CanEdit).
	/// </summary>
	public class AuthorizedPersonCollectionView : BusinessObjectCollectionView
	{
		private bool m_IsAllowed = true;
		private bool m_CanEdit = true;

		public AuthorizedPersonCollectionView(AuthorizedPersonCollectionModel people, Context context = null, JCContainerManager containerManager = null)
			: base(people, context, containerManager)
		{
		}

		/// <summary>
		/// False when the wall is managed the other way (by exclusion or by authorization), so this
		/// list takes no change.
		/// </summary>
		public bool IsAllowed
		{
			get { return m_IsAllowed; }
			set
			{
				if (m_IsAllowed != value)
				{
					m_IsAllowed = value;
					NotifyPropertyChanged("IsAllowed");
				}
			}
		}

		public bool CanEdit
		{
			get { return m_CanEdit; }
			set
			{
				if (m_CanEdit != value)
				{
					m_CanEdit = value;
					NotifyPropertyChanged("CanEdit");
				}
			}
		}

		/// <summary>
		/// The ids of the actors that may be added; null when any actor may be.
		/// </summary>
		public IEnumerable<int> AllowedNewActorId { get; set; }

		protected AuthorizedPersonCollectionModel People
		{
			get { return Collection as AuthorizedPersonCollectionModel; }
		}

		protected override bool CanExecuteAddItem(object parameter)
		{
			return IsAllowed && CanEdit && People != null;
		}

		/// <summary>
		/// The user picks actors among those allowed; the ones already listed are not added twice.
		/// </summary>
		protected override void ExecuteAddItem(object parameter)
		{
			ICriteria criteria = null;
			if (AllowedNewActorId != null)
				criteria = new Criterion(BusinessEntity.Actor, StandardAttributes.Id, AllowedNewActorId.ToArray(), Criterion.Operators.In);

			ActorCollection actors = ActorHelper.SelectActors(Context, ActorMenuType.PhysicalActor, null, criteria);
			if (actors == null)
				return;

			foreach (Actor actor in actors)
			{
				if (!People.Any(x => x.ActorId == actor.Id))
					AddItem(new AuthorizedPersonCollectionItemModel(actor.Id, Context));
			}
		}

		protected override bool CanExecuteRemoveItem(object parameter)
		{
			return IsAllowed && CanEdit && base.CanExecuteRemoveItem(parameter);
		}

		protected override object GetId(object item)
		{
			AuthorizedPersonCollectionItemModel person = item as AuthorizedPersonCollectionItemModel;
			return person != null ? person.ActorId : 0;
		}

		protected override string GetCollectionErrorMsg(int errorLvl = 0)
		{
			return People != null ? People.GetCollectionErrorMsg("  • ", errorLvl) : null;
		}

		protected override void BuildColumnDefinitions()
		{
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ActorName, "Name") { Width = 250, IsReadOnly = true, IsSortable = true });
		}
	}
}
