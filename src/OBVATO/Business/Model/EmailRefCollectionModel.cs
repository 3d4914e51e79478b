/*
 * Presents an ordered list of Email references as a collection of EmailModel items, where each
 * referenced Email must also exist in a separate source collection. The base class receives the
 * reference list, and InitializeCollection builds models through CreateItem, which yields null for
 * an Email missing from the source. The constructor then listens to the source: removing or
 * replacing an Email there drops its model here, and a reset rebuilds the whole list. The move
 * methods reorder items by index and do nothing when the item is already at the requested end.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Specialized;
using System;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
	public class EmailRefCollectionModel : BusinessObjectCollectionModel<EmailModel, Email>, IRankableBusinessObjectCollection
	{
		private EmailCollection m_EmailSource;
		public EmailRefCollectionModel(ObservableCollection<Email> emailRefIds, EmailCollection emailSource) : base(emailRefIds)
		{
			m_EmailSource = emailSource;
			// The source must be set before initialization because CreateItem searches it.
			InitializeCollection();

			m_EmailSource.CollectionChanged += new NotifyCollectionChangedEventHandler(m_EmailSource_CollectionChanged);
		}

		public override string Name
		{
			get
			{
				return ModelStrings.EmailRefCollectionModelName;							
			}
		}

		public EmailCollection EmailSource
		{
			get
			{
				return m_EmailSource;
			}
		}

		protected override EmailModel CreateItem(Email sourceItem)
		{
			// Matches with the == operator, so an Email that is in the reference list but not in
			// the source produces no model.
			Email email = m_EmailSource.FirstOrDefault(x => x == sourceItem);
			if (email != null)
			{
				return new EmailModel(email);
			}

			return null;
		}

		protected override Email GetSourceItem(EmailModel item)
		{
			return item.Email;
		}		

		private void m_EmailSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
					{
						if (e.OldItems != null)
						{
							foreach(var oldItem in e.OldItems)
							{
								Email oldEmail = (Email)oldItem;

								EmailModel emailToRemove = this.FirstOrDefault( x => x.Email == oldEmail);
								if(emailToRemove != null)
								{
									Remove(emailToRemove);
								}
							}
						}
						break;
					}
				case NotifyCollectionChangedAction.Reset:
					{
						// The base class's synchronizing flag is held false while Clear and
						// DoInitializeCollection run, and is set back to true afterwards.
						m_Synchronizing = false;
						this.Clear();
						DoInitializeCollection();
						m_Synchronizing = true;			
						break;
					}
			}
		}

		#region IMovable Membres

		public void MoveUp(IRankableObject businessObject)
		{
			int currentIndex = IndexOf((EmailModel)businessObject);
			if (currentIndex > 0)
			{
				Move(businessObject, currentIndex, currentIndex - 1);
			}
		}

		public void MoveDown(IRankableObject businessObject)
		{
			int currentIndex = IndexOf((EmailModel)businessObject);
			if (currentIndex < this.Count -1)
			{
				Move(businessObject, currentIndex, currentIndex + 1);
			}
		}

		public void MoveTop(IRankableObject businessObject)
		{
			int currentIndex = IndexOf((EmailModel)businessObject);
			if (currentIndex > 0)
			{
				Move(businessObject, currentIndex, 0);
			}
		}

		public void MoveBottom(IRankableObject businessObject)
		{
			int currentIndex = IndexOf((EmailModel)businessObject);
			if (currentIndex < this.Count - 1)
			{
				Move(businessObject, currentIndex, Count - 1);
			}
		}

		public void Move(IRankableObject businessObject, int oldIndex, int newIndex)
		{
			// The object argument is not used; only the two indexes decide the move.
			Move(oldIndex, newIndex);
		}

		#endregion
	}
}
