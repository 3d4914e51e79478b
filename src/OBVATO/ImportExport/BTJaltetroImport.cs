using System;
using System.Collections.Generic;
using System.Linq;

using OBVATO.Utilities;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessTools;

using OBVATO.ImportExport.DataObjects;


namespace OBVATO.ImportExport
{
	/// <summary>
	/// Provides business tools for the JaltetroImport business object.
	/// </summary>
	public static class BTJaltetroImport
	{
		/// <summary>
		/// Loads one page of imports directly under the given folder, or top-level imports when
		/// parentId is null or 0. A limit of 0 is passed through unchanged to Load. Returns null on
		/// any load failure, not an empty collection, so callers must check for null.
		/// </summary>
		public static JaltetroImportCollection Get(Context context, int? parentId = null, SortDescriptor sortDescriptor = null, ICriteria additionalCritria = null, uint offset = 0, uint limit = 0)
		{
			Criteria criteria;
			JaltetroImportCollection result = InitializeCollection(context, parentId, additionalCritria, out criteria);

			if (sortDescriptor != null)
			{
				result.SortDescriptor = sortDescriptor;
			}

			// The sort descriptor must be set before Load, because Load is what applies it to the
			// query.
			if (result.Load(criteria, offset, limit) != Status.NoError)
				result = null;

			return result;
		}

		/// <summary>
		/// Counts the imports with the same parent and extra filters that Get uses, so paging
		/// totals match the pages Get returns.
		/// </summary>
		public static long GetCount(Context context, int? parentId = null, ICriteria additionalCritria = null)
		{
			Criteria criteria;
			JaltetroImportCollection col = InitializeCollection(context, parentId, additionalCritria, out criteria);
			long count = col.QueryCount(criteria);
			return count;
		}

		/// <summary>
		/// Links a newly created document to the file import stored under fullName, then copies
		/// that import's classifications, notes and date reference onto the document. Fails with
		/// the load status when no file import matches.
		/// </summary>
		public static Status AssignDoc(String fullName, JaltetroDoc jaltetroDoc)
		{
			//check if the new doc was already imported
			JaltetroImport jaltetroImport = new JaltetroImport(jaltetroDoc.Context);
			Criteria criteria = new Criteria();
			// The lookup value is lowercased, so the name match only succeeds if stored full names
			// are also lowercase. Folders are excluded so a file and a folder with the same path
			// cannot be confused.
			criteria.Add(new Criterion(MappingEntity.JaltetroImport, JaltetroImportAttributes.FullName, fullName.ToLower()), Criteria.LogicalOperartors.And);
			criteria.Add(new Criterion(MappingEntity.JaltetroImport, JaltetroImportAttributes.IsDirectory, false), Criteria.LogicalOperartors.And);
			Status status = jaltetroImport.Load(criteria);
			if (status != Status.NoError)
				return status;

			jaltetroImport.JaltetroDocId = jaltetroDoc.Id;
			jaltetroImport.ObjectClassId = jaltetroDoc.ObjectClassId;
			jaltetroImport.ObjectId = jaltetroDoc.ObjectId;
			status = jaltetroImport.Save();
			// The extra data is copied only after the import record saved successfully. The result
			// of the document's own save is not returned; the caller only sees the import save
			// status.
			if (status == Status.NoError && jaltetroImport.Data != null)
			{
				JaltetroImportData newData = jaltetroImport.Data;
				
				//add classifications
				if (newData.ClassificationItemId != null && newData.ClassificationItemId.Any())
				{
					ClassificationItemCollection cICol = new ClassificationItemCollection(jaltetroDoc.Context);
					// Only classification items that still exist are linked; ids in the import
					// data with no matching item are silently dropped.
					cICol.Load(new Criterion((ListEntity)ListEntity.ClassificationItem, (StandardAttributes)StandardAttributes.Id, newData.ClassificationItemId.ToArray(), Criterion.Operators.InList));
					
					foreach (ClassificationItem cI in cICol)
					{
						ClassificationItemLink link = new ClassificationItemLink(jaltetroDoc.Context);
						link.ClassificationItemId = cI.Id;
						// Links use the document's class id and id, not the business object the
						// import points to.
						link.ObjectClassId = jaltetroDoc.ClassId;
						link.ObjectId = jaltetroDoc.Id;
						jaltetroDoc.Classifications.Add(link);
					}
				}
				//add notes
				if (newData.Notes != null && newData.Notes.Any())
				{
					foreach (JaltetroImportNote n in newData.Notes)
					{
						Note note = new Note(jaltetroDoc.Context);
						note.Date = n.Date;
						note.Value = n.Note;
						note.ObjectClassId = jaltetroDoc.ClassId;
						note.ObjectId = jaltetroDoc.Id;
						jaltetroDoc.Notes.Add(note);
					}
				}
				//set u date ref
				if(newData.DateRef != null)
					jaltetroDoc.UserDefinedDate = newData.DateRef;

				jaltetroDoc.Save();
			}

			return status;
		}

		/// <summary>
		/// Entry point that assigns an import, either a file or a folder, to a business object.
		/// Ignored imports count as success and are left unchanged. Ids of imports that hit lock
		/// conflicts are added to conflictIds.
		/// </summary>
		public static Status AssignObject(List<int> conflictIds, int jaltetroImportId, int objectClassId, int objectId, bool recursive, Context context, JaltetroDocSavingMethod savingMethod)
		{
			DataObjects.JaltetroImport jaltetroImport = Singleton<JaltetroImportCreator>.Instance.Create(jaltetroImportId, context);
			if (jaltetroImport == null)
				return Status.Nonexistent;
			if (jaltetroImport.IsIgnored)
				return Status.NoError;

			Status status = Status.NoError;
			if (jaltetroImport.IsDirectory)
				status = AssignObject(conflictIds, jaltetroImport, objectClassId, objectId, recursive, savingMethod);
			else
				status = AssignObject(conflictIds, jaltetroImport, objectClassId, objectId, savingMethod);

			return status;
		}

