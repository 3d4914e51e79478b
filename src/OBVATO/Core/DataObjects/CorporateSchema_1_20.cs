/*
 * Adds the "corporate" schema step that follows CorporateSchema_1_19 and supplies its data-access
 * object. Its migration adds report system 509 to legal-system records. Migrate loads the legal
 * forms and keeps the ids of those whose name has SystemId 0. It then loads the corporate
 * legal-system rows tied to those forms, puts 509 at the front of each row's ReportSystemIds,
 * flags the row as changed, and saves the collection in one call.
 */
using System;
using System.Data;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects.DedicatedCollections;
using OBVATO.Core.DataObjects.DedicatedObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Caching;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
	public sealed class CorporateSchema_1_20 : Schema
	{
		/// <summary>
		/// Class logger.
		/// </summary>
		private Logger m_logger;
		/// <summary>
		/// Creates a new instance of <see cref="CorporateSchema_1_20"/>.
		/// </summary>
		public CorporateSchema_1_20() : base("corporate")
		{
			AddParent("CorporateSchema_1_19");
		}

		/// <summary>
		/// Returns a schema data access instance.
		/// </summary>
		/// <param name="storage"></param>
		/// <returns></returns>
		internal override DASchema GetDataAccessInstance(DbStorage storage)
		{
			return new DACorporateSchema_1_20(storage);
		}
		/// <summary>
		/// Performs external migration to upgrade structure or data.
		/// </summary>
		/// <param name="storage">Database access</param>
		/// <param name="progress"></param>
		/// <returns></returns>
		protected override Status Migrate(DbStorage storage, IJCProgress progress)
		{
			
       
		
			Status status = Status.Success;
			Context context = new Context();
			context.Storage = storage;
			context.CurrentUserCode = "jcupdate";
			context.Mode = ContextMode.Migration;
		

					
		
			var legalForms = new LegalFormCollection(context);
			legalForms.Load();

			// Only legal forms whose Name.SystemId is 0 are kept.
			var legalIds = legalForms.Where(x => x.Name.SystemId == 0).Select(x => x.Id).ToArray();

			// When no form qualifies, nothing is loaded or saved and Success is returned.
			if (legalIds != null && legalIds.Any())
			{

				CorpoLegalSystemCollection collection = new CorpoLegalSystemCollection(context);
				// Loads only the rows whose LegalFormId is one of legalIds.
				collection.Load(new Criterion(CorporateEntities.CorpoLegalSystem, CorpoLegalSystemAttributes.LegalFormId, legalIds.ToArray<int>(), Criterion.Operators.In, null), 0, 0);


				foreach (var corpoSys in collection)
				{
					// Rows with no metadata or no id list are skipped. Rows that already list 509
					// are skipped too, so a second run adds no duplicate.
					if (corpoSys.Metadata == null || corpoSys.Metadata.ReportSystemIds == null || corpoSys.Metadata.ReportSystemIds.Contains(509))
						continue;
					// Inserting at index 0 puts 509 first, so [12, 40] becomes [509, 12, 40].
					corpoSys.Metadata.ReportSystemIds.Insert(0, 509);
					// The nested list was changed in place, so the row is flagged as dirty and
					// changed here.
					corpoSys.Tracker.IsDirty = true;
					corpoSys.Tracker.ForceHasChanged();
				}
				// The status from this single save is the method's result.
				status = collection.Save();
			}
			return status;
			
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
					m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.CorporateSchema_1_20");
				}
				return m_logger;
			}
		}
	}
}
