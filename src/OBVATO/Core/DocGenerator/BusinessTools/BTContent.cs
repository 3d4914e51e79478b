/*
 * Builds search queries over indexed content and plural-form records, rebuilds the indexed-content
 * data, and checks tutorial links and the licence rights for showing them. BuildCriteria or
 * BuildPluralFormCriteria combines search words, a filter collection and extra criteria into one
 * criteria tree. The Get, Count and SyncFilters methods pass that tree to the matching collection
 * or data-access class. FixIndexedContent removes the content indexes, syncs an indexed record
 * from each content in batches ordered by id, then recreates the indexes. GetTutorialURL keeps the
 * result of an HTTP HEAD check in a WebLinkStatus row for each object, and GetIsAllowedTutorialURL
 * decides from licensing rights whether such a link may be offered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Web;
using System.Net;
using OBVATO.Core;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Licensing;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.DocGenerator.DataAccess;


using OBVATO.Core.Export;
using OBVATO.Core.Step;
using OBVATO.Core.Evaluation;
using OBVATO.Core.Sequence;
using OBVATO.Core.DataInterfaces;
using OBVATO.Core.DocGenerator.DataInterfaces;

namespace OBVATO.Core.DocGenerator.BusinessTools
{
    #region BTContent




    /// <summary>
    /// Holds no state of its own: each method builds its own collection or data-access object from
    /// the given Context, so calls share only the storage behind it.
    /// </summary>
    public static class BTContent
    {





		/// <summary>
		/// Returns the ids of indexed contents that match the combined criteria, ordered by
		/// sortDescriptor. idAttribute chooses which attribute is read as the id. With no usable
		/// words, filters or extra criteria, the criteria is null and is passed on as null.
		/// </summary>
		public static List<int> GetIndexedContentIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, IndexedContentFilters filters = null, ICriteria additionalCriteria = null, Enum idAttribute = null)
        {
			// The search words go to the collection constructor as well as into the criteria built
			// on the next line.
			var IndexedContentCollection = new IndexedContentCollection(context, searchWords);
			var criteria = BuildCriteria(searchWords, filters, additionalCriteria);
			IndexedContentCollection.SortDescriptor = sortDescriptor;
			
			return IndexedContentCollection.GetIds(idAttribute, criteria);
        }



		/// <summary>
		/// Counts with the same criteria that GetIndexedContents would use, but with no sort and no
		/// paging.
		/// </summary>
		public static long CountIndexedContents(Context context, string[] searchWords = null, IndexedContentFilters filters = null, ICriteria additionalCriteria = null)
        {
			var IndexedContentCollection = new IndexedContentCollection(context, searchWords);
			var  criteria = BuildCriteria(searchWords, filters, additionalCriteria);
			
			return IndexedContentCollection.QueryCount(criteria);
        }



		/// <summary>
		/// Loads one page of indexed contents that match the combined criteria. limit and offset
		/// are handed unchanged to Query or Load, so their meaning for 0 is whatever the collection
		/// gives it.
		/// </summary>
		public static IndexedContentCollection GetIndexedContents(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, IndexedContentFilters filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, uint limit = 0, uint offset = 0)
        {
			var IndexedContentCollection = new IndexedContentCollection(context, searchWords);
			var criteria = BuildCriteria(searchWords, filters, additionalCriteria);
			IndexedContentCollection.SortDescriptor = sortDescriptor;

			

            Status status = Status.Ok;

            // With an attribute list, only those attributes are queried. Without one, whole
            // records are loaded.
            if (attributes != null)
                status = IndexedContentCollection.Query(attributes, criteria, offset, limit);
            else
                status = IndexedContentCollection.Load(criteria, offset, limit);

			// Any status other than Ok gives null instead of a partly filled collection, so
			// callers must check for null before they enumerate.
			if(status != Status.Ok)
            {
                IndexedContentCollection = null;
            }

			return IndexedContentCollection;
        }



		/// <summary>
		/// Does nothing unless the permission manager reports that the context could have access to
		/// IndexedContent for flag 0x00000001. In that case the filters are left untouched.
		/// </summary>
		public static void SyncFilters(Context context, OBVATO.Core.Filter.FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
			if(Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(IndexedContent), 0x00000001, context))
			{
				var dataAccess = new DAIndexedContent(context.Storage);
				
				// With syncWithSearchWordsOnly true, which is the default, the filters are left
				// out of the criteria. They are then synced against the rows matched by the search
				// words and extra criteria alone.
				var criteria = OBVATO.Core.BusinessTools.BTFilter.BuildCriteria(searchWords, (syncWithSearchWordsOnly ? null : filters), additionalCriteria, DocGeneratorIndexedEntity.Content);
				
				OBVATO.Core.BusinessTools.BTFilter.SyncFilters(typeof(IndexedContent), dataAccess, criteria, filters, context);
			}
        }




		/// <summary>
		/// Each non-blank word becomes its own Like criterion on IndexedText, and these are ANDed
		/// so every word must match. Filters and extra criteria are ANDed after them. Example:
		/// words {"tax", " ", "rate"} give two word sub-criteria, because the blank entry is
		/// skipped.
		/// </summary>
		public static OBVATO.Core.Filter.Criteria BuildCriteria(string[] searchWords, OBVATO.Core.Filter.FilterCollection filters, ICriteria additionalCritria)
        {
			var criteria = new OBVATO.Core.Filter.Criteria();

			OBVATO.Core.Filter.Criteria sub;

			if(searchWords != null)
			{
				// Null, empty and whitespace-only entries are filtered out here, so an array of
				// only blanks adds no word conditions.
				foreach (var word in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
				{
					sub = new OBVATO.Core.Filter.Criteria();
					sub.Add(new OBVATO.Core.Filter.Criterion(DocGeneratorIndexedEntity.Content, StandardIndexedAttributes.IndexedText, word, OBVATO.Core.Filter.Criterion.Operators.Like, null), OBVATO.Core.Filter.Criteria.LogicalOperartors.And);
					criteria.Add(sub, OBVATO.Core.Filter.Criteria.LogicalOperartors.And);
				}
			}

			if(filters != null)
            {
                criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

			if(additionalCritria != null)
			{
				criteria.Add(additionalCritria, OBVATO.Core.Filter.Criteria.LogicalOperartors.And);
			}

			// Returns null rather than an empty Criteria when nothing was added. Callers
			// downstream therefore receive null for "no condition".
			return criteria.IsEmpty ? null : criteria;
        }











        /// <summary>
        /// Recrée les contenus indexés en se basant sur les données des contenus existant dans la base de données
        /// </summary>

        public static Status FixIndexedContent(OBVATO.Core.DataObjects.Context context, IJCProgress progress)
        {
            // The indexes are removed first. If that fails, no content is touched and the failed
            // status is returned.
            Status status = Status.Ok;

            status = DeleteContentIndexes(context);

            if(status == Status.Ok)
            {                
                // Batch size used when paging through contents with offset and limit.
                const uint MaxInstanceCountPerLot = 999u;

                if(progress != null)
                {
                    progress.Reset(CoreStrings.StepAppOptimization);
                    progress.IncrementValue(null, "Mise à jour des modèles valriRio indexés..");
                }

                var contentCollection = new ContentBaseCollection(context);
                // The total count sets the progress maximum and the number of batches.
                long cnt = contentCollection.QueryCount();

                if(progress != null)
                {
                    progress.Value = 0;
                    progress.Maximum = cnt;
                }

                // Integer division plus one covers the remainder. Example: 2500 contents give 2500
                // / 999 = 2, plus 1 = 3 batches, at offsets 0, 999 and 1998.
                int lotCount = (int)(cnt / MaxInstanceCountPerLot) + 1;

                for (int lot = 0; lot < lotCount; lot++)
                {
                    // A fresh collection sorted by ascending id is used for each batch, so offset
                    // paging walks the contents in one fixed order across batches.
                    contentCollection = new ContentBaseCollection(context);
                    contentCollection.SortDescriptor.Add(DocGeneratorEntity.ContentBase, StandardAttributes.Id, SortOrder.Ascending);
                    contentCollection.Load((uint)(lot * MaxInstanceCountPerLot), MaxInstanceCountPerLot);



                    foreach (var content in contentCollection)
                    {
                        // Uses the indexed record that the creator returns for this content id. A
                        // new IndexedContent is used when the creator returns null.
                        IndexedContent indexedContent =
                        OBVATO.Utilities.Singleton<IndexedContentCreator>.Instance.Create(content.Id, context)
                        ??
                        new IndexedContent(context);

                        indexedContent.SyncFrom(content);
                        

                        if (progress != null)
                        {
                            // Progress advances once per content, so it ends at the count read
                            // before the loop if the data has not changed meanwhile.
                            progress.Value++;
                        }
                    }
                }

                // The indexes are recreated only after every batch has run, and that status
                // becomes the result of the whole rebuild.
                status = CreateContentIndexes(context);
            }

            return status;
        }










        



        /// <summary>
        /// Delegates to DAIndexedContent.DeleteIndexes on the context's storage and returns its
        /// status. FixIndexedContent calls it before rewriting.
        /// </summary>
        public static Status DeleteContentIndexes(Context context)
        {
            DAIndexedContent da = new DAIndexedContent(context.Storage);
            return da.DeleteIndexes();
        }



        /// <summary>
        /// Delegates to DAIndexedContent.CreateIndexes on the context's storage. FixIndexedContent
        /// calls it after all batches.
        /// </summary>
        public static Status CreateContentIndexes(Context context)
        {
            DAIndexedContent da = new DAIndexedContent(context.Storage);
            return da.CreateIndexes();
        }






        // --------------- PLURAL FORMS -----------------



        public static List<int> GetPluralFormIds
            (Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, IndexedContentFilters filters = null, ICriteria additionalCriteria = null, Enum idAttribute = null)
        {
            // Unlike the indexed-content version, the collection is built without the search
            // words. They only reach the query through the criteria.
            var PluralFormCollection = new PluralFormCollection(context);
            var criteria = BuildPluralFormCriteria(searchWords, filters, additionalCriteria);
            PluralFormCollection.SortDescriptor = sortDescriptor;

            return PluralFormCollection.GetIds(idAttribute, criteria);
        }



        /// <summary>
        /// Counts plural forms with the same criteria as GetPluralForms, with no sort and no
        /// paging.
        /// </summary>
        public static long CountPluralForms(Context context, string[] searchWords = null, IndexedContentFilters filters = null, ICriteria additionalCriteria = null)
        {
            var pluralFormCollection = new PluralFormCollection(context);
            var criteria = BuildPluralFormCriteria(searchWords, filters, additionalCriteria);

            return pluralFormCollection.QueryCount(criteria);
        }



        /// <summary>
        /// Same flow as GetIndexedContents: Query with attributes, otherwise Load, and null on any
        /// status other than Ok.
        /// </summary>
        public static PluralFormCollection GetPluralForms
            (Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, IndexedContentFilters filters = null, ICriteria additionalCriteria = null,
            Enum[] attributes = null, uint limit = 0, uint offset = 0)
        {
            var pluralFormCollection = new PluralFormCollection(context);
            var criteria = BuildPluralFormCriteria(searchWords, filters, additionalCriteria);
            pluralFormCollection.SortDescriptor = sortDescriptor;



            Status status = Status.Ok;

            if (attributes != null)
                status = pluralFormCollection.Query(attributes, criteria, offset, limit);
            else
                status = pluralFormCollection.Load(criteria, offset, limit);

            if (status != Status.Ok)
            {
                pluralFormCollection = null;
            }

            return pluralFormCollection;
        }



		/// <summary>
		/// Same as SyncFilters, but for PluralForm. The permission check and the criteria use the
		/// PluralForm type and entity.
		/// </summary>
		public static void SyncPluralFormFilters(Context context, OBVATO.Core.Filter.FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
			if(Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(PluralForm), 0x00000001, context))
			{
				var dataAccess = new DAPluralForm(context.Storage);
				
				var criteria = OBVATO.Core.BusinessTools.BTFilter.BuildCriteria(searchWords, (syncWithSearchWordsOnly ? null : filters), additionalCriteria, DocGeneratorEntity.PluralForm);
				
				OBVATO.Core.BusinessTools.BTFilter.SyncFilters(typeof(PluralForm), dataAccess, criteria, filters, context);
			}
        }





        /// <summary>
        /// A word matches a plural form when any of the four forms or ExtraKey begins with it;
        /// these are ORed inside the word's sub-criteria. The sub-criteria of different words are
        /// ANDed. Example: words {"che", "val"} need one field starting with "che" and one field,
        /// possibly another, starting with "val".
        /// </summary>
        public static OBVATO.Core.Filter.Criteria BuildPluralFormCriteria(string[] searchWords, OBVATO.Core.Filter.FilterCollection filters, ICriteria additionalCritria)
        {
            var criteria = new OBVATO.Core.Filter.Criteria();

            OBVATO.Core.Filter.Criteria sub;

            if (searchWords != null)
            {
                foreach (var word in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    sub = new OBVATO.Core.Filter.Criteria();
                    sub.Add(new OBVATO.Core.Filter.Criterion(DocGeneratorEntity.PluralForm, PluralFormAttributes.MasculineSingular, word, OBVATO.Core.Filter.Criterion.Operators.BeginsWith, null), OBVATO.Core.Filter.Criteria.LogicalOperartors.Or);
                    sub.Add(new OBVATO.Core.Filter.Criterion(DocGeneratorEntity.PluralForm, PluralFormAttributes.MasculinePlural, word, OBVATO.Core.Filter.Criterion.Operators.BeginsWith, null), OBVATO.Core.Filter.Criteria.LogicalOperartors.Or);
                    sub.Add(new OBVATO.Core.Filter.Criterion(DocGeneratorEntity.PluralForm, PluralFormAttributes.FeminineSingular, word, OBVATO.Core.Filter.Criterion.Operators.BeginsWith, null), OBVATO.Core.Filter.Criteria.LogicalOperartors.Or);
                    sub.Add(new OBVATO.Core.Filter.Criterion(DocGeneratorEntity.PluralForm, PluralFormAttributes.FemininePlural, word, OBVATO.Core.Filter.Criterion.Operators.BeginsWith, null), OBVATO.Core.Filter.Criteria.LogicalOperartors.Or);
                    sub.Add(new OBVATO.Core.Filter.Criterion(DocGeneratorEntity.PluralForm, PluralFormAttributes.ExtraKey, word, OBVATO.Core.Filter.Criterion.Operators.BeginsWith, null), OBVATO.Core.Filter.Criteria.LogicalOperartors.Or);
                    criteria.Add(sub, OBVATO.Core.Filter.Criteria.LogicalOperartors.And);
                }
            }

            if (filters != null)
            {
                criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                criteria.Add(additionalCritria, OBVATO.Core.Filter.Criteria.LogicalOperartors.And);
            }

            // As in BuildCriteria, null replaces an empty criteria.
            return criteria.IsEmpty ? null : criteria;
        }


        #region URL TUTORIAL VALIDATION

		/// <summary>
		/// Takes the id, class id, library and tutorial help id from the content and uses the full
		/// overload.
		/// </summary>
		public static string GetTutorialURL(ContentBase content, OBVATO.Core.DataObjects.Context context)
		{
			return GetTutorialURL(content.Id, content.ClassId, content.Library, content.TutorialHelpId, context);
		}

        /// <summary>
        /// Returns the tutorial URL when the remote check marks it valid, and an empty string
        /// otherwise. Nothing is looked up unless both ids are non-zero and library and
        /// tutorialHelpId are both non-empty.
        /// </summary>
        public static string GetTutorialURL(int id, int classId, string library, string tutorialHelpId, OBVATO.Core.DataObjects.Context context)
        {
            if(id != 0 && classId != 0 && !string.IsNullOrEmpty(library) && !string.IsNullOrEmpty(tutorialHelpId))
            {
				
				OBVATO.Core.DataObjects.WebLinkStatus status = null;

                string library2 = string.Empty;
                string id2 = string.Empty;

                if (!string.IsNullOrEmpty(library) && !string.IsNullOrEmpty(tutorialHelpId))
                {
                    // Diacritics (via RemoveDiatrics) and spaces are stripped before the parts go
                    // into a URL. Example: library "Mes Outils" becomes "MesOutils".
                    library2 = library.RemoveDiatrics().Replace(" ", "");
                    id2 = tutorialHelpId.RemoveDiatrics().Replace(" ", "");
                }
                else if (string.IsNullOrEmpty(library) && !string.IsNullOrEmpty(tutorialHelpId) && tutorialHelpId.Contains("/"))
                {
                    string[] parts = tutorialHelpId.Split('/');

                    if (parts.Length == 2)
                    {
                        library2 = parts[0].RemoveDiatrics().Replace(" ", "");
                        id2 = parts[1].RemoveDiatrics().Replace(" ", "");
                    }
                }

                if (!string.IsNullOrEmpty(library2) && !string.IsNullOrEmpty(id2))
                {
                    // The library and help id become two path segments of the tutorial URL. The
                    // cached row stores this exact string and compares against it.
                    string url = "http://guide.tutorials.example/collection/" + library2 + "/" + id2 + "/";

                    if (status == null)
                    {
                        status = new WebLinkStatus(context);

                        var criteria = new OBVATO.Core.Filter.Criteria();

                        // The cached status row is found by the object's class id and object id.
                        criteria.Add(new OBVATO.Core.Filter.Criterion(BusinessEntity.WebLinkStatus, WebLinkStatusAttributes.ObjectClassId, classId, OBVATO.Core.Filter.Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                        criteria.Add(new OBVATO.Core.Filter.Criterion(BusinessEntity.WebLinkStatus, WebLinkStatusAttributes.ObjectId, id, OBVATO.Core.Filter.Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

                        status.Load(criteria);
                    }

                    // A new check runs when the stored URL differs, no check was ever made, or the
                    // last check failed more than a day ago. A link found valid is not checked
                    // again while its URL stays the same. Example: invalid and last checked 30
                    // hours ago means a new check; invalid and checked 5 hours ago reuses the
                    // invalid result.
                    if (status.URL != url || !status.LastCheck.HasValue || (!status.IsValid && DateTime.Now - status.LastCheck.Value > TimeSpan.FromDays(1)))
                    {
                        // The validation call passes the same library and id as query parameters.
                        string validationURL = "http://guide.tutorials.example/collection/action.php?do=checkvalid&collection=" + library2 + "&id=" + id2;

                        try
                        {
                            var request = WebRequest.Create(validationURL) as HttpWebRequest;
                            // HEAD asks only for the status line and headers, so no page body is
                            // downloaded.
                            request.Method = "HEAD";
                            var response = request.GetResponse() as HttpWebResponse;

                            status.IsValid = response.StatusCode == HttpStatusCode.OK;
                            response.Close();
                        }
                        catch
                        {
                            // Any exception marks the link invalid. This includes the WebException
                            // that GetResponse raises for error statuses.
                            status.IsValid = false;
                        }

                        // The row is saved whatever the outcome, so the timing rules above apply
                        // to the next call for this object.
                        status.URL = url;
                        status.LastCheck = DateTime.Now;
                        status.ObjectClassId = classId;
                        status.ObjectId = id;

                        status.Save();
                    }

                    // Gives the stored URL only when it is valid.
                    return status.IsValid ? status.URL : "";
                }

                
            }

            return string.Empty;
        }









        #endregion



















        /// <summary>
        /// Starts from the licensing right for "JECS". If that right is not granted, the result is
        /// false with no further checks. If it is granted and an owner code is known, the result
        /// becomes whether that owner is the registered client or has its own granted right.
        /// </summary>
        public static bool GetIsAllowedTutorialURL(Context context, string licenseCode, string tutorialHelpId)
        {
            var licensingModule = LicensingModule.GetLicensingModule(context);
            bool result = LicensingRights.IsAllowed("JECS", false, context).Successful;

            if(result)
            {
                string licenseOwner = licenseCode;

                // Without a licence code, the owner is taken from the lowest-id content whose
                // Library equals the part before the slash and whose TutorialHelpId is set.
                // Example: "Lib/42" looks up library "Lib", while "a/b/c" splits into three parts
                // and no lookup happens.
                if (string.IsNullOrEmpty(licenseOwner))
                {
					
                    string[] parts = tutorialHelpId.Split('/');

                    string library = "";

                    if (parts.Length == 2)
                    {
                        library = parts[0];
                    }

                    if (!string.IsNullOrEmpty(library))
                    {
                        var contentCollection = new ContentBaseCollection(context);

                        var criteria = new OBVATO.Core.Filter.Criteria();

                        criteria.Add(new OBVATO.Core.Filter.Criterion
                            (
                                DocGeneratorEntity.ContentBase, ContentBaseAttributes.Library, library, OBVATO.Core.Filter.Criterion.Operators.Equal
                            ), Criteria.LogicalOperartors.And);

                        criteria.Add(new OBVATO.Core.Filter.Criterion
                            (
                                DocGeneratorEntity.ContentBase, ContentBaseAttributes.TutorialHelpId, "", OBVATO.Core.Filter.Criterion.Operators.NotEqual
                            ), Criteria.LogicalOperartors.And);

                        criteria.Add(new OBVATO.Core.Filter.Criterion
                            (
                                DocGeneratorEntity.ContentBase, ContentBaseAttributes.TutorialHelpId, "", OBVATO.Core.Filter.Criterion.Operators.Different
                            ), Criteria.LogicalOperartors.And);


                        contentCollection.SortDescriptor.Add(DocGeneratorEntity.ContentBase, StandardAttributes.Id, SortOrder.Ascending);

                        // Only the first matching row is loaded, and its LicenceCode becomes the
                        // owner.
                        contentCollection.Load(criteria, 0, 1);

                        if (contentCollection.Any())
                            licenseOwner = contentCollection[0].LicenceCode;
                    }
                }

                // If no owner was found, the base right checked above decides alone.
                if (!string.IsNullOrEmpty(licenseOwner))
                {
                    string clientNo = licensingModule.RegClientNo;

                    // An owner equal to the registered client number is allowed without a further
                    // rights check.
                    if (licenseOwner == clientNo)
                    {
                        result = true;
                    }
                    else
                    {
                        if (LicensingRights.IsAllowed(licenseOwner, false, context).Successful)
                            result = true;
                        else
                            result = false;
                    }
                }
            }

            return result;
        }





    }
    #endregion
}
