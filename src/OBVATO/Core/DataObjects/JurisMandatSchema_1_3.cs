/*
 * Adds the "juris_mandat" schema step after JurisMandatSchema_1_2. Its migration rebuilds
 * intervenors for indexed matters whose TypeSystemId is 17 or 19. Migrate counts the matching
 * matters and walks through them in pages of 1000, sorted by id. For each one it loads the full
 * Matter through the MatterCreator singleton, creates intervenors from the matter's form field
 * data, and saves it. The first save that fails ends the run and returns its status; otherwise the
 * result is Success.
 */
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects.DedicatedCollections;
using OBVATO.Core.DataObjects.DedicatedObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Caching;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
	public sealed class JurisMandatSchema_1_3 : Schema
	{
		/// <summary>
		/// Class logger.
		/// </summary>
		private Logger m_logger;
		/// <summary>
		/// Creates a new instance of <see cref="JurisMandatSchema_1_3"/>.
		/// </summary>
		public JurisMandatSchema_1_3() : base("juris_mandat")
		{
			AddParent("JurisMandatSchema_1_2");
		}

		/// <summary>
		/// Returns a schema data access instance.
		/// </summary>
		/// <param name="storage"></param>
		/// <returns></returns>
		internal override DASchema GetDataAccessInstance(DbStorage storage)
		{
			return new DAJurisMandatSchema_1_3(storage);
		}
		/// <summary>
		/// Performs external migration to upgrade structure or data.
		/// </summary>
		/// <param name="storage">Database access</param>
		/// <param name="progress"></param>
		/// <returns></returns>
		protected override Status Migrate(DbStorage storage, IJCProgress progress)
		{

			var context = new Context { Storage = storage, CurrentUserCode = "jcupdate", Mode = ContextMode.Migration };
			var typeIds = new System.Collections.Generic.List<int>();
			typeIds.Add(17);
			typeIds.Add(19);
			var indexedMatters = new IndexedMatterCollection(context, null);
			var criterion = new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.TypeSystemId, typeIds.ToArray(), Criterion.Operators.In, null);


			// The count is taken once, and Paginate calls the lambda with an offset and limit for
			// each page of 1000.
			foreach (IndexedMatter indMatter in EnumerableHelper.Paginate(indexedMatters.QueryCount(criterion), (offset, limit) =>
			 {

				 // Each page builds a new collection that reuses the same criterion.
				 indexedMatters =  new IndexedMatterCollection(context, null);
				 // Sorting by ascending id keeps the order the same from page to page, so offset
				 // and limit do not skip or repeat rows.
				 indexedMatters.SortDescriptor.Add(IndexedDataEntity.Matter, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
				 indexedMatters.Load(criterion, offset, limit);

				 return indexedMatters;
			 } , 1000	))
			{
				Matter matter = Singleton<MatterCreator>.Instance.Create(indMatter.Id, context);
				// A matter for which the creator returns null is skipped.
				if (matter != null)
				{
					// Intervenors are built from the matter's form field data before the save.
					OBVATO.Core.BusinessTools.BTForm.CreateIntervenors(OBVATO.Core.BusinessTools.BTFormData.GetFormFieldData(matter),matter);
					var status = matter.Save();
					// The first failed save stops the loop, and the remaining matters are not
					// processed.
					if (Status.Success != status)
					{
						return status;
					}
				}
			}


			
			return Status.Success;
		}
		/// <summary>
		/// Gets the class logger.
		/// </summary>
		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.JurisMandatSchema_1_3");
				}
				return m_logger;
			}
		}
	}
}
