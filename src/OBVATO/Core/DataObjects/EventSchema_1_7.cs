using System;
using System.Linq;

using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{  
  /// <summary>
  /// Represents the schema for the event schema with version 1.7
  /// </summary>
  public sealed class EventSchema_1_7 : Schema
  {

    #region Private Properties

    /// <summary>
    /// Store the logger this class uses
    /// </summary>
    private OBVATO.Utilities.Logging.Logger m_logger;

    /// <summary>
    /// Get the Logger
    /// </summary>
    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.EventSchema_1_7");
        }
        return m_logger;
      }
    }

    #endregion
    #region Constructors

    /// <summary>
    /// Create a new instance of EventSchema_1_7
    /// </summary>
	  public EventSchema_1_7() : base("event") 
	  {
		  // Upgrades the event schema from 1.6; the business and matter schemas must be at the
		  // listed versions before activities are converted.
		  AddParent("EventSchema_1_6");
      AddDependency("BusinessSchema_1_13");
      AddDependency("MatterSchema_1_3");
		  return;
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Gets the specific DASchema instance for this schema
    /// </summary>
    /// <param name="storage">The storage to use</param>
    /// <returns>The DASchema instance</returns>
    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      return new DAEventSchema_1_7(storage);
    }

    /// <summary>
    /// Migrate from previous <see cref="Schema"/> version.
    /// </summary>
    /// <param name="storage">The storage to migrate</param>
    /// <param name="progress">The optional progress indicator</param>
    /// <returns><see cref="Status.Success"/> if migration succeeded, another <see cref="Status"/> otherwise.</returns>
    protected override Status Migrate(DbStorage storage, IJCProgress progress)
    {
      Status status;
      status = base.Migrate(storage, progress);

      // Convert global event template id on activities to activity date calulation meta data
      Context context = new Context();
      context.Storage = storage;
      context.CurrentUserCode = "jcupdate";
      context.Mode = ContextMode.Migration;

      uint skip = 0;
      uint take = 1000;

      // Only activities that still carry a template id greater than zero are selected; converted
      // ones are excluded because their id is reset to zero.
      Criterion filter = new Criterion(EventEntity.Activity, ActivityAttributes.EventTemplateId, 0, Criterion.Operators.GreaterThan);
      ActivityCollection activities = new ActivityCollection(context);
      activities.SortDescriptor.Add(EventEntity.Activity, StandardAttributes.Id, SortOrder.Ascending);
      // The skip value only steps past activities that failed to save; the loop relies on
      // converted rows dropping out of the filter rather than on paging.
      activities.Load(filter, skip, take);

      // Always take the first items since we update them in place removing them from working 
      // set at each iteration...
      while(activities.Any())
      {
        // stop the default tracker since we don't need it
        activities.Tracker.Stop();
        // Each selected activity receives a date calculation built from its deprecated template.
        foreach (var activity in activities)
        {
          MetaData md = new MetaData(context);

          // Applying the default calculation for activity date for now.
          md.MetaDataObject = BTEventTemplate.CreateActivityDateCalculation(Singleton<EventTemplateCreator>.Instance.Create(activity.EventTemplateId_Deprecated, context));

          md.ObjectId = activity.Id;
          md.ObjectClassId = activity.ClassId;
          activity.MetaDataCollection.Add(md);
          // This will ensure that the activity is removed from our working 
          // set at each iteration. 
          activity.EventTemplateId_Deprecated = 0;
          // An activity that fails to save still matches the filter ahead of the unread rows, so
          // the skip steps past it.
          if (activity.Save() != Status.Success)
            skip++;
        }

        // Refetch the first of the collection.
        // Obvisouly don't don a LoadNext since the previous records are updated
        // and therefore our skip and take don't reflect the original query filter
        // parameters
        activities = new ActivityCollection(context);
        activities.SortDescriptor.Add(EventEntity.Activity, StandardAttributes.Id, SortOrder.Ascending);
        // Reloading with the skip and take returns the next unconverted rows; the loop stops
        // when none remain.
        activities.Load(filter, skip, take);
      }


      return status;
    }

    #endregion
  }
}
