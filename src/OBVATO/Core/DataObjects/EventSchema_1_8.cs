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
  /// Represents the schema for the event schema with version 1.8
  /// </summary>
  public sealed class EventSchema_1_8 : Schema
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
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.EventSchema_1_8");
        }
        return m_logger;
      }
    }

    #endregion
    #region Constructors

    /// <summary>
    /// Create a new instance of EventSchema_1_8
    /// </summary>
	  public EventSchema_1_8() : base("event") 
	  {
		  // Upgrades the event schema from 1.7.
		  AddParent("EventSchema_1_7");
		  return;
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Gets the specific DASchema instance for this schema
    /// </summary>
    /// <param name="storage">The storage to use</param>
    /// <returns>The DASchema instance</returns>
    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      return new DAEventSchema_1_8(storage);
    }

    /// <summary>
    /// Migrates from previous <see cref="Schema"/> version.
    /// </summary>
    /// <param name="storage">The storage to migrate</param>
    /// <param name="progress">The optional progress indicator</param>
    /// <returns><see cref="Status.Success"/> if migration succeeded, another <see cref="Status"/> otherwise.</returns>
    protected override Status Migrate(DbStorage storage, IJCProgress progress)
    {
      Status status;
      // The base status is kept unless it succeeded and a planning save fails below.
      status = base.Migrate(storage, progress);

      Context context = new Context();
      context.Storage = storage;
      context.CurrentUserCode = "jcupdate";
      context.Mode = ContextMode.Migration;

      // Define arbitrarily the batch size. Since this is performed during an
      // update of the application, optimization is not important as long as it does not occur
      // too frequently.
      uint batchSize = 999;

      // Progress is optional; every use of it is guarded against null.
      if (progress != null)
      {
        progress.Reset(CoreStrings.StepAppOptimization);
        progress.IncrementValue(null, "Mise à jour des planifications...");
      }

      #region Update Plannings
      // Update the existing plannings
      PlanningCollection plannings = new PlanningCollection(context);
      // The count is taken once before any deletes, so later batches may come back short or empty.
      long totalCount = plannings.QueryCount();
      if (progress != null)
      {
        progress.Value = 0;
        progress.Maximum = totalCount;
      }
      // One extra batch is always run; for example 1998 plannings with a batch size of 999 gives
      // 1998 / 999 + 1 = 3 batches, the last empty.
      int pc = (int)(totalCount / batchSize) + 1;
      uint deleted = 0;
      for (int i = 0; i < pc; i++)
      {
        // We need to clear the collection because of the re-assignment of
        // activities in it in order to not accumulate them
        plannings = new PlanningCollection(context);
        // Sorting by Id gives stable paging, so each skip value addresses the same order of rows
        // on every pass.
        plannings.SortDescriptor.Add(EventEntity.Planning, StandardAttributes.Id, SortOrder.Ascending);
        // Deleted plannings shift later rows toward the front, so the skip is reduced by the
        // number of plannings deleted so far.
        plannings.Load((uint)i * batchSize - deleted, batchSize);

        // Assign all activities
        ActivityCollection activities = plannings.LoadActivities();
        plannings.AssignActivities(activities);
        foreach (Planning planning in plannings)
        {
          // The planning could be empty, but only because we cannot always set
          // non-null constraints in the previous version of the planning
          if (planning.Activities.Count > 0)
          {
            // Set the MatterId of the planning 
            planning.MatterId = planning.Activities.First().MatterId;
            // The planning takes the matter of its first activity; the first failed status is
            // returned by this method.
            Status saveStatus = planning.Save();

            // If secured save failed, we should not save a faulted object, because
            // there is no validation in the save. Delete it.
            if (saveStatus != Status.Success)
            {
              if (status == Status.Success)
              {
                status = saveStatus;
              }
              // A planning that cannot be saved is removed instead of being left in an invalid
              // state.
              planning.Delete();
              ++deleted;
            }
          }
          else
          {
            // Delete the planning
            planning.Delete();
            ++deleted;
          }

          if (progress != null)
          {
            // Progress advances once per planning whether it was saved or deleted.
            ++progress.Value;
          }
        }
      }
      #endregion


      return status;
    }

    #endregion
  }
}
