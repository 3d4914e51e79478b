/*
 * Detaches child matters whose parent's matter type is not in an allowed set, as the 1.22 step of
 * the matter component. Migrate collects the classification ids for two matter-type codes and
 * loads every non-external matter that has a parent. It loads their classifications and parents in
 * bulk. Where the parent's type is not allowed, it moves the parent id into PreviousInstanceId,
 * then saves the whole collection in one call.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Security;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
  //************************************************************************
  /// <summary>
  /// Component Matter 1.22 schema class
  /// </summary>
  public sealed class MatterSchema_1_22: Schema
  {
    public MatterSchema_1_22():
      base("matter")
    {
      this.AddParent("MatterSchema_1_21");
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Target schema related data access object.
    /// </summary>
    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      return new DAMatterSchema_1_22(storage);
    }

    protected override Status Migrate(DbStorage storage, IJCProgress progress)
    {
      Context context = new Context();
      context.Storage = storage;
      context.CurrentUserCode = "jcupdate";
      context.Mode = ContextMode.Migration;
      context.DisableIndexation();

      // Holds the classification ids of parent types under which a matter keeps its parent. A code
      // that resolves to no classification is left out. If both are missing, every matter whose
      // parent loaded is detached.
      List<int> simpleMatterTypeList = new List<int>();
      ClassificationItem civilMatterType = BTClassification.GetClassification(context, ClassificationSystemIds.MatterTypes, 11);
      if (civilMatterType != null)
      {
        simpleMatterTypeList.Add(civilMatterType.Id);
      }
      ClassificationItem simpleMatterType = BTClassification.GetClassification(context, ClassificationSystemIds.MatterTypes, 20);
      if (simpleMatterType != null)
      {
        simpleMatterTypeList.Add(simpleMatterType.Id);
      }

      MatterCollection collection = new MatterCollection(context);
      Criteria criteria = new Criteria();
      // The three criteria are ANDed: ParentId is not null, ParentId is not 0, and IsExternal is
      // not true.
      criteria.Add(new Criterion(
        MatterEntity.Matter,
        MatterAttributes.ParentId,
        null,
        Criterion.Operators.IsNotNull,
        null),
        Criteria.LogicalOperartors.And);
      // Detached matters get ParentId 0, so this condition keeps them out if the step runs again.
      criteria.Add(new Criterion(
        MatterEntity.Matter,
        MatterAttributes.ParentId,
        0,
        Criterion.Operators.NotEqual,
        null),
        Criteria.LogicalOperartors.And);
      criteria.Add(new Criterion(
        MatterEntity.Matter,
        MatterAttributes.IsExternal,
        true,
        Criterion.Operators.NotEqual,
        null),
        Criteria.LogicalOperartors.And);
      // All matching matters are loaded at once, with no batching, and are saved together at the
      // end.
      collection.Load(criteria);
      // Classifications and parents are loaded for the whole collection in one pass, so
      // matter.Parent and matter.Classifications are ready inside the loop.
      collection.AssignClassifications(collection.LoadRelatedClassifications());
      collection.AssignParents(collection.LoadRelatedParents());
      foreach (Matter matter in collection)
      {
        // The obligatory rule is turned off on every loaded matter, whether or not it changes,
        // before the single save.
        matter.Classifications.DisableObligatoryRule = true;

        // A matter whose parent did not load keeps its ParentId. For example, a matter with
        // ParentId 7 whose parent's MatterTypeId is not in the list ends with PreviousInstanceId 7
        // and ParentId 0.
        if (matter.Parent != null && !simpleMatterTypeList.Any(x => x == matter.Parent.MatterTypeId))
        {
          matter.PreviousInstanceId = matter.ParentId;
          matter.ParentId = 0;
        }
      }

      // The status of this one collection save is the step's result.
      return collection.Save();
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Component Matter 1.22 schema logger
    /// </summary>
    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.MatterSchema_1_22");
        }
        return m_logger;
      }
    }
    private Logger m_logger;
  } 
  //************************************************************************
}
