using System.Collections;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Base of the lists of objects valid over a period (fees, colleagues...): the list can hide the
	/// items that are not valid today (ShowOnlyAlive).
	/// </summary>
	public abstract class LifetimeModelCollectionView : BusinessObjectCollectionView
	{
		private bool m_ShowOnlyAlive;

		protected LifetimeModelCollectionView(IList collection, Context context = null, JCContainerManager containerManager = null)
			: base(collection, context, containerManager)
		{
		}

		/// <summary>
		/// When true, the items whose period does not include today are hidden.
		/// </summary>
		public bool ShowOnlyAlive
		{
			get { return m_ShowOnlyAlive; }
			set
			{
				if (m_ShowOnlyAlive != value)
				{
					m_ShowOnlyAlive = value;
					NotifyPropertyChanged("ShowOnlyAlive");
					UpdateFilter();
				}
			}
		}

		protected override bool FilterItem(object item)
		{
			LifetimeBusinessObjectModel lifetimeItem = item as LifetimeBusinessObjectModel;
			if (m_ShowOnlyAlive && lifetimeItem != null && !lifetimeItem.IsAlive())
				return false;
			return base.FilterItem(item);
		}
	}
}
