/*
 * Builds corporate-actor records and answers questions about them. New directors, officers and
 * shareholders get a title id from GetTitleId, which reads a classification item by system id
 * through the shared JCCache. The role checks compare an actor's TitleId against those cached ids.
 * The director and shareholder checks use whole cached id arrays built from the enum sets in
 * CorpoActorTitleAndFunctionIds. The report, id, count and filter-sync methods all pass their
 * search words, filters and extra criteria through BuildCriteria, which turns each word into name
 * criteria plus case- and accent-insensitive SQL literals. Cache keys include the context, so each
 * context keeps its own cached values.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.Corporate.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Core.BotInterface.Messages.Tasks;
using CPT = OBVATO.Core.DataObjects.CorpoActorAttributes;
using OBVATO.Classes;
using OBVATO.Classes.AssertOrAssume;
using OBVATO.Classes.AssertOrAssume.Templates;
using OBVATO.Classes.Formating;
using OBVATO.Classes.BotInterface;
using OBVATO.Core.Storage;
using OBVATO.Core.Translation;
using OBVATO.Core.MetaData;
using OBVATO.Core.MetaDataCache.DataObject;
using OBVATO.Core.MetaDataCache.BusinessTools;
using System.Collections;
using System.Linq;
namespace OBVATO.Core.BusinessTools
{


    public static class BTCorpoActor
    {
        #region Public Methods

        /// <summary>
        /// Builds a CorpoActor in the corporation's context with the director title and returns it;
        /// nothing here stores it. If the title cannot be resolved, GetTitleId yields 0 and TitleId
        /// is 0. FunctionRef is assigned only when a function is passed, so a null argument leaves
        /// the object's default in place.
        /// </summary>
        public static DataObjects.CorpoActor CreateNewDirector(DataObjects.Actor actor, CorporationInfo corporate, ClassificationItem function = null)
        {
            int directorTitleId = GetTitleId(1, corporate.Context);

            DataObjects.CorpoActor dirctorCorpoActor = new DataObjects.CorpoActor(corporate.Context) { TitleId = directorTitleId, Actor = actor, Corporate = corporate };


            if (function != null)
            {
                dirctorCorpoActor.FunctionRef = function;
            }

            return dirctorCorpoActor;
        }

        /// <summary>
        /// Same construction as CreateNewDirector but with the officer system id. The title is
        /// resolved against corporate.Context, so corporate must not be null.
        /// </summary>
        public static DataObjects.CorpoActor CreateNewOfficer(DataObjects.Actor actor, CorporationInfo corporate, ClassificationItem function = null)
        {
            int title = GetTitleId(2, corporate.Context);

            DataObjects.CorpoActor officerCorpoActor = new DataObjects.CorpoActor(corporate.Context) { TitleId = title, Actor = actor, Corporate = corporate };


            if (function != null)
            {
                officerCorpoActor.FunctionRef = function;
            }
            return officerCorpoActor;
        }

        /// <summary>
        /// Shareholders take no function argument; only the actor, the corporation and the resolved
        /// shareholder title id are set.
        /// </summary>
        public static DataObjects.CorpoActor CreateNewShareholder(DataObjects.Actor actor, CorporationInfo corporate)
        {
            int shareholderTitleId = GetTitleId(3, corporate.Context);

            return new DataObjects.CorpoActor(corporate.Context) { TitleId = shareholderTitleId, Actor = actor, Corporate = corporate };
        }

        /// <summary>
        /// Return the Id of the specified Title, defined by a SystemId
        /// </summary>
        /// <param name="systemId">SystemId of the Title</param>
        /// <returns>Returns the Id of the Title, 0 if it's not found</returns>
        public static int GetTitleId(int systemId, Context context)
        {
            ClassificationItem title = GetTitle(systemId, context);
            // A missing title yields 0 rather than throwing, so the Create methods then build
            // actors with TitleId 0.
            if (title == null)
            {
                return 0;
            }

            return title.Id;
        }

        /// <summary>
        /// Return the Title, defined by a SystemId
        /// </summary>
        /// <param name="systemId">SystemId of the Title</param>
        /// <param name="context">The Context</param>
        /// <returns>Returns the Title if it's found, null otherwise</returns>
        public static ClassificationItem GetTitle(int systemId, Context context)
        {
            // The key combines the ClassificationItem type, a text embedding the system id, and
            // the context. System ids 1 and 2 are therefore cached separately, and each context
            // has its own entry.
            string cacheKey = Singleton<JCCache>.Instance.ComputeKey(typeof(DataObjects.ClassificationItem), "BTCorpoActor_GetTitleId_" + systemId.ToString(), context);

            // On a cache miss the factory reads the item from the TitlesAndFunctions
            // classification; later calls with the same key get the stored value back.
            return Singleton<JCCache>.Instance.AddOrGetExisting(cacheKey, 10, () =>
            {
                return BTClassification.GetClassificationItemBySystemId(systemId, ClassificationSystemIds.TitlesAndFunctions, context);

            }
            );
        }

        public static IEnumerable<ClassificationItem> GetTitleList(int corpoInfoId, Context context)
        {
            // Overload: builds the CorporationInfo from its id through the singleton creator, then
            // delegates to the CorporationInfo overload.
            return GetTitleList(Singleton<CorporationInfoCreator>.Instance.Create(corpoInfoId, context), context);
        }

        public static IEnumerable<ClassificationItem> GetTitleList(CorporationInfo corpo, Context context)
        {
            List<ClassificationItem> titleList = new List<ClassificationItem>();

            // Titles linked to the corporation's legal form take precedence. A null corporation, a
            // legal form with no linked titles, or an empty title list all fall through to the
            // full title classification.
            if (corpo != null && corpo.LegalFormBO != null && corpo.LegalFormBO.LinkedTitles != null && corpo.LegalFormBO.LinkedTitles.Titles.Count > 0)
            {
                foreach (LegalFormTitle legalFormTitle in corpo.LegalFormBO.LinkedTitles.Titles)
                {
                    // Each linked title id becomes a ClassificationItem, in the order the legal
                    // form lists them. This branch uses the corporation's own context, not the
                    // context argument.
                    titleList.Add(Singleton<ClassificationItemCreator>.Instance.Create(legalFormTitle.TitleId, corpo.Context));
                }
            }
            else
            {
                // Fallback: every item of the TitlesAndFunctions definition, read with the context
                // argument.
                ClassificationDef titleDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.TitlesAndFunctions, false);
                titleList.AddRange(titleDef.Items);
            }

            return titleList;
        }

        public static IEnumerable<ClassificationItem> GetFunctionList(ClassificationItem title, Context context)
        {
            // A null title gives null, not an empty sequence, so callers must check before
            // enumerating.
            if (title == null)
            {
                return null;
            }

            // Loads the items whose ParentId points to the given title.
            ClassificationItemCollection functionCollection = Singleton<ClassificationItemCollectionCreator>.Instance.Create(title, HierarchicalAttributes.ParentId, false, context);
            // Tracking is stopped before the loop below writes Parent and Definition onto each
            // item.
            functionCollection.Tracker.Stop();

            foreach (ClassificationItem functionItem in functionCollection)
            {
                // Each function gets the title object as its Parent and shares the title's
                // Definition.
                functionItem.Parent = title;
                functionItem.Definition = title.Definition;
            }

            // ToList copies the items into a new list that is separate from the collection object.
            return functionCollection.ToList();
        }

        public static bool IsDirector(DataObjects.CorpoActor corpoActor)
        {
            // Membership test against the cached director-and-derivatives id array. If any of
            // those titles is missing, its slot holds 0, so an actor with TitleId 0 would then
            // count as a director.
            return GetDirectorAndDerivativeIds(corpoActor.Context).Contains(corpoActor.TitleId);
        }

        public static bool IsOfficer(DataObjects.CorpoActor corpoActor)
        {
            // The officer check is a single equality, not a set lookup. If the officer title is
            // unresolved it is 0, which matches actors whose TitleId is 0.
            int officerTitleId = BTCorpoActor.GetTitleId(2, corpoActor.Context);

            return corpoActor.TitleId == officerTitleId;
        }

        public static bool IsShareholder(DataObjects.CorpoActor corpoActor)
        {
            // Same membership test as IsDirector, against the shareholder id array.
            return GetShareholderAndDerivativeIds(corpoActor.Context).Contains(corpoActor.TitleId);
        }

        public static int[] GetDirectorAndDerivativeIds(Context context)
        {
            string cacheKey = Singleton<JCCache>.Instance.ComputeKey(typeof(DataObjects.ClassificationItem), "BTCorpoActor_GetDirectorAndDerivativeIds", context);

            return Singleton<JCCache>.Instance.AddOrGetExisting(cacheKey, 10, () =>
            {
                // Each enum value in DirectorAndDerivatives is cast to int and used as a system
                // id. The resulting array is cached under one key per context, on top of the
                // per-id caching in GetTitle.
                return CorpoActorTitleAndFunctionIds.DirectorAndDerivatives.Select(x => GetTitleId((int)x, context)).ToArray();
            }
            );
        }

        public static int[] GetShareholderAndDerivativeIds(Context context)
        {
            string cacheKey = Singleton<JCCache>.Instance.ComputeKey(typeof(DataObjects.ClassificationItem), "BTCorpoActor_GetShareholderAndDerivativeIds", context);

            return Singleton<JCCache>.Instance.AddOrGetExisting(cacheKey, 10, () =>
            {
                // Same mapping as GetDirectorAndDerivativeIds, applied to the shareholder set.
                return CorpoActorTitleAndFunctionIds.ShareholderAndDerivatives.Select(x => GetTitleId((int)x, context)).ToArray();
            }
            );
        }

        public static bool IsShareholderVoting(DataObjects.CorpoActor corpoActor, DateTime dateRef)
        {

            // Computes the actor's votes per category as of dateRef; VotesPerCategory is read
            // straight after construction.
            ShareholderReportGenerator.VotesPerCategoryPerShareholderReport.VotesPerCategoryPerShareholderForDate vote = new ShareholderReportGenerator.VotesPerCategoryPerShareholderReport.VotesPerCategoryPerShareholderForDate(corpoActor, dateRef);
           
            // No vote data means not voting. Otherwise one category with a positive VoteQuantity
            // is enough, and an empty list gives false.
            if (vote.VotesPerCategory != null)
            {
                return vote.VotesPerCategory.Any(x => x.VoteQuantity > 0);
            }
            return false;
        }

        public static CorpoActorReport GetCorpoActorReport(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null,
                                                                  FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null,
                                                                  int limit = 0, int offset = 0)
        {
            CorpoActorReport report = new CorpoActorReport(context);

            // BuildCriteria returns null when nothing narrows the query, and that null is passed
            // to the report unchanged.
            Criteria criteria = BuildCriteria(context, searchWords, filters, additionalCriteria);

            report.SortDescriptor = sortDescriptor;

            Status status = Status.Success;
            // With an attribute list, only those attributes are queried; without one, the whole
            // report is loaded.
            if (attributes != null)
            {
                status = report.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = report.Load(criteria, offset, limit);
            }

            // Any non-success status discards the report, so callers get null instead of a partial
            // result.
            if (status != Status.Success)
            {
                report = null;
            }

            return report;

        }//eof method
        public static List<int> GetCorpoActorReportIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null,
                                                         FilterCollection filters = null, ICriteria additionalCriteria = null, Enum entity = null,
                                                         Enum idAttribute = null, string alias = null)
        {

            CorpoActorReport report = new CorpoActorReport(context);

            Criteria criteria = BuildCriteria(context, searchWords, filters, additionalCriteria);

            report.SortDescriptor = sortDescriptor;

            // Ids come from the report's GetIds with the given entity, id attribute and alias;
            // unlike GetCorpoActorReport, no offset or limit is passed.
            return report.GetIds(entity, idAttribute, alias, criteria);

        }
        public static long GetCorpoActorReportCount(Context context, string[] searchWords = null,
                                                    FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            CorpoActorReport report = new CorpoActorReport(context);

            Criteria criteria = BuildCriteria(context, searchWords, filters, additionalCritria);

            // Only the criteria matter for the count, so no SortDescriptor is set.
            return report.QueryCount(criteria);
        }
        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null,
                                        ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // If the context cannot have read access to CorpoActor, the method returns without
            // touching the filters.
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(DataObjects.CorpoActor), BTFeaturePermission.Actions.Read, context))
            {
                DACorpoActorReport report = new DACorpoActorReport(context.Storage, context.Culture.TwoLetterISOLanguageName);

                // When syncWithSearchWordsOnly is true, the filters are left out of the criteria
                // used to sync them, so only the search words and additional criteria apply. When
                // it is false, the filters' own criteria are included as well.
                ICriteria criteria = BuildCriteria(context, searchWords, (syncWithSearchWordsOnly == true ? null : filters), additionalCriteria);

                BTFilter.SyncFilters(report, criteria, filters, context);
            }
        }

        public static Criteria BuildCriteria(Context context, string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            Criteria mainCriteria = new Criteria();


            if (searchWords != null)
            {
                Criteria searchCriteria = new Criteria();

                // Null, empty and whitespace-only words are skipped.
                foreach (string searchWord in (searchWords.Where(x => !string.IsNullOrWhiteSpace(x))))
                {
                    // Each word gets its own OR group: the actor name is Like the word, or the
                    // title's classification text contains it, or the function's classification
                    // text does.
                    Criteria wordCriteria = new Criteria();
                    wordCriteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    wordCriteria.Add(new Criterion(null, null, GetCorpoActorClassificationLitteral(searchWord, DataObjects.CorpoActorAttributes.TitleId, context), Criterion.Operators.Literal), Criteria.LogicalOperartors.Or);
                    wordCriteria.Add(new Criterion(null, null, GetCorpoActorClassificationLitteral(searchWord, DataObjects.CorpoActorAttributes.FunctionId, context), Criterion.Operators.Literal), Criteria.LogicalOperartors.Or);
                    // The word groups are ANDed, so every word must match some field. For example,
                    // ["acme", "chair"] gives (name, title or function matches acme) AND (name,
                    // title or function matches chair).
                    searchCriteria.Add(wordCriteria, Criteria.LogicalOperartors.And);

                }

                mainCriteria.Add(searchCriteria, Criteria.LogicalOperartors.And);
            }
            if (filters != null)
            {
                // Filters and additional criteria are ANDed onto the search part.
                mainCriteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                mainCriteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            // An empty Criteria is returned as null.
            if (!mainCriteria.IsEmpty)
            {
                return mainCriteria;
            }

            return null;
        }



        public static Litteral GetCorpoActorClassificationLitteral(string searchString, CorpoActorAttributes corpoActorAttribute, Context context)
        {
            DbStorage storage = context.Storage;

            // The data-access report supplies the SQL expression for the classification value in
            // the context's two-letter language.
            DACorpoActorReport report = new DACorpoActorReport(storage, context.Culture.TwoLetterISOLanguageName);

            QueryBuilder queryBuilder = storage.CreateQueryBuilder();
            queryBuilder += "lower(unaccent(";
            report.AppendClassificationValueQuery(queryBuilder, corpoActorAttribute);
            // Produces lower(unaccent(value)) ILIKE lower(unaccent(parameter)), a case- and
            // accent-insensitive substring test. The word is wrapped in % on both sides, so "dir"
            // matches any value containing it; a % or _ inside the word also acts as a wildcard.
            queryBuilder += ")) ILIKE lower(unaccent(" + queryBuilder.FormatParam("%" + searchString + "%") + "))";

            // Trailing semicolons are trimmed because the text is used as a literal inside a
            // larger criterion.
            Litteral litteral = new Litteral(queryBuilder.CommandText.TrimEnd(new char[] { ';' }));

            return litteral;
        }

        #endregion
    }   // end class
}
