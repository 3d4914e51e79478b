/*
 * Copies the description of each matter's indexed form onto the matter's existing form metadata,
 * as the 1.2 step of the juris_mandat component. Migrate builds a migration context and filters
 * metadata records by matter class ids and by their metadata object. It then pages through the
 * records in Id order and saves each record it changes, stopping at the first save that fails.
 */
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.BusinessTools;
using OBVATO.Classes;
using OBVATO.Core.MetaData;
using OBVATO.Core.JurisMandat;
using OBVATO.Core.Types;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
  //************************************************************************
  /// <summary>
  /// Component JurisMandat 1.2 schema class
  /// </summary>
  public sealed class JurisMandatSchema_1_2: Schema
  {
    #region Constants

    /// <summary>Component mame</summary>
    public const string c_name = "juris_mandat";

    #endregion

    public JurisMandatSchema_1_2():
      base("juris_mandat")
    {
      this.AddParent("JurisMandatSchema_1_1");
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Target schema related data access object.
    /// </summary>
    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      return new DAJurisMandatSchema_1_2(storage);
    }

    protected override Status Migrate(DbStorage storage, IJCProgress progress)
    {
      Status status = Status.Success;

      // The same context goes to the collection factory, the indexed-matter creator and every
      // save, so all reads and writes use the storage given to this step.
      Context context = new Context();
      context.Storage = storage;
      context.CurrentUserCode = "jcupdate";
      context.Mode = ContextMode.Migration;

      // The two criteria are ANDed. The record's object class must be among the ids
      // GetDerivedClassIds returns for Matter, and its metadata object must match the given
      // pattern with Like.
      Criteria criteria = new Criteria();
      criteria.Add(new Criterion(
        BusinessEntity.MetaData,
        MetaDataAttributes.ObjectClassId,
        ClassIds.GetDerivedClassIds(typeof(Matter), true),
        Criterion.Operators.In,
        null),
        Criteria.LogicalOperartors.And);
      criteria.Add(new Criterion(
        BusinessEntity.MetaData,
        MetaDataAttributes.MetaDataObject,
        "MatterFormBaseMetaData",
        Criterion.Operators.Like,
        null),
        Criteria.LogicalOperartors.And);

      // Records are paged in Id order, which keeps page boundaries consistent while the pager
      // reads them.
      SortDescriptor sortDescriptor = new SortDescriptor();
      sortDescriptor.Add(BusinessEntity.MetaData, StandardAttributes.Id);

      // The factory lambda gives the pager a fresh MetaDataCollection on the shared context
      // whenever it needs one.
      BusinessCollectionPaging<MetaData> paging = new BusinessCollectionPaging<MetaData>(
        () => { return new MetaDataCollection(context); },
        sortDescriptor,
        criteria);

      foreach (MetaData metaData in paging.GetEnumerator())
      {
        // Records whose metadata object is of any other type are skipped and not saved.
        if (metaData.MetaDataObject is MatterMultipleFormsBaseMetaData)
        {
          MatterMultipleFormsBaseMetaData matterMultipleFormsBaseMetaData = metaData.MetaDataObject as MatterMultipleFormsBaseMetaData;
          IndexedMatter indexedMatter = Singleton<IndexedMatterCreator>.Instance.Create(metaData.ObjectId, context).CastTo<IndexedMatter>();
          // If no IndexedMatter comes back for the record's ObjectId, the record is left as it is.
          if (indexedMatter != null)
          {
            matterMultipleFormsBaseMetaData.SubmittedMatterDescription = indexedMatter.Description;
            // The first save that does not return Success ends the step with that status, and
            // later records stay unprocessed. If no record qualifies, Success is returned.
            status = metaData.Save();
            if (status != Status.Success)
            {
              return status;
            }
          }
        }
      }

      return status;
    }

    //----------------------------------------------------------------------
    /// <summary>
    /// Component JurisMandat 1.2 schema logger
    /// </summary>
    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.JurisMandatSchema_1_2");
        }
        return m_logger;
      }
    }
    private Logger m_logger;
  } 
  //************************************************************************
}
