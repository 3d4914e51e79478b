using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
	/// <summary>
	/// Model that represents a collection of event hook definitions
	/// </summary>
	public class EventHookCollectionModel : BusinessObjectCollectionModel<EventHookCollectionItemModel, EventHookDef>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="EventHookCollectionModel"/> class.
		/// </summary>
		/// <param name="eventHooks">The event hooks to create the collection model for.</param>
		public EventHookCollectionModel(EventHookDefCollection eventHooks)
			: base(eventHooks)
		{
			// The collection is filled from the source hooks as soon as the model is constructed.
			InitializeCollection();
		}
		
		/// <summary>
		/// Creates the item.
		/// </summary>
		/// <param name="sourceItem">The source item.</param>
		/// <returns></returns>
		protected override EventHookCollectionItemModel CreateItem(EventHookDef sourceItem)
		{
			EventHookCollectionItemModel model = new EventHookCollectionItemModel(sourceItem);
			return model;
		}

		/// <summary>
		/// Gets the source item.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns></returns>
		protected override EventHookDef GetSourceItem(EventHookCollectionItemModel item)
		{
			// This returns the same definition the item wraps, so edits made through the item stay
			// on the source object.
			return item.EventHook;
		}

		/// <summary>
		/// Gets the name of this Collection Model
		/// </summary>
		/// <value>
		/// The name.
		/// </value>
		public override string Name
		{
			get
			{
				return ModelStrings.EventHookCollectionModelName;
			}
		}
	}
}