		//private statics

		/// <summary>
		/// Initializes a jaltetro import collection based on the parameters.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="parentId">The parent folder id.</param>
		/// <param name="additionalCritria">The critria for additional filters.</param>
		/// <param name="criteria">An out parameter that contains all the filters.</param>
		/// <returns>The initialized jaltetro import collection.</returns>
		private static JaltetroImportCollection InitializeCollection(Context context, int? parentId, ICriteria additionalCritria, out Criteria criteria)
		{
			JaltetroImportCollection importsCol = new JaltetroImportCollection(context);
			criteria = new Criteria();
			// A parent id of null or 0 both mean "no parent" and match rows whose ParentId is
			// null.
			if (parentId.GetValueOrDefault() == 0)
				criteria.Add(new Criterion(MappingEntity.JaltetroImport, HierarchicalAttributes.ParentId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
			else
				criteria.Add(new Criterion(MappingEntity.JaltetroImport, HierarchicalAttributes.ParentId, parentId.Value, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

			if (additionalCritria != null)
				criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);

			return importsCol;
		}

		/// <summary>
		/// Assigns a folder object to an object.
		/// </summary>
		/// <param name="conflictIds">Receives the ids of the imports with lock conflicts.</param>
		/// <param name="jaltetroImport">The jaltetro import object to process.</param>
		/// <param name="objectClassId">The object class id of the object that becomes the imports parent.</param>
		/// <param name="objectId">The id of the object that becomes the jaltetro import parent.</param>
		/// <param name="recursive">True if the assignment should be recursive. 
		/// It assigns all subfolder and it's jaltetro docs.</param>
		/// <param name="savingMethod">The saving method of the jaltetroDocs.</param>
		private static Status AssignObject(List<int> conflictIds, JaltetroImport jaltetroImport, int objectClassId, int objectId, bool recursive, JaltetroDocSavingMethod savingMethod)
		{
			Status status = Status.NoError;
			//process all the subfolders and its jaltetro docs
			foreach (JaltetroImport jaltetroChild in jaltetroImport.Children.OfType<JaltetroImport>().Where(x => !x.IsIgnored))
			{
				Status tempStatus = Status.NoError;
				//this is a jaltetro document
				if (!jaltetroChild.IsDirectory)
					tempStatus = AssignObject(conflictIds, jaltetroChild, objectClassId, objectId, savingMethod);
				//assign recursive
				else if (recursive)
					tempStatus = AssignObject(conflictIds, jaltetroChild, objectClassId, objectId, recursive, savingMethod);

				// A lock conflict does not stop the loop, so the remaining children are still
				// processed, with their ids collected in conflictIds. Any other error aborts at
				// once, and children already saved stay saved.
				if (tempStatus != Status.NoError)
				{
					if (tempStatus == Status.LockConflict)
						status = tempStatus;
					else
						return tempStatus;
				}
			}

			// The folder itself is only reassigned when every child succeeded. After a lock
			// conflict the folder keeps its old parent, so the whole folder can be assigned again
			// later.
			if (status == Status.NoError)
				status = AssignObject(conflictIds, jaltetroImport, objectClassId, objectId, savingMethod);

			return status;
		}

		/// <summary>
		/// Assigns o single gdedoc to a parent object.
		/// </summary>
		/// <param name="conflictIds">Receives the ids of the imports with lock conflicts.</param>
		/// <param name="jaltetroImport">The jaltetro import object to process.</param>
		/// <param name="objectClassId">The object class id of the object that becomes the imports parent.</param>
		/// <param name="objectId">The id of the object that becomes the jaltetro import parent.</param>
		/// <param name="savingMethod">The jaltetro saving method of the gdedoc.</param>
		private static Status AssignObject(List<int> conflictIds, JaltetroImport jaltetroImport, int objectClassId, int objectId, JaltetroDocSavingMethod savingMethod)
		{
			Status status = Status.NoError;
			jaltetroImport.ObjectClassId = objectClassId;
			jaltetroImport.ObjectId = objectId;

			// Both null and 0 mean no document is linked.
			if (jaltetroImport.JaltetroDocId != null && jaltetroImport.JaltetroDocId != 0)
			{
				JaltetroDoc origDoc = Singleton<JaltetroDocCreator>.Instance.Create((int)jaltetroImport.JaltetroDocId, jaltetroImport.Context);
				
				if (origDoc != null)
				{
					if (origDoc.VirtualType.Equals("WEB"))
					{
						JaltetroDoc copyDoc = null;
						status = BTJaltetro.CopyJALTETRODoc(out copyDoc, origDoc, objectId, objectClassId, true, savingMethod);
						if (status == Status.LockConflict)
						{
							// On a lock conflict the import is neither repointed nor saved, and
							// its id is recorded for the caller.
							conflictIds.Add(jaltetroImport.Id);
						}
						else if (status == Status.NoError)
							jaltetroImport.JaltetroDocId = copyDoc.Id;
					}
				}
			}
			// The target object set above is only saved when the copy succeeded or no copy was
			// needed.
			if (status == Status.NoError)
				status = jaltetroImport.Save();
			return status;
		}
	}
}
