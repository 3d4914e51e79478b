/*
 * Holds static helpers for corporation records. It rebuilds the indexed search table and searches
 * it through criteria built from words, filters and extra criteria. It copies a corporation with
 * its child records and decides whether a minute book must be regenerated from the latest
 * modification dates. It also resolves names, legal systems and report prefixes, walks shareholder
 * chains, and attaches share accounts loaded in one batch. Nothing is cached: each method builds
 * its own collections from the given Context, and the share-operation groups are the only shared
 * state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Core.BusinessTools
{
	public class BTCorpo
	{
		/// <summary>
		/// Each group array below is created once and returned as the same instance by its public
		/// property, so writing to an element changes the group for every caller.
		/// </summary>
		private static ShareOperations[] m_ShareEmissionGroup = new ShareOperations[7]
		{
			ShareOperations.Emission,
			ShareOperations.Allocation,
			ShareOperations.BalanceInitialization,
			ShareOperations.Rolling,
			ShareOperations.Crystallization,
			ShareOperations.TreasuryBalance,
			ShareOperations.CallForPayment
		};

		private static ShareOperations[] m_ShareTransfertGroup = new ShareOperations[3]
		{
			ShareOperations.Transfert,
			ShareOperations.Transmission,
			ShareOperations.ChangeRegisteredHolder
		};

		private static ShareOperations[] m_ShareConversionGroup = new ShareOperations[4]
		{
			ShareOperations.Conversion,
			ShareOperations.Exchange,
			ShareOperations.Modification,
			ShareOperations.Redesignation
		};

		private static ShareOperations[] m_ShareSplitGroup = new ShareOperations[2]
		{
			ShareOperations.Split,
			ShareOperations.ReverseSplit
		};

		private static ShareOperations[] m_SharePurchaseGroup = new ShareOperations[4]
		{
			ShareOperations.Purchase,
			ShareOperations.ShareholderRedemption,
			ShareOperations.CompanyRedemption,
			ShareOperations.Cancellation
		};

		private static ShareOperations[] m_ShareBalanceGroup = new ShareOperations[4]
		{
			ShareOperations.StockBalance,
			ShareOperations.Consolidation,
			ShareOperations.CertificateReplacement,
			ShareOperations.CertificateReplacementFromLoss
		};

		private static ShareOperations[] m_ShareCapitalGroup = new ShareOperations[2]
		{
			ShareOperations.CapitalActionIncrease,
			ShareOperations.CapitalActionDecrease
		};

		/// <summary>
		/// Drops the indexes, syncs every CorporationInfo into its indexed copy in pages of 999,
		/// then recreates the indexes. If dropping fails, nothing is synced and that status is
		/// returned.
		/// </summary>
		public static Status FixIndexedCorporationInfos(Context context, IJCProgress progress)
		{
			Status result = Status.Success;
			result = DeleteCorporationInfoIndexes(context);
			if (result == Status.Success)
			{
				// Page size. The page count is count / 999 + 1. With 2500 records that is 3 pages,
				// at offsets 0, 999 and 1998. With 0 records one empty page is loaded.
				uint num = 999u;
				if (progress != null)
				{
					progress.Reset(CoreStrings.StepAppOptimization);
					progress.IncrementValue(null, "Mise à jour des informations corporatives indexés..");
				}
				CorporationInfoCollection corporationInfoCollection = new CorporationInfoCollection(context);
				long num2 = corporationInfoCollection.QueryCount(null);
				if (progress != null)
				{
					progress.Value = 0L;
					progress.Maximum = num2;
				}
				long num3 = num2 / num + 1;
				for (int i = 0; (long)i < num3; i++)
				{
					CorporationInfoCollection corporationInfoCollection2 = new CorporationInfoCollection(context);
					// Sorting by Id keeps the offset paging stable, so no record is skipped or
					// read twice between pages.
					corporationInfoCollection2.SortDescriptor.Add(CorporateEntities.CorporationInfo, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
					corporationInfoCollection2.Load((uint)i * num, num);
					foreach (CorporationInfo item2 in (Collection<CorporationInfo>)corporationInfoCollection2)
					{
						// Reuses the existing indexed row for this id when the creator returns
						// one; otherwise a new one is built and filled by SyncFrom.
						IndexedCorporationInfo indexedCorporationInfo = Singleton<IndexedCorporationInfoCreator>.Instance.Create(item2.Id, context) ?? new IndexedCorporationInfo(context);
						indexedCorporationInfo.SyncFrom(item2);
						if (progress != null)
						{
							progress.Value++;
						}
					}
				}
				// Indexes are recreated only after all rows are synced, and the result of this
				// step becomes the method's status.
				result = CreateCorporationInfoIndexes(context);
			}
			return result;
		}

		/// <summary>
		/// Uses the two-letter language of the context culture to choose the indexed data access,
		/// as the create, search and filter calls also do.
		/// </summary>
		public static Status DeleteCorporationInfoIndexes(Context context)
		{
			DAIndexedCorporationInfo dAIndexedCorporationInfo = new DAIndexedCorporationInfo(context.Storage, context.Culture.TwoLetterISOLanguageName);
			return dAIndexedCorporationInfo.DeleteIndexes();
		}

		public static Status CreateCorporationInfoIndexes(Context context)
		{
			DAIndexedCorporationInfo dAIndexedCorporationInfo = new DAIndexedCorporationInfo(context.Storage, context.Culture.TwoLetterISOLanguageName);
			return dAIndexedCorporationInfo.CreateIndexes();
		}

		/// <summary>
		/// Returns null instead of a partial collection when the load or query status is not zero.
		/// When attributes are given, only those are queried; otherwise full objects are loaded.
		/// </summary>
		public static IndexedCorporationInfoCollection SearchCorporationInfos(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, uint limit = 0u, uint offset = 0u)
		{
			IndexedCorporationInfoCollection indexedCorporationInfoCollection = new IndexedCorporationInfoCollection(context, searchWords);
			// A null criteria (nothing to filter on) is passed as is, so the whole index is read.
			Criteria criteria = BuildCriteria(searchWords, filters, additionalCriteria);
			indexedCorporationInfoCollection.SortDescriptor = sortDescriptor;
			Status status = Status.Success;
			status = ((attributes != null) ? indexedCorporationInfoCollection.Query(attributes, criteria, offset, limit) : indexedCorporationInfoCollection.Load(criteria, offset, limit));
			if (status != 0)
			{
				indexedCorporationInfoCollection = null;
			}
			return indexedCorporationInfoCollection;
		}

		/// <summary>
		/// Returns only ids of matching indexed rows, read from idAttribute, using the same
		/// criteria rules as the search.
		/// </summary>
		public static List<int> SearchCorporationInfoIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum idAttribute = null)
		{
			IndexedCorporationInfoCollection indexedCorporationInfoCollection = new IndexedCorporationInfoCollection(context, searchWords);
			Criteria criteria = BuildCriteria(searchWords, filters, additionalCriteria);
			indexedCorporationInfoCollection.SortDescriptor = sortDescriptor;
			return indexedCorporationInfoCollection.GetIds(idAttribute, criteria, false);
		}

		public static long CountCorporationInfos(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
		{
			IndexedCorporationInfoCollection indexedCorporationInfoCollection = new IndexedCorporationInfoCollection(context, searchWords);
			Criteria criteria = BuildCriteria(searchWords, filters, additionalCritria);
			return indexedCorporationInfoCollection.QueryCount(criteria);
		}

		public static IndexedCorporationInfoFilters CreateFilters(Context context)
		{
			IndexedCorporationInfoFilters indexedCorporationInfoFilters = new IndexedCorporationInfoFilters(context);
			indexedCorporationInfoFilters.Initialize(true);
			return indexedCorporationInfoFilters;
		}

		/// <summary>
		/// Does nothing unless the permission manager says the user could access
		/// IndexedCorporationInfo.
		/// </summary>
		public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
		{
			if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(IndexedCorporationInfo), 1, context))
			{
				DAIndexedCorporationInfo dataAccess = new DAIndexedCorporationInfo(context.Storage, context.Culture.TwoLetterISOLanguageName);
				// When syncWithSearchWordsOnly is true, the filters themselves are left out of the
				// criteria, so they are synced against the search words and extra criteria alone.
				Criteria criteria = BuildCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);
				BTFilter.SyncFilters(typeof(IndexedCorporationInfo), dataAccess, criteria, filters, context);
			}
		}

		/// <summary>
		/// Each non-blank word gives one group, "search string similar to the word OR actor name
		/// like the word", and the groups are ANDed together. Filters and extra criteria are then
		/// ANDed on. For words {"acme", " ", "inc"}, the blank is skipped and the row must match
		/// both acme and inc. Returns null when nothing was added.
		/// </summary>
		public static Criteria BuildCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
		{
			Criteria criteria = new Criteria();
			if (searchWords != null)
			{
				string[] array = searchWords;
				foreach (string text in array.Where((string x) => !string.IsNullOrWhiteSpace(x)))
				{
					Criteria criteria2 = new Criteria();
					criteria2.Add(new Criterion(IndexedDataEntity.CorporationInfo, StandardIndexedAttributes.SearchString, text, Criterion.Operators.Similar), Criteria.LogicalOperartors.And);
					criteria2.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, text, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
					criteria.Add(criteria2, Criteria.LogicalOperartors.And);
				}
			}
			if (filters != null)
			{
				criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
			}
			if (additionalCritria != null)
			{
				criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
			}
			if (!criteria.IsEmpty)
			{
				return criteria;
			}
			return null;
		}

		/// <summary>
		/// Each Transfert method builds new child objects in the given context, points them at
		/// corpo and adds them to its collection. The source items are only read.
		/// </summary>
		public static void TransfertAccountants(Context context, CorporationInfo corpo, IEnumerable<Accountant> accountantCollection)
		{
			foreach (Accountant accountant in accountantCollection)
			{
				Accountant item = new Accountant(context)
				{
					Corporation = corpo,
					AccountantFirm = accountant.AccountantFirm,
					Contact = accountant.Contact,
					Role = accountant.Role,
					Start = accountant.Start,
					End = accountant.End
				};
				corpo.Accountants.Add(item);
			}
		}

		/// <summary>
		/// Administrators are rebuilt through CreateNewDirector, keeping actor, function and date
		/// range.
		/// </summary>
		public static void TransfertAdministrators(Context context, CorporationInfo corpo, IEnumerable<CorpoActor> administratorCollection)
		{
			foreach (CorpoActor administrator in administratorCollection)
			{
				CorpoActor corpoActor = BTCorpoActor.CreateNewDirector(administrator.Actor, corpo, administrator.FunctionRef);
				corpoActor.Start = administrator.Start;
				corpoActor.End = administrator.End;
				corpo.CorpoActors.Add(corpoActor);
			}
		}

		public static void TransfertBankInfos(Context context, CorporationInfo corpo, IEnumerable<BankInfo> bankInfoCollection)
		{
			foreach (BankInfo bankInfo in bankInfoCollection)
			{
				BankInfo item = new BankInfo(context)
				{
					Bank = bankInfo.Bank,
					Contact = bankInfo.Contact,
					Corporation = corpo,
					End = bankInfo.End,
					Start = bankInfo.Start,
					Sucursal = bankInfo.Sucursal
				};
				corpo.BankInfos.Add(item);
			}
		}

		/// <summary>
		/// Items here are rebuilt through CreateNewOfficer. CopyCorpo feeds this method from
		/// GetDirectors, which selects IsOfficer actors.
		/// </summary>
		public static void TransfertDirectors(Context context, CorporationInfo corpo, IEnumerable<CorpoActor> officerCollection)
		{
			foreach (CorpoActor officer in officerCollection)
			{
				CorpoActor corpoActor = BTCorpoActor.CreateNewOfficer(officer.Actor, corpo, officer.FunctionRef);
				corpoActor.Start = officer.Start;
				corpoActor.End = officer.End;
				corpo.CorpoActors.Add(corpoActor);
			}
		}

		public static void TransfertMerges(Context context, CorporationInfo corpo, IEnumerable<Merge> mergeCollection)
		{
			foreach (Merge merge in mergeCollection)
			{
				Merge item = new Merge(context)
				{
					Corporation = corpo,
					MergeDate = merge.MergeDate,
					MergedCorporation = merge.MergedCorporation
				};
				corpo.Merges.Add(item);
			}
		}

		public static void TransfertOtherNames(Context context, CorporationInfo corpo, IEnumerable<OtherName> othernameCollection)
		{
			foreach (OtherName othername in othernameCollection)
			{
				OtherName item = new OtherName(context)
				{
					Corporation = corpo,
					End = othername.End,
					Name = othername.Name,
					Start = othername.Start
				};
				corpo.OtherNames.Add(item);
			}
		}

		/// <summary>
		/// Copying of each category is left to BTShareCategory.CopyShareCategory.
		/// </summary>
		public static void TransfertShareCategories(Context context, CorporationInfo corpo, IEnumerable<ShareCategory> shareCategoryCollection)
		{
			foreach (ShareCategory shareCategory in shareCategoryCollection)
			{
				corpo.ShareCategories.Add(BTShareCategory.CopyShareCategory(context, corpo, shareCategory));
			}
		}

		public static void TransfertShareholders(Context context, CorporationInfo corpo, IEnumerable<CorpoActor> shareholderCollection)
		{
			foreach (CorpoActor shareholder in shareholderCollection)
			{
				// Shareholders keep their actor and date range but no function.
				CorpoActor corpoActor = BTCorpoActor.CreateNewShareholder(shareholder.Actor, corpo);
				corpoActor.Start = shareholder.Start;
				corpoActor.End = shareholder.End;
				corpo.CorpoActors.Add(corpoActor);
			}
		}

		/// <summary>
		/// Loads at most one row: the corporation's share transaction with the newest ModifiedOn,
		/// null dates last. Returns null when there is none.
		/// </summary>
		public static ShareTransaction GetLastTransactionModified(Context context, CorporationInfo corpo)
		{
			ShareTransactionCollection shareTransactionCollection = new ShareTransactionCollection(context);
			Criteria criteria = new Criteria();
			criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.CorporationId, corpo.Id));
			shareTransactionCollection.SortDescriptor.Add(CorporateEntities.ShareTransaction, TrackingAttributes.ModifiedOn, SortOrder.Descending, SortNullOptions.NullsLast);
			shareTransactionCollection.MaxCount = 1;
			shareTransactionCollection.Load(criteria, 0u, 1u);
			return shareTransactionCollection.FirstOrDefault();
		}

		/// <summary>
		/// Returns true when the matter or document cannot be loaded. A document with no ModifiedOn
		/// is treated as DateTime.MinValue, so any later change asks for an update.
		/// </summary>
		public static bool MinutebookNeedsUpdate(Context context, int matterId, int jaltetroDocId)
		{
			Matter matter = Singleton<MatterCreator>.Instance.Create(matterId, context);
			JaltetroDoc jaltetroDoc = Singleton<JaltetroDocCreator>.Instance.Create(jaltetroDocId, context);
			if (matter == null || jaltetroDoc == null)
			{
				return true;
			}
			// A matter that is not a CorporateBookMatter becomes null here and so also returns
			// true.
			return MinutebookNeedsUpdate(context, matter as CorporateBookMatter, jaltetroDoc.ModifiedOn.GetValueOrDefault());
		}

		/// <summary>
		/// Checks run in order and stop at the first date later than lastGenerationDate: the matter
		/// itself, then the newest share transaction, corporate function and linked actor. For
		/// example, a transaction modified an hour after generation returns true even if the matter
		/// is older.
		/// </summary>
		public static bool MinutebookNeedsUpdate(Context context, CorporateBookMatter corpoMatter, DateTime lastGenerationDate)
		{
			if (corpoMatter == null)
			{
				return true;
			}
			if (corpoMatter.ModifiedOn > lastGenerationDate)
			{
				return true;
			}
			// When no corporation is linked to the matter's actor, only the matter date counts.
			CorporationInfo corpoInfoFromActorId = GetCorpoInfoFromActorId(corpoMatter.ForActorId, context);
			if (corpoInfoFromActorId != null)
			{
				ShareTransaction lastTransactionModified = GetLastTransactionModified(context, corpoInfoFromActorId);
				if (lastTransactionModified != null && lastTransactionModified.ModifiedOn > lastGenerationDate)
				{
					return true;
				}
				BusinessObject lastFunctionModified = GetLastFunctionModified(context, corpoInfoFromActorId);
				if (lastFunctionModified != null && lastFunctionModified.ModifiedOn > lastGenerationDate)
				{
					return true;
				}
				Actor lastFunctionActorModified = GetLastFunctionActorModified(context, corpoInfoFromActorId.Id);
				if (lastFunctionActorModified != null && lastFunctionActorModified.ModifiedOn > lastGenerationDate)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Uses the same query as GetLastTransactionModified: newest ModifiedOn first, one row.
		/// </summary>
		public static ShareTransaction GetLastTransactionRegistered(Context context, CorporationInfo corpo)
		{
			ShareTransactionCollection shareTransactionCollection = new ShareTransactionCollection(context);
			Criteria criteria = new Criteria();
			criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.CorporationId, corpo.Id));
			shareTransactionCollection.SortDescriptor.Add(CorporateEntities.ShareTransaction, TrackingAttributes.ModifiedOn, SortOrder.Descending, SortNullOptions.NullsLast);
			shareTransactionCollection.MaxCount = 1;
			shareTransactionCollection.Load(criteria, 0u, 1u);
			return shareTransactionCollection.FirstOrDefault();
		}

		/// <summary>
		/// Loads the corporation's CorpoActor with the newest ModifiedOn (nulls last) and returns
		/// it, or null when the corporation has none.
		/// </summary>
		public static BusinessObject GetLastFunctionModified(Context context, CorporationInfo corpo)
		{
			BusinessObject businessObject = null;
			CorpoActorCollection corpoActorCollection = new CorpoActorCollection(context);
			Criteria criteria = new Criteria();
			criteria.Add(new Criterion(CorporateEntities.CorpoActor, CorpoActorAttributes.CorporationId, corpo.Id));
			corpoActorCollection.SortDescriptor.Add(CorporateEntities.CorpoActor, TrackingAttributes.ModifiedOn, SortOrder.Descending, SortNullOptions.NullsLast);
			corpoActorCollection.Load(criteria, 0u, 1u);
			CorpoActor corpoActor = corpoActorCollection.FirstOrDefault();
			if (corpoActor != null && (businessObject == null || businessObject.ModifiedOn.GetValueOrDefault(DateTime.MinValue) < corpoActor.ModifiedOn.GetValueOrDefault(DateTime.MinValue)))
			{
				businessObject = corpoActor;
			}
			return businessObject;
		}

		/// <summary>
		/// Collects the distinct actor ids linked to the corporation and returns the most recently
		/// modified of those actors.
		/// </summary>
		public static Actor GetLastFunctionActorModified(Context context, int corpoId)
		{
			HashSet<int> hashSet = new HashSet<int>();
			CorpoActorCollection corpoActorCollection = new CorpoActorCollection(context);
			List<int> ids = corpoActorCollection.GetIds(CorpoActorAttributes.ActorId, new Criterion(CorporateEntities.CorpoActor, CorpoActorAttributes.CorporationId, corpoId), true);
			if (ids != null)
			{
				hashSet.AddRange(ids);
			}
			ActorCollection actorCollection = new ActorCollection(context);
			actorCollection.SortDescriptor.Add(OBVATO.Core.DataObjects.BusinessEntity.Actor, TrackingAttributes.ModifiedOn, SortOrder.Descending, SortNullOptions.NullsLast);
			actorCollection.MaxCount = 1;
			// Skips the query when no actor is linked, so no IN clause is built from an empty id
			// array.
			if (hashSet.Count > 0)
			{
				actorCollection.Load(new Criterion(OBVATO.Core.DataObjects.BusinessEntity.Actor, StandardAttributes.Id, hashSet.ToArray(), Criterion.Operators.In), 0u, 1u);
			}
			return actorCollection.FirstOrDefault();
		}

		/// <summary>
		/// Creates a corporation under newParent that copies the listed scalar fields. Its child
		/// collections are then rebuilt through the Transfert methods, so the copy owns new child
		/// objects instead of sharing the source's.
		/// </summary>
		public static CorporationInfo CopyCorpo(Context context, MoralActor newParent, CorporationInfo corpo)
		{
			CorporationInfo corporationInfo = new CorporationInfo(newParent)
			{
				AddressForService = corpo.AddressForService,
				AddressForServiceContact = corpo.AddressForServiceContact,
				BookNumber = corpo.BookNumber,
				Checker = corpo.Checker,
				CheckerFirm = corpo.CheckerFirm,
				CurrentLegalSystem = corpo.CurrentLegalSystem,
				EndReason = corpo.EndReason,
				FinancialYearEnd = corpo.FinancialYearEnd,
				HasBoardPowerWithdrawn = corpo.HasBoardPowerWithdrawn,
				HasUnanimousShareholderAgreement = corpo.HasUnanimousShareholderAgreement,
				ImmatriculationDate = corpo.ImmatriculationDate,
				IntialLegalSystem = corpo.IntialLegalSystem,
				IsFinancialStatementChecked = corpo.IsFinancialStatementChecked,
				LegalForm = corpo.LegalForm,
				NumberEmployees = corpo.NumberEmployees,
				PlaceOfIssue = corpo.PlaceOfIssue,
				ShareTransfertNextNumber = corpo.ShareTransfertNextNumber,
				UnanimousShareholderAgreementSignDate = corpo.UnanimousShareholderAgreementSignDate
			};
			TransfertAccountants(context, corporationInfo, corpo.Accountants);
			TransfertAdministrators(context, corporationInfo, GetAdministrators(corpo));
			TransfertBankInfos(context, corporationInfo, corpo.BankInfos);
			TransfertDirectors(context, corporationInfo, GetDirectors(corpo));
			TransfertMerges(context, corporationInfo, corpo.Merges);
			TransfertOtherNames(context, corporationInfo, corpo.OtherNames);
			TransfertShareCategories(context, corporationInfo, corpo.ShareCategories);
			TransfertShareholders(context, corporationInfo, GetShareholders(corpo));
			return corporationInfo;
		}

		/// <summary>
		/// Looks up the minute-book published file linked to the corporation's actor as a
		/// MoralActor. Returns null when the load status is not zero.
		/// </summary>
		[Obsolete("Utiliser GetVirtualMinuteBookFile(Matter matter) dans BTMatter")]
		public static PublishedFile GetVirtualMinuteBookFile(CorporationInfo corpo)
		{
			PublishedFile publishedFile = new PublishedFile(corpo.Context);
			Criteria criteria = new Criteria();
			criteria.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.LinkToClassId, ClassIds.Get(typeof(MoralActor))));
			criteria.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.LinkToObjectId, corpo.ActorId), Criteria.LogicalOperartors.And);
			criteria.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.FileType, PublishedFileType.MinuteBook), Criteria.LogicalOperartors.And);
			if (publishedFile.Load(criteria) != 0)
			{
				return null;
			}
			return publishedFile;
		}

		/// <summary>
		/// True only when the file loads and has a non-empty RemoteFileKey.
		/// </summary>
		[Obsolete("Utiliser HasVirtualMinuteBookFile(Matter matter) dans BTMatter")]
		public static bool HasVirtualMinuteBookFile(CorporationInfo corpo)
		{
			PublishedFile publishedFile = new PublishedFile(corpo.Context);
			Criteria criteria = new Criteria();
			criteria.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.LinkToClassId, ClassIds.Get(typeof(MoralActor))));
			criteria.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.LinkToObjectId, corpo.ActorId), Criteria.LogicalOperartors.And);
			criteria.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.FileType, PublishedFileType.MinuteBook), Criteria.LogicalOperartors.And);
			if (publishedFile.Load(criteria) != 0)
			{
				return false;
			}
			return !string.IsNullOrEmpty(publishedFile.RemoteFileKey);
		}

		/// <summary>
		/// With isActiveOnly, loads every minute-book file and counts those with a RemoteFileKey in
		/// memory. Otherwise the count is done by the query.
		/// </summary>
		[Obsolete("Utiliser GetVirtualMinuteBookCount(Context context, bool isActiveOnly) dans BTMatter")]
		public static long GetVirtualMinuteBookCount(Context context, bool isActiveOnly)
		{
			Criteria criteria = new Criteria();
			criteria.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.FileType, PublishedFileType.MinuteBook));
			PublishedFileCollection publishedFileCollection = new PublishedFileCollection(context);
			if (isActiveOnly)
			{
				publishedFileCollection.Load(criteria);
				return publishedFileCollection.Count((PublishedFile x) => !string.IsNullOrEmpty(x.RemoteFileKey));
			}
			return publishedFileCollection.QueryCount(criteria);
		}

		/// <summary>
		/// The actor must load first. Returns the first corporation whose ActorId matches, or null.
		/// </summary>
		public static CorporationInfo GetCorpoInfoFromActorId(int actorId, Context context)
		{
			CorporationInfoCollection corporationInfoCollection = new CorporationInfoCollection(context);
			Actor actor = Singleton<ActorCreator>.Instance.Create(actorId, context);
			if (actor != null && corporationInfoCollection.Load(new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, actor.Id)) == Status.Success)
			{
				return corporationInfoCollection.FirstOrDefault();
			}
			return null;
		}

		/// <summary>
		/// Prefix precedence: division code, then country code, each followed by "-", then the
		/// stored ReportPrefix. A division "QC" gives "QC-". A blank division with country "CA"
		/// gives "CA-". Returns an empty string when the context or legal system is missing or the
		/// system fails to load.
		/// </summary>
		public static string GetReportPrefix(LocalizableString legalSystem, Context context)
		{
			if (!Preconditions.Create().Requires(context != null, "context must be defined.").CheckNoThrowException())
			{
				return string.Empty;
			}
			if (legalSystem == null)
			{
				return string.Empty;
			}
			CorpoLegalSystem corpoLegalSystem = new CorpoLegalSystem(context);
			if (corpoLegalSystem.Load(new Criterion(CorporateEntities.CorpoLegalSystem, CorpoLegalSystemAttributes.NameId, legalSystem.Id)) != 0)
			{
				return string.Empty;
			}
			if (!string.IsNullOrEmpty(corpoLegalSystem.Metadata.DivisionCode))
			{
				return corpoLegalSystem.Metadata.DivisionCode + "-";
			}
			if (!string.IsNullOrEmpty(corpoLegalSystem.Metadata.CountryIsoCode))
			{
				return corpoLegalSystem.Metadata.CountryIsoCode + "-";
			}
			return corpoLegalSystem.ReportPrefix;
		}

		/// <summary>
		/// Returns "" when corpo or its actor is null. Names come first from other names of type
		/// SystemId 1, then from the actor's display name.
		/// </summary>
		public static string GetCorporationName(CorporationInfo corpo, DateTime? date)
		{
			if (corpo == null || corpo.Actor == null)
			{
				return "";
			}
			IEnumerable<OtherName> enumerable = corpo.OtherNames.Where((OtherName x) => x.Type != null && x.Type.SystemId == 1);
			if (enumerable.Any())
			{
				// Other names are ordered by End date, newest first, with open-ended names (null
				// End) treated as DateTime.MaxValue so they come first. The first whose range
				// contains the date, or today when no date is given, is returned.
				foreach (OtherName item in enumerable.OrderByDescending((OtherName x) => x.End ?? DateTime.MaxValue))
				{
					if (new DateRange(item.Start, item.End).Include(date ?? DateTime.Today))
					{
						return item.Name;
					}
				}
			}
			string text = corpo.Actor.DisplayName;
			// A bilingual name is built only when NameEn is set and differs from Name, ignoring
			// case.
			if (corpo.Actor != null && !string.IsNullOrEmpty(corpo.Actor.NameEn) && !corpo.Actor.Name.Equals(corpo.Actor.NameEn, StringComparison.OrdinalIgnoreCase))
			{
				bool flag = CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "en";
				// English goes first only for an English UI culture, unless the legal system's
				// report prefix starts with "QC". For example, prefix "QC-" gives "Name / NameEn"
				// even in English.
				if (flag && corpo.CurrentLegalSystem != null && GetReportPrefix(corpo.CurrentLegalSystem, corpo.Context).StartsWith("QC", StringComparison.OrdinalIgnoreCase))
				{
					flag = false;
				}
				MoralActor actor = corpo.Actor;
				if (flag)
				{
					text = actor.NameEn + " / " + actor.Name;
				}
				else
				{
					text = actor.Name + " / " + actor.NameEn;
				}
			}
			return text;
		}

		/// <summary>
		/// Returns the first LegalForm whose name id matches, or null when the input is null or the
		/// load status is not zero.
		/// </summary>
		public static LegalForm GetLegalFormBOFromLocalizableString(LocalizableString legalFormLS, Context context)
		{
			if (legalFormLS == null)
			{
				return null;
			}
			LegalFormCollection legalFormCollection = new LegalFormCollection(context);
			if (legalFormCollection.Load(new Criterion(CorporateEntities.LegalForm, LegalFormAttributes.NameId, legalFormLS.Id)) != 0)
			{
				return null;
			}
			return legalFormCollection.FirstOrDefault();
		}

		/// <summary>
		/// For a legal form with a system name whose SystemId is not 8, only legal systems linked
		/// to this form or to no form are loaded. Otherwise the criteria stay null and all legal
		/// systems are loaded. Returns null when the load fails.
		/// </summary>
		public static IEnumerable<CorpoLegalSystem> GetLegalSystemFromLegalForm(LegalForm legalForm)
		{
			CorpoLegalSystemCollection corpoLegalSystemCollection = new CorpoLegalSystemCollection(legalForm.Context);
			Criteria criteria = null;
			if (legalForm.Name.IsSystem && legalForm.Name.SystemId != 8)
			{
				criteria = new Criteria();
				criteria.Add(new Criterion(CorporateEntities.CorpoLegalSystem, CorpoLegalSystemAttributes.LegalFormId, legalForm.Id));
				criteria.Add(new Criterion(CorporateEntities.CorpoLegalSystem, CorpoLegalSystemAttributes.LegalFormId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or);
			}
			if (corpoLegalSystemCollection.Load(criteria) != 0)
			{
				return null;
			}
			// Tracking is stopped on the loaded collection before its items are copied into a
			// plain list.
			corpoLegalSystemCollection.Tracker.Stop();
			return corpoLegalSystemCollection.ToList();
		}

		public static CorpoLegalSystem GetLegalSystemBOFromLocalizableString(LocalizableString legalSystem, Context context)
		{
			if (!Preconditions.Create().Requires(context != null, "context must be defined.").CheckNoThrowException())
			{
				return null;
			}
			if (legalSystem == null)
			{
				return null;
			}
			CorpoLegalSystem corpoLegalSystem = new CorpoLegalSystem(context);
			if (corpoLegalSystem.Load(new Criterion(CorporateEntities.CorpoLegalSystem, CorpoLegalSystemAttributes.NameId, legalSystem.Id)) != 0)
			{
				return null;
			}
			return corpoLegalSystem;
		}

		public static string GetLegalFormSystemName(LegalForm legalForm)
		{
			return legalForm.Name.Values["sys"];
		}

		/// <summary>
		/// Maps a Canadian legal system's division code to the matching enterprise-number id type.
		/// Any other country, an empty division, an unknown code or a missing legal system gives
		/// null.
		/// </summary>
		public static int? GetDivisionIdNumberFromLegalSystem(LocalizableString legalSystemLS, Context context)
		{
			CorpoLegalSystem corpoLegalSystem = GetLegalSystemBOFromLocalizableString(legalSystemLS, context);
			if (corpoLegalSystem != null)
			{
				LegalSystemMetadata metadata = corpoLegalSystem.Metadata;
				if (metadata != null && metadata.CountryIsoCode == "CA" && !string.IsNullOrEmpty(metadata.DivisionCode))
				{
					if (metadata.DivisionCode == "AB")
					{
						return MoralActorIdNumbersSystemIds.AlbertaEnterpriseNumber;
					}
					if (metadata.DivisionCode == "BC")
					{
						return MoralActorIdNumbersSystemIds.BCEnterpriseNumber;
					}
					if (metadata.DivisionCode == "MB")
					{
						return MoralActorIdNumbersSystemIds.ManitobaEnterpriseNumber;
					}
					if (metadata.DivisionCode == "NB")
					{
						return MoralActorIdNumbersSystemIds.NBEnterpriseNumber;
					}
					if (metadata.DivisionCode == "NL")
					{
						return MoralActorIdNumbersSystemIds.NewfoundlandEnterpriseNumber;
					}
					if (metadata.DivisionCode == "NS")
					{
						return MoralActorIdNumbersSystemIds.NovaScotiaEnterpriseNumber;
					}
					if (metadata.DivisionCode == "NT")
					{
						return MoralActorIdNumbersSystemIds.NTEnterpriseNumber;
					}
					if (metadata.DivisionCode == "NU")
					{
						return MoralActorIdNumbersSystemIds.NunavutEnterpriseNumber;
					}
					if (metadata.DivisionCode == "ON")
					{
						return MoralActorIdNumbersSystemIds.OntarioEnterpriseNumber;
					}
					if (metadata.DivisionCode == "PE")
					{
						return MoralActorIdNumbersSystemIds.PEIEnterpriseNumber;
					}
					if (metadata.DivisionCode == "QC")
					{
						return MoralActorIdNumbersSystemIds.QuebecEnterpriseNumber;
					}
					if (metadata.DivisionCode == "SK")
					{
						return MoralActorIdNumbersSystemIds.SaskatchewanEnterpriseNumber;
					}
					if (metadata.DivisionCode == "YT")
					{
						return MoralActorIdNumbersSystemIds.YukonEnterpriseNumber;
					}
				}
			}
			return null;
		}

		public static ShareOperations[] ShareEmissionGroup => m_ShareEmissionGroup;

		public static ShareOperations[] ShareTransfertGroup => m_ShareTransfertGroup;

		public static ShareOperations[] ShareConversionGroup => m_ShareConversionGroup;

		public static ShareOperations[] ShareSplitGroup => m_ShareSplitGroup;

		public static ShareOperations[] SharePurchaseGroup => m_SharePurchaseGroup;

		public static ShareOperations[] ShareBalanceGroup => m_ShareBalanceGroup;

		public static ShareOperations[] ShareCapitalGroup => m_ShareCapitalGroup;

		/// <summary>
		/// Returns living shareholders, one per actor, followed after each one by the shareholders
		/// of the corporation that actor represents, recursively.
		/// </summary>
		public static List<CorpoActor> GetShareholdersAndSubShareholders(CorporationInfo corpoInfo, HashSet<int> recursionChecker = null)
		{
			List<CorpoActor> list = new List<CorpoActor>();
			// The shared recursionChecker holds actor ids already visited, starting with this
			// corporation's actor. An actor seen before is still listed but not expanded again, so
			// a cycle such as A owning B owning A stops.
			recursionChecker = recursionChecker ?? new HashSet<int>();
			recursionChecker.Add(corpoInfo.ActorId);
			// Only holdings alive at DateTime.Now count. Grouping by ActorId keeps one CorpoActor
			// per actor at this level.
			IGrouping<int, CorpoActor>[] array = (from x in GetShareholders(corpoInfo)
				where x.IsAlive(DateTime.Now)
				group x by x.ActorId).ToArray();
			foreach (IGrouping<int, CorpoActor> grouping in array)
			{
				CorpoActor corpoActor = grouping.FirstOrDefault();
				if (corpoActor == null)
				{
					continue;
				}
				list.Add(corpoActor);
				// Only moral actors are expanded, and only if this is their first visit.
				if (!recursionChecker.Add(corpoActor.ActorId) || !(corpoActor.Actor is MoralActor))
				{
					continue;
				}
				CorporationInfo corpoInfoFromActorId = GetCorpoInfoFromActorId(corpoActor.ActorId, corpoActor.Context);
				if (corpoInfoFromActorId != null)
				{
					list.AddRange(GetShareholdersAndSubShareholders(corpoInfoFromActorId, recursionChecker));
				}
			}
			return list;
		}

		/// <summary>
		/// Gives each shareholder an Accounts collection made from the preloaded accounts whose
		/// CorpoActorId matches. A shareholder with no match gets an empty one. Meant to follow
		/// LoadRelatedShareAccount, so all accounts come from one query.
		/// </summary>
		public static void AssignShareAccount(CorpoActorCollection shareholders, IEnumerable<ShareAccount> accounts)
		{
			ILookup<int, ShareAccount> lookup = accounts.ToLookup((ShareAccount x) => x.CorpoActorId);
			foreach (CorpoActor item in (Collection<CorpoActor>)shareholders)
			{
				ShareAccountCollection shareAccountCollection = new ShareAccountCollection(item, ShareAccountAttributes.CorpoActorId, loaded: true, shareholders.Context);
				// Tracking is stopped while the accounts are added and restarted afterwards.
				shareAccountCollection.Tracker.Stop();
				if (lookup.Contains(item.Id))
				{
					foreach (ShareAccount item2 in lookup[item.Id])
					{
						shareAccountCollection.Add(item2);
					}
				}
				// Marked as loaded so the collection does not query the store for its accounts
				// again.
				shareAccountCollection.NeedsToBeLoaded = false;
				shareAccountCollection.Tracker.Start();
				// The shareholder's tracker is paused only around the Accounts assignment.
				item.Tracker.Pause();
				item.Accounts = shareAccountCollection;
				item.Tracker.Resume();
			}
		}

		/// <summary>
		/// Loads every share account for the shareholders' distinct ids in one IN query. An empty
		/// input returns an empty collection without querying.
		/// </summary>
		public static ShareAccountCollection LoadRelatedShareAccount(CorpoActorCollection shareholders)
		{
			ShareAccountCollection shareAccountCollection = new ShareAccountCollection(shareholders.Context);
			if (shareholders.Count > 0)
			{
				Criteria criteria = new Criteria();
				Criterion criterion = new Criterion(CorporateEntities.ShareAccount, ShareAccountAttributes.CorpoActorId, (from x in shareholders
					select x.Id).Distinct().ToArray(), Criterion.Operators.In);
				criteria.Add(criterion, Criteria.LogicalOperartors.And);
				shareAccountCollection.Load(criteria);
			}
			return shareAccountCollection;
		}

		/// <summary>
		/// Builds fallback metadata from a legal-system id. Every case sets country "CA". Ids 2, 3,
		/// 11 and 13 get an empty division, 7, 16 and 17 get "ON", and all others, including
		/// unknown ids, get "QC". For example, id 7 gives {501, 502, 503, 504, 505, 506, 514} with
		/// division "ON", and id 8 gives {503, 504, 505, 506} with "QC".
		/// </summary>
		internal static LegalSystemMetadata CreateDefaultLegalSystemMetadata(int systemId)
		{
			LegalSystemMetadata legalSystemMetadata = new LegalSystemMetadata();
			switch (systemId)
			{
			case 0:
			case 1:
			case 4:
				legalSystemMetadata.ReportSystemIds = new List<int> { 501, 502, 503, 504, 505, 506 };
				legalSystemMetadata.CountryIsoCode = "CA";
				legalSystemMetadata.DivisionCode = "QC";
				break;
			case 5:
				legalSystemMetadata.ReportSystemIds = new List<int> { 501, 502, 503, 504, 505, 506 };
				legalSystemMetadata.CountryIsoCode = "CA";
				legalSystemMetadata.DivisionCode = "QC";
				break;
			case 6:
			case 9:
				legalSystemMetadata.ReportSystemIds = new List<int> { 501, 503, 504, 505, 506 };
				legalSystemMetadata.CountryIsoCode = "CA";
				legalSystemMetadata.DivisionCode = "QC";
				break;
			case 8:
				legalSystemMetadata.ReportSystemIds = new List<int> { 503, 504, 505, 506 };
				legalSystemMetadata.CountryIsoCode = "CA";
				legalSystemMetadata.DivisionCode = "QC";
				break;
			case 2:
			case 3:
				legalSystemMetadata.ReportSystemIds = new List<int> { 501, 502, 503, 504, 505, 506 };
				legalSystemMetadata.CountryIsoCode = "CA";
				legalSystemMetadata.DivisionCode = "";
				break;
			case 7:
				legalSystemMetadata.ReportSystemIds = new List<int> { 501, 502, 503, 504, 505, 506 };
				legalSystemMetadata.CountryIsoCode = "CA";
				legalSystemMetadata.DivisionCode = "ON";
				break;
			case 17:
				legalSystemMetadata.ReportSystemIds = new List<int> { 503, 504, 505, 506 };
				legalSystemMetadata.CountryIsoCode = "CA";
				legalSystemMetadata.DivisionCode = "ON";
				break;
			case 16:
				legalSystemMetadata.ReportSystemIds = new List<int> { 501, 503, 504, 505, 506 };
				legalSystemMetadata.CountryIsoCode = "CA";
				legalSystemMetadata.DivisionCode = "ON";
				break;
			case 13:
				legalSystemMetadata.ReportSystemIds = new List<int> { 501, 502, 503, 504, 505, 506 };
				legalSystemMetadata.CountryIsoCode = "CA";
				legalSystemMetadata.DivisionCode = "";
				break;
			case 14:
				legalSystemMetadata.ReportSystemIds = new List<int> { 501, 503, 504, 505, 506 };
				legalSystemMetadata.CountryIsoCode = "CA";
				legalSystemMetadata.DivisionCode = "QC";
				break;
			case 11:
				legalSystemMetadata.ReportSystemIds = new List<int> { 507, 508, 505, 506 };
				legalSystemMetadata.CountryIsoCode = "CA";
				legalSystemMetadata.DivisionCode = "";
				break;
			case 10:
			case 12:
				legalSystemMetadata.ReportSystemIds = new List<int> { 507, 508, 505, 506 };
				legalSystemMetadata.CountryIsoCode = "CA";
				legalSystemMetadata.DivisionCode = "QC";
				break;
			case 15:
				legalSystemMetadata.ReportSystemIds = new List<int> { 501, 503, 505, 506 };
				legalSystemMetadata.CountryIsoCode = "CA";
				legalSystemMetadata.DivisionCode = "QC";
				break;
			default:
				legalSystemMetadata.ReportSystemIds = new List<int> { 501, 502, 503, 504, 505, 506 };
				legalSystemMetadata.CountryIsoCode = "CA";
				legalSystemMetadata.DivisionCode = "QC";
				break;
			}
			// Adds 514 after the switch, only for ids 0, 2, 3, 4, 5 and 7.
			if ((systemId == 0 || systemId == 2 || systemId == 3 || systemId == 4 || systemId == 5 || systemId == 7) && legalSystemMetadata.ReportSystemIds != null)
			{
				legalSystemMetadata.ReportSystemIds.Add(514);
			}
			return legalSystemMetadata;
		}

		/// <summary>
		/// Returns 1 for a Quebec legal system and 2 otherwise. A corporation with no legal system
		/// is checked as -1.
		/// </summary>
		public static int GetDefaultRegisterKey(CorporationInfo corpo)
		{
			if (CorporateLegalSystemSystemIds.IsQuebec((corpo.CurrentLegalSystem != null) ? corpo.CurrentLegalSystem.SystemId : (-1)))
			{
				return 1;
			}
			return 2;
		}

		/// <summary>
		/// Clears title and function on every CorpoActor with no title, or whose title's SystemId
		/// is absent from the title list for the corporation's current legal form. The list is
		/// computed once before the loop.
		/// </summary>
		public static void ResetCorpoActorFromNewLegalForm(CorporationInfo corpoInfo)
		{
			IEnumerable<ClassificationItem> titleList = BTCorpoActor.GetTitleList(corpoInfo, corpoInfo.Context);
			foreach (CorpoActor corpoActor in corpoInfo.CorpoActors)
			{
				if (corpoActor.TitleId == 0)
				{
					corpoActor.TitleId = 0;
					corpoActor.TitleRef = null;
					corpoActor.FunctionId = 0;
					corpoActor.FunctionRef = null;
				}
				else if (titleList.FirstOrDefault((ClassificationItem x) => x.SystemId == corpoActor.TitleRef.SystemId) == null)
				{
					corpoActor.TitleId = 0;
					corpoActor.TitleRef = null;
					corpoActor.FunctionId = 0;
					corpoActor.FunctionRef = null;
				}
			}
		}

		/// <summary>
		/// Selects actors that BTCorpoActor.IsOfficer accepts. GetAdministrators uses IsDirector.
		/// </summary>
		public static IEnumerable<CorpoActor> GetDirectors(CorporationInfo corpoInfo)
		{
			return corpoInfo.CorpoActors.Where((CorpoActor x) => BTCorpoActor.IsOfficer(x));
		}

		public static IEnumerable<CorpoActor> GetAdministrators(CorporationInfo corpoInfo)
		{
			return corpoInfo.CorpoActors.Where((CorpoActor x) => BTCorpoActor.IsDirector(x));
		}

		public static IEnumerable<CorpoActor> GetShareholders(CorporationInfo corpoInfo)
		{
			return corpoInfo.CorpoActors.Where((CorpoActor x) => BTCorpoActor.IsShareholder(x));
		}

		/// <summary>
		/// Sorts other names by type priority, highest first. For example, type 1 (5) against type
		/// 0 (3) gives -(5.CompareTo(3)) = -1, so the type 1 name comes first. Ties go to a
		/// case-insensitive comparison of names without diacritics, then to Id, so the order is
		/// total.
		/// </summary>
		public static int CompareOtherNameBasedOnType(OtherName x, OtherName y)
		{
			int otherNamePriority = GetOtherNamePriority(x);
			int otherNamePriority2 = GetOtherNamePriority(y);
			if (otherNamePriority != otherNamePriority2)
			{
				return -otherNamePriority.CompareTo(otherNamePriority2);
			}
			int num = string.Compare(x.Name.RemoveDiatrics(), y.Name.RemoveDiatrics(), ignoreCase: true);
			if (num == 0)
			{
				num = x.Id.CompareTo(y.Id);
			}
			return num;
		}

		/// <summary>
		/// Type SystemId 1 ranks 5, 0 ranks 3 and 2 ranks 1. A missing or other type ranks 0.
		/// </summary>
		private static int GetOtherNamePriority(OtherName x)
		{
			if (x.Type != null)
			{
				if (x.Type.SystemId == 1)
				{
					return 5;
				}
				if (x.Type.SystemId == 0)
				{
					return 3;
				}
				if (x.Type.SystemId == 2)
				{
					return 1;
				}
			}
			return 0;
		}

		/// <summary>
		/// False when the context has no validator entry, when the entry does not implement
		/// ILicencingValidator, or when the feature is not registered.
		/// </summary>
		public static bool IsMinuteBookFeatureEnabled(Context context)
		{
			return context["LicencingValidator"] is ILicencingValidator licencingValidator && licencingValidator.IsRegistered("MINBKMAT");
		}
	}
}
