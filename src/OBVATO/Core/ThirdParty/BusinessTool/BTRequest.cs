/*
 * Static helpers over the indexed request list, whose entries carry the request id, order number,
 * status, type and matter. Searching, id lists, counts and filter syncing each build a Criteria
 * with BTFilter.BuildCriteria against IndexedThirdPartyEntity.Request and run it on an
 * IndexedRequestCollection or a DAIndexedRequest. FixIndexedRequests rebuilds the whole list: it
 * drops the indexes, resyncs every ThirdPartyData page by page, then recreates the indexes. The
 * other methods import Maitre data into a matter inside a storage transaction, build and parse job
 * ids, and check whether an async report is already pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.ThirdParty;
using OBVATO.Core.ThirdParty.DataAccess;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Core.Types;
using OBVATO.DataImporter;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using JCCORELIBTHIRDPARTY = OBVATO.Core.ThirdParty;

namespace OBVATO.Core.ThirdParty.BusinessTool
{
	public static class BTRequest
	{
		/// <summary>
		/// Passing attributes queries only those columns through Query; passing none loads full
		/// entries through Load. Offset and limit go to either call unchanged.
		/// </summary>
		public static IndexedRequestCollection SearchRequests(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, uint limit = 0, uint offset = 0)
		{
			var indexedRequests = new IndexedRequestCollection(context, searchWords);
			// The search words go both to the collection and into the criteria.
			Criteria criteria = BTFilter.BuildCriteria(searchWords, filters, additionalCriteria, IndexedThirdPartyEntity.Request);
			indexedRequests.SortDescriptor = sortDescriptor;

			Status status = Status._NO_ERROR;
			if (attributes != null)
			{
				status = indexedRequests.Query(attributes, criteria, offset, limit);
			}
			else
			{
				status = indexedRequests.Load(criteria, offset, limit);
			}
			//Not materialized
			if (status != Status._NO_ERROR)
			{
				// A failed Query or Load returns null, not a partly filled collection, so callers
				// must check for null.
				indexedRequests = null;
			}
			return indexedRequests;
		}

		/// <summary>
		/// Uses the same criteria as SearchRequests but returns only the id list that GetIds yields
		/// for idAttribute.
		/// </summary>
		public static List<int> SearchRequestIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum idAttribute = null)
		{
			var indexedRequests = new IndexedRequestCollection(context, searchWords);
			Criteria criteria = BTFilter.BuildCriteria(searchWords, filters, additionalCriteria, IndexedThirdPartyEntity.Request);
			indexedRequests.SortDescriptor = sortDescriptor;
			return indexedRequests.GetIds(idAttribute, criteria);
		}

		/// <summary>
		/// No sort descriptor is set here, since a count does not depend on order.
		/// </summary>
		public static long CountRequests(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
		{
			var indexedRequests = new IndexedRequestCollection(context, searchWords);
			Criteria criteria = BTFilter.BuildCriteria(searchWords, filters, additionalCritria, IndexedThirdPartyEntity.Request);
			return indexedRequests.QueryCount(criteria);
		}

		public static FilterCollection CreateFilters(Context context)
		{
			var indexedRequestFilters = new IndexedRequestFilters(context);
			// Initialize must run before the collection is handed out.
			indexedRequestFilters.Initialize();
			return indexedRequestFilters;
		}

		public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
		{
			// Without possible read access the filters are left exactly as given.
			if (PermissionManager.Instance.CouldHaveAccess(typeof(IndexedRequest), (int)BTFeaturePermission.Actions.Read, context))
			{
				var dao = new DAIndexedRequest(context.Storage);
				// With syncWithSearchWordsOnly true (the default), the filters are kept out of the
				// criteria. Their values are then synced against the search words and additional
				// criteria only.
				var criteria = BTFilter.BuildCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria, IndexedThirdPartyEntity.Request);
				BTFilter.SyncFilters(typeof(IndexedRequest), dao, criteria, filters, context);
			}
		}

		/// <summary>
		/// The steps run in a fixed order: delete the indexes, resync every entry, then recreate
		/// the indexes. A failed delete skips the rest and returns its status. Otherwise the
		/// returned status is that of CreateThirdPartyIndexes, and per-entry sync results are not
		/// reported.
		/// </summary>
		public static Status FixIndexedRequests(Context context, IJCProgress progress)
		{
			Status status = Status._NO_ERROR;
			// Page size for loading the requests.
			uint criteriaRange = 999;

			//delete all indexes

			status = DeleteThirdPartyIndexes(context);

			if (status == Status._NO_ERROR)
			{
				if (progress != null)
				{
					progress.Reset(CoreStrings.StepAppOptimization);
					progress.IncrementValue(null, "Mise à jour des listes de demande indexées..");
				}

				long nCount = (new ThirdPartyDataCollection(context)).QueryCount();
				if (progress != null)
				{
					progress.Value = 0;
					progress.Maximum = nCount;
				}
				// One page more than the whole pages. For 2500 requests, 2500 / 999 = 2, so 3
				// pages load at offsets 0, 999 and 1998. For 1998 requests the third page is
				// empty, and for 0 requests a single empty page loads.
				int nLoop = ((int)(nCount / criteriaRange)) + 1;

				for (int nIndex = 0; nIndex < nLoop; ++nIndex)
				{
					// Sorting by Id keeps the offset paging stable, so no request is skipped or
					// loaded twice across pages.
					var thirdParties = new ThirdPartyDataCollection(context)
					{
						SortDescriptor =
										{
											{ThirdPartyEntity.ThirdPartyData, StandardAttributes.Id}
										}
					};

					thirdParties.Load((uint)nIndex * criteriaRange, criteriaRange);
					foreach (ThirdPartyData thirdParty in thirdParties)
					{
						// When the creator yields null, a new unsaved IndexedRequest is used.
						// SyncFrom then fills and saves it, or does nothing if the request is
						// deleted.
						var indexedRequest = Singleton<IndexedRequestCreator>.Instance.Create(thirdParty.Id, context)
															?? new IndexedRequest(context);
						indexedRequest.SyncFrom(thirdParty);
						if (progress != null)
						{
							// Counts every request, including deleted ones, so the value reaches
							// nCount.
							++progress.Value;
						}
					}
				}
				status = CreateThirdPartyIndexes(context);
			}
			return status;
		}

		public static Status DeleteThirdPartyIndexes(Context context)
		{
			DAIndexedRequest dao = new DAIndexedRequest(context.Storage);
			return dao.DeleteIndexes();
		}

		public static Status CreateThirdPartyIndexes(Context context)
		{
			DAIndexedRequest dao = new DAIndexedRequest(context.Storage);
			return dao.CreateIndexes();
		}

		public static CorpoRequestData GetCorpoRequestByIncorpoRefNumber( string RefNumber, Context context )
		{
			IndexedRequestCollection request = new IndexedRequestCollection(context);

			// A request is returned only when exactly one entry has this order number. No match,
			// several matches, or a record that is not CorpoRequestData all give null.
			if ( request.Load(new Criterion(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.OrderNumber, RefNumber, Criterion.Operators.Equal)) == Status._NO_ERROR && request.Count == 1 )
				return Singleton<ThirdPartyDataCreator>.Instance.Create(Convert.ToInt32((request.First() as IndexedRequest).Id), context) as CorpoRequestData;

			return null;
		}

		public static Status SaveImportedMaitreMatter( ImportMaitreData importMaitre, Matter matter, Context context )
		{
			// The mapping and the status update commit or fail together. The transaction's result
			// is the status from Save.
			return context.Storage.Transaction(() =>
			{
				MaitreImporter maitreImporter = new MaitreImporter(context, null);

				// The mapping is written only when the import result carries a Maitre matter. The
				// completion fields below are set either way.
				if ( importMaitre.MetaData.Result != null && importMaitre.MetaData.Result.Matter != null )
				{
					maitreImporter.CreateMapping(matter, "MaitreDossier", importMaitre.MetaData.Result.Matter.ID.ToString());
				}

				importMaitre.MetaData.OrderStatus = (int)JCRequestStatus.Complete;
				importMaitre.MetaData.OrderDate = DateTime.Now;
				importMaitre.MetaData.ImportedMatterId = matter.Id;
				return importMaitre.Save();
			});
		}

		public static Matter ConvertImportMaitreToMatter( ImportMaitreData importMaitre, Context context, bool save = true, int matterTypeClassificationId = 0 )
		{
			// Missing import data, metadata or result gives null before any import starts.
			if ( importMaitre == null || importMaitre.MetaData == null || importMaitre.MetaData.Result == null )
				return null;

			MaitreImporter maitreImporter = new MaitreImporter(context, null);
			maitreImporter.OverrideMatterTypeClassificationId = matterTypeClassificationId;

			var importData = importMaitre.MetaData.Result;

			Matter lastCreateMatter = null;
			context.Storage.Transaction(() =>
			{
				Status status = Status._NO_ERROR;
				// Intervenors, the ERD and the client are imported before the matter, inside the
				// same transaction.
				if ( importData.Intervenors != null && importData.Intervenors.Any() )
					maitreImporter.ImportActor(importData.Intervenors.ToList());

				if ( importData.ERD != null )
					maitreImporter.ImportActor(importData.ERD);

				if ( importData.Client != null )
					maitreImporter.ImportClient(importData.Client);

				if ( importData.Matter != null )
				{
					// With save, the matter is imported and then reloaded by its new id. Without
					// it, the matter is only converted in memory, though actors and the client
					// above are still imported.
					if ( save )
					{
						var matterId = maitreImporter.ImportMatter(importData.Matter);
						// An id of 0 ends the transaction with a database error status, and
						// lastCreateMatter stays null.
						if ( matterId == 0 )
							return Status._ERROR_DATABASE_ACCESS_FAILED;
						lastCreateMatter = Singleton<MatterCreator>.Instance.Create(matterId, context);
					}
					else
						lastCreateMatter = maitreImporter.ConvertMatter(importData.Matter);
				}

				return status;
			});
			return lastCreateMatter;
		}


		/// <summary>
		/// For example, request 42 with order number "A17" gives "A17_42".
		/// </summary>
		public static string CreateJobId( int requestId, string orderNumber ) { return string.Format("{0}_{1}", orderNumber, requestId); }

		public static bool TryParseJobId( string jobId, out int requestId, out string orderNumber )
		{
			orderNumber = null;
			requestId = 0;
			// The id must split into exactly two parts. "A17_42" yields "A17" and 42, while an
			// order number containing '_' gives more parts and returns false.
			string[] values = jobId.Split('_');
			if(values.Length != 2)
				return false;
			// orderNumber stays set even when the id part fails to parse.
			orderNumber = values[0];	
			return int.TryParse(values[1], out requestId);
		}


		/// <summary>
		/// Statuses that count as a pending request: Requested, InProgress and Ready.
		/// </summary>
		private static int[] s_AlreadyRequestedStatuses = { (int)JCRequestStatus.Requested, (int)JCRequestStatus.InProgress, (int)JCRequestStatus.Ready };
		/// <summary>
		/// Works in two steps. First it takes the ids of AsyncReport entries in a pending status
		/// from the index, returning false early when there are none. Then it loads those requests
		/// and matches the report link id and report id in their AsyncReportMetadata.
		/// </summary>
		public static bool IsReportAlreadyRequested( int reportLinkId, int reportId, Context context )
		{
			Criteria requestCriteria = new Criteria();
			requestCriteria.Add(new Criterion(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.OrderType, (int)JCRequestType.AsyncReport, Criterion.Operators.Equal));
			requestCriteria.Add(new Criterion(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.OrderStatus, s_AlreadyRequestedStatuses, Criterion.Operators.In));
			IndexedRequestCollection requests = new IndexedRequestCollection(context);
			List<Int32> requestIds = requests.GetIds(StandardAttributes.Id, requestCriteria, true);
			if ( !requestIds.Any() )
				return false;


			ThirdPartyDataCollection thirdPartyDatas = new ThirdPartyDataCollection(context);
			thirdPartyDatas.Load(new Criterion(ThirdPartyEntity.ThirdPartyData, StandardAttributes.Id, requestIds.ToArray(), Criterion.Operators.In));
			return thirdPartyDatas.Any(x => x.ObjectData.CastTo<AsyncReportMetadata>().ReportTemplateLinkId == reportLinkId && x.ObjectData.CastTo<AsyncReportMetadata>().ReportTemplateId == reportId);
		}
	}
}
