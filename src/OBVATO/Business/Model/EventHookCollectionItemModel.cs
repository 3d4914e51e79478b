using System;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
	/// <summary>
	/// Item for the Event hook Collection
	/// </summary>
	public class EventHookCollectionItemModel : BusinessObjectModel
	{
		private ObservableItemCollection<HookDef> m_HookDefinitions;
		private EventHookDef m_EventHook = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="EventHookCollectionItemModel" /> class.
		/// </summary>
		/// <param name="eventHook">The event hook to create the model for.</param>
		public EventHookCollectionItemModel(EventHookDef eventHook)
			: base(eventHook)
		{
		}

		/// <summary>
		/// Gets the name of the event.
		/// </summary>
		/// <value>
		/// The name of the event.
		/// </value>
		public string EventName
		{
			get
			{
				return EventHook.EventName;
			}
		}

		/// <summary>
		/// Gets the hook definitions.
		/// </summary>
		/// <value>
		/// The hook definitions.
		/// </value>
		public ObservableItemCollection<HookDef> HookDefinitions
		{
			get
			{
				// The first access makes sure the hook list exists, then subscribes once to its
				// Changed event so edits are raised as HookDefinitions changes.
				if (m_HookDefinitions == null)
				{
					if (EventHook.HookDefinitions == null)
					{
						EventHook.HookDefinitions = new HookDefs();
					}

					m_HookDefinitions = EventHook.HookDefinitions.Hooks;
					m_HookDefinitions.Changed += 
						new EventHandler(m_HookDefinitions_Changed);
				}
				return m_HookDefinitions;
			}
		}

		/// <summary>
		/// Handles the Changed event of the m_HookDefinitions control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void m_HookDefinitions_Changed(object sender, EventArgs e)
		{
			NotifyPropertyChanged("HookDefinitions");
		}

		/// <summary>
		/// Detaches from the data.
		/// </summary>
		protected override void DetachData()
		{
			base.DetachData();
			m_EventHook = null;

			// Unsubscribing and clearing the cache means the next access after reattaching
			// subscribes again to the new data.
			if (m_HookDefinitions != null)
			{
				m_HookDefinitions.Changed -= m_HookDefinitions_Changed;
				m_HookDefinitions.DetachItemNotification();
				m_HookDefinitions = null;
			}
		}

		/// <summary>
		/// Gets the event hook.
		/// </summary>
		/// <value>
		/// The event hook.
		/// </value>
		internal EventHookDef EventHook
		{
			get
			{
				if (m_EventHook == null)
				{
					// The cast yields null when Data is not an EventHookDef, and later reads then
					// fail.
					m_EventHook = Data as EventHookDef;
				}
				return m_EventHook;
			}
		}
	}
}
