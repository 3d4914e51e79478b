/*
 * Merges several actor records into one master actor. CanMergeActor checks that the set can be
 * merged, and MergeActor runs inside one storage transaction: MergeActorInformation copies or
 * moves the slaves' details onto a freshly loaded master, corporation information and the minute
 * book are reconciled, remaining foreign keys and indexed_data rows are repointed to the master,
 * and the slaves are deleted. Each absorbed slave, and each duplicate phone, email or address,
 * gets an ObjectMerge metadata record, which GetMergedId later reads to turn an old id into its
 * merged id. Subclass ids are normalized to their base class on both the write and the read side.
 */
using System; 
using System.Collections.Generic; 
using System.Data.Common;
using System.Linq; 
using System.Text; 
using OBVATO.Core.Storage; 
using OBVATO.Classes; 

using OBVATO.Core.DataObjects; 
using OBVATO.Core.Filter; 
using OBVATO.Core.MetaData;
using System.ComponentModel;
using OBVATO.Core.Auditing;
using OBVATO.Core.Backup;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Events;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.Enums;
using OBVATO.Core.Corporate;

namespace OBVATO.Core.BusinessTools {
	/// <summary>
	/// Static helpers for checking and performing actor merges.
	/// </summary>
	public class BTMergeActor : BTActor {
	
		#region Methods
  #region Methods
		/// <summary>
		/// The first five checks return at once. The later checks keep going, and the last failing
		/// one sets the error. For example, an id-number conflict plus restricted actors yields the
		/// restricted-actors message. Each check counts the actors that hold a given role. Because
		/// at most one may hold it, its data can follow that actor onto the master.
		/// </summary>
		public static bool CanMergeActor(List<Actor> actors, out string error) {
			bool retVal = true;
			error = "";

			if(actors.Count <= 1) {
				error = CoreStrings.ErrMerge1Actor;
				return false;
			}

			if(actors.Select(x => x.Type).Distinct().Count() > 1) {
				error = CoreStrings.ErrMergeActorType;
				return false;
			}

			Context context = actors.First().Context;

			int[] ids = actors.Select(x => x.Id).ToArray();

			ClientBOCollection clients = new ClientBOCollection(context);
			clients.Load(new Criterion(MatterEntity.ClientBO, ClientBOAttributes.ActorId, ids, Criterion.Operators.In), 0, 0);
			if(clients.Count > 1) {
				error = CoreStrings.ErrMergeClients;
				return false;
			}

			SupplierBOCollection suppliers = new SupplierBOCollection(context);
			suppliers.Load(new Criterion(MatterEntity.SupplierBO, SupplierBOAttributes.ActorId, ids, Criterion.Operators.In), 0, 0);
			if(suppliers.Count > 1) {
				error = CoreStrings.ErrMergeSuppliers;
				return false;
			}

			EmployeeCollection employees = new EmployeeCollection(context);
			employees.Load(new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, ids, Criterion.Operators.In), 0, 0);
			if(employees.Count > 1) {
				error = CoreStrings.ErrMergeEmployees;
				return false;
			}

			if(actors.First() is MoralActor) {
				CorporationInfoCollection corpoInfos = new CorporationInfoCollection(context);
				Criterion criterion = new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, ids, Criterion.Operators.In);

				corpoInfos.Load(criterion, 0, 0);

				// Only corporation infos with share categories or corporate actors count, so empty
				// infos on several actors do not block the merge.
				if(corpoInfos.Count(x => x.ShareCategories.Any() || x.CorpoActors.Any()) > 1) {
				
					retVal = false;
					error = CoreStrings.ErrMergeLegals;
				}


				// At most one of the actors may have a minute book id above zero. MergeActor moves
				// the first slave minute book it finds onto the master.
				if(actors.OfType<MoralActor>().Count(x => x.MinuteBookId > 0) > 1) {
					retVal = false;
					error = CoreStrings.ErrMergeCorpoMatter;
				}
			}

			// Non-empty id numbers are grouped by descriptor system id. A group conflicts only if
			// its values differ. For example, "A" and "A" pass, while "A" and "B" fail and the
			// error names that descriptor's description.
			foreach(var idConflict in actors.SelectMany(x => x.IdNumbers.Where(y => !string.IsNullOrEmpty(y.Value))).GroupBy(z => z.Descriptor.SystemId) ) {
				if(idConflict.Select(x => x.Value).Distinct().Count() > 1) {
					retVal = false;

					string x = idConflict.First().Descriptor.Description.ToString();

					error = string.Format(CoreStrings.ErrMergeIdNumber, x);
				}
			}

			if(actors.Count(x => x.AuthorizedActors.Any()) > 1) {
				retVal = false;
				error = CoreStrings.ErrMergeRestrictedActors;
			}

			return retVal;
		}
  #endregion
  #region Methods
		/// <summary>
		/// Returns InvalidObject when CanMergeActor rejects the set. Otherwise it returns the
		/// status of the transaction delegate. Each step inside the delegate returns on its first
		/// non-success status and skips the remaining steps.
		/// </summary>
		public static Status MergeActor(Actor param_master, params Actor[] param_slaves) {
			string error = "";

			Context context = param_master.Context;

			// Master and slaves are reloaded by id, so the merge works on stored state rather than
			// on the caller's in-memory objects.
			Actor master = Singleton<ActorCreator>.Instance.Create(param_master.Id, context);
			ActorCollection slaves = new ActorCollection(context);
			slaves.Load(new Criterion(BusinessEntity.Actor, StandardAttributes.Id, param_slaves.Select(x => x.Id).ToArray(), Criterion.Operators.In), 0, 0);

			// The validation covers the reloaded slaves plus the master, so the master counts
			// toward every "more than one" check.
			if(!CanMergeActor(new List<Actor>(slaves) { master }, out error)) {
				return Status.InvalidObject;
			}

			Status result = context.Storage.Transaction(delegate() {
				Status status = Status.Success;

				var mergeMapping = new MetaDataCollection(context);
				// Field values are copied, and child objects are moved onto the master in memory.
				// Nothing is saved until master.Save below.
				MergeActorInformation(master, mergeMapping, slaves.ToArray());
				
				if(master.IsDirty) {
					status = master.Save();
					if(status != Status.Success) {
						return status;
					}
				}
				else {
					// When the master is unchanged, a conflict sync event is still queued to run
					// on commit, except during import or migration.
					if(!context.IsImportOrMigration()) {
						context.Storage.AddOnCommit(() => {
							Singleton<EventBus>.Instance.Publish(new NeedConflictSyncEvent(master));
						});
					}
				}

				// For a moral actor, the master ends up holding the corporation info that has
				// share categories or corporate actors.
				if(master is MoralActor) {
					CorporationInfoCollection faultyCorpoInfos = new CorporationInfoCollection(context);
					Criterion filter = new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, master.Id, Criterion.Operators.Equal);

					faultyCorpoInfos.Load(filter, 0, 0);

					CorporationInfoCollection corpoInfos = new CorporationInfoCollection(context);
					filter = new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, slaves.Select(x => x.Id).ToArray(), Criterion.Operators.In);

					corpoInfos.Load(filter, 0, 0);

					// This runs only when none of the master's own infos has share categories or
					// corporate actors. In that case the first such slave info becomes the
					// master's.
					if(!faultyCorpoInfos.Any(x => x.ShareCategories.Any() || x.CorpoActors.Any())) {
						CorporationInfo information = corpoInfos.FirstOrDefault(x => x.ShareCategories.Any() || x.CorpoActors.Any());



						if(information != null) {
							// If the master has no info at all, the slave info is simply
							// reassigned to it.
							if(!faultyCorpoInfos.Any()) {
								corpoInfos.Remove(information);

								information.Actor = master as MoralActor;

								status = information.Save();
								if(status != Status.Success) {
									return status;
								}
							}
							else {
								// Otherwise the master's existing infos are folded into the slave
								// info, which is then saved under the master, and the master's old
								// infos are deleted. Removing the info from corpoInfos keeps it
								// out of the deletion loop below.
								corpoInfos.Remove(information);

								information.Actor = master as MoralActor;

								MergeCorpoInformations(information, faultyCorpoInfos.ToArray());

								status = information.Save();
								if(status != Status.Success) {
									return status;
								}

								foreach(var faultyCorpoInfo in faultyCorpoInfos) {
									faultyCorpoInfo.Refresh();

									status = faultyCorpoInfo.Delete();
									if(status != Status.Success) {
										return status;
									}
								}
							}
						}
					}

					// Every slave info not moved to the master is deleted here.
					foreach(var corpoInfo in corpoInfos) {
						status = corpoInfo.Delete();
						if(status != Status.Success) {
							return status;
						}
					}


					// Only the first slave minute book of type CorporateBookMatter is moved. It is
					// repointed to the master, and then the master records its id.
					var oldMinuteBook = slaves.OfType<MoralActor>().Where(x => x.MinuteBook != null && x.MinuteBook is CorporateBookMatter).Select(x => x.MinuteBook).FirstOrDefault() as CorporateBookMatter;
					if(oldMinuteBook != null) {
						oldMinuteBook.ForActorId = master.Id;

						status = oldMinuteBook.Save();
						if(status != Status.Success) {
							return status;
						}

						(master as MoralActor).MinuteBookId = oldMinuteBook.Id;

						status = master.Save();
						if(status != Status.Success) {
							return status;
						}
					}
				}
				else {
					// A non-moral actor keeps no corporation info. Infos of the master and of
					// every slave are loaded with the two id criteria and deleted.
					CorporationInfoCollection corpoInfos = new CorporationInfoCollection(context);
					Filter.Criteria criterias = new Filter.Criteria();
					criterias.Add(new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, master.Id, Criterion.Operators.Equal), Filter.Criteria.LogicalOperartors.And);
					criterias.Add(new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, slaves.Select(x => x.Id).ToArray(), Criterion.Operators.In), Filter.Criteria.LogicalOperartors.Or);

					corpoInfos.Load(criterias, 0, 0);
					
					foreach(var corpoInfo in corpoInfos) {
						status = corpoInfo.Delete();
						if(status != Status.Success) {
							return status;
						}
					}

				}
			
				// The columns listed here were already handled row by row above. Addresses,
				// emails, phones and contacts were moved in MergeActorInformation, and corporation
				// infos were moved or deleted. The physical_actor and moral_actor id columns hold
				// the actor's own key.
				string[] mapRelationTables = {
					"business.physical_actor.id",
					"business.moral_actor.id",
					"business.address.actor_id"  ,
					"business.contact.contact_of_id",
					"business.corporation_info.actor_id",
					"business.email.actor_id",
					"business.phone.actor_id"
	};

				// Foreign keys that point at business.actor rows of the slave ids are switched to
				// the master id.
				status = context.Storage.ReplaceForeignKeyId("business", "actor", master.Id, slaves.Select(x => x.Id).ToArray(), mapRelationTables);

				if(status != Status.Success) {
					return status;
				}

				// Each slave is refreshed before it is deleted, so the delete sees its stored
				// state after the updates above. Its indexed_data references are then rewritten
				// from its id to the master id.
				foreach(var actor in slaves) {
					actor.Refresh();
					status = actor.Delete();

					if(status != Status.Success) {
						return status;
					}

					try {
						using(DbCommand com = context.Storage.CreateCommand()) {
							com.CommandText = GetMergeActor_IndexedDataQuery(context, actor.Id, master.Id);
							com.ExecuteNonQuery();
						}
					} catch(Exception e) {
						// A database exception becomes a status through the storage layer instead
						// of propagating out of the delegate.
						return context.Storage.GetStatus(e);
					}
				}

				// The mapping records are saved last, after all slaves are deleted, and only if
				// there are any.
				if(mergeMapping.Any()) {
					mergeMapping.Save();
				}

				return status;
			
			}, true);
	
			// This is published only when the transaction succeeds. It
			// uses the caller's ids, not the reloaded objects.
			if(result == Status.Success && !context.IsImportOrMigration()) {
				Singleton<EventBus>.Instance.Publish(new MergeActorEvent(param_master.Id, param_slaves.Select(x => x.Id).ToArray(), context));
			}

			return result;
		}
	
		/// <summary>
		/// Slaves are processed in order. A master field that is empty takes the value of the first
		/// slave that has one, so later slaves cannot overwrite it. Each loop iterates over a
		/// ToList snapshot, so the body can change the slave and master collections. Moved children
		/// get rank 0 and are reparented to the master.
		/// </summary>
		private static void MergeActorInformation(Actor master, MetaDataCollection mergeMapping, params Actor[] slaves) {

			var morphy = master as PhysicalActor;

			foreach(var slave in slaves) {

				// The slave itself maps to the master id, so GetMergedId can resolve references to
				// the deleted actor.
				AddMergeMapping(mergeMapping, slave, master.Id);

				var morphySlave = slave as PhysicalActor;

				if(morphy != null && morphy.Title == null && morphySlave != null && morphySlave.Title != null) {
					morphy.Title = morphySlave.Title;
				}
				if(morphy != null && morphy.CompanyId == 0 && morphySlave != null && morphySlave.CompanyId != 0) {
					morphy.Company = morphySlave.Company;
				}

				if(master.Language == null && slave.Language != null) {
					master.Language = slave.Language;
				}

				if(!master.Start.HasValue) {
					if(slave.Start.HasValue) {
						master.Start = slave.Start;
					}
				}

				if(!master.End.HasValue) {
					if(slave.End.HasValue) {
						master.End = slave.End;
					}
				}


				foreach(var phone in slave.Phones.ToList()) {
					// Phones match on the string form of their number. A duplicate stays with the
					// slave and only gets a mapping to the master's existing phone id.
					var oldPhone = master.Phones.FirstOrDefault(x => x.Number.ToString() == phone.Number.ToString());
					if(oldPhone == null) {
						phone.Actor = master;
						phone.Rank = 0;
						master.Phones.Add(phone);
					} else {
						AddMergeMapping(mergeMapping, phone, oldPhone.Id);
					}
				}

				foreach(var email in slave.Emails.ToList()) {
					// Emails match case-insensitively on address, and addresses match
					// case-insensitively on their formatted text.
					var oldEmail = master.Emails.FirstOrDefault(x => string.Compare(x.Address, email.Address, true) == 0);
					if(oldEmail == null) {
						email.Actor = master;
						email.Rank = 0;
						master.Emails.Add(email);
					}
					else {
						AddMergeMapping(mergeMapping, email, oldEmail.Id);
					}
				}

				foreach(var adr in slave.Addresses.ToList()) {
					var oldAddress = master.Addresses.FirstOrDefault(x => string.Compare(x.FormatedAddress, adr.FormatedAddress, true) == 0);
					if(oldAddress == null) {
						adr.Actor = master;
						adr.Rank = 0;
						master.Addresses.Add(adr);
					} else {
						AddMergeMapping(mergeMapping, adr, oldAddress.Id);
					}
				}

				// Contacts are deduplicated by the contacted actor id, and no mapping is recorded
				// for a skipped one.
				foreach(var contact in slave.Contacts.ToList()) {
					if(!master.Contacts.Any(x => x.ActorId == contact.ActorId)) {
						contact.ContactOf = master;
						contact.Rank = 0;
						master.Contacts.Add(contact);
					}
				}

				foreach(var classification in slave.Classifications.ToList()) {

					bool toSkip = true;
					// If the definition is unique and the master already has any item of that
					// definition, the classification is left on the slave.
					if(classification.ClassificationItem.Definition.IsUnique && master.Classifications.Any(x => x.ClassificationItem.Definition.Id == classification.ClassificationItem.Definition.Id)) {
						toSkip = false;
					}

					// Otherwise it moves only if the master lacks the same item. Unlike the other
					// collections, it is also removed from the slave explicitly.
					if(toSkip && !master.Classifications.Any(x => x.ClassificationItemId == classification.ClassificationItemId)) {
						slave.Classifications.Remove(classification);

						classification.ObjectId = master.Id;
						classification.Rank = 0;
						master.Classifications.Add(classification);
					}
				}

				// An id number moves only if the master has none with the same descriptor.
				// CanMergeActor has already rejected differing values.
				foreach(var ident in slave.IdNumbers.ToList()) {
					if(!master.IdNumbers.Any(x => x.Descriptor.Id == ident.Descriptor.Id)) {
						ident.ObjectId = master.Id;
						master.IdNumbers.Add(ident);
					}
				}

				// Notes are all moved, with no deduplication.
				foreach(var note in slave.Notes.ToList()) {
					note.ObjectId = master.Id;
					master.Notes.Add(note);
				}

				// Metadata deduplicates by the runtime type of its payload, so the master keeps
				// its own entry of each type.
				foreach(var metaData in slave.MetaData.ToList()) {
					Type t = metaData.MetaDataObject.GetType();

					if(!master.MetaData.Any(x => x.MetaDataObject.GetType() == t)) {
						metaData.ObjectId = master.Id;
						master.MetaData.Add(metaData);
					}
				}

				// Only properties whose bool value is true are merged. A matching definition on
				// the master is set to true, and otherwise the slave property moves.
				foreach(var props in slave.Properties.Where(x => x.BoolValue.GetValueOrDefault()).ToList()) {

					var prop = master.Properties.FirstOrDefault(x => x.DefinitionId == props.DefinitionId);
					if(prop == null) {
						props.ObjectId = master.Id;
						master.Properties.Add(props);
					} else {
						prop.BoolValue = true;
					}
				}


			}

			// When nothing was copied, the master is touched instead.
			if(!master.IsDirty) {
				master.Touch();
			}
		}

		/// <summary>
		/// Builds a metadata record keyed on the old object's class id and object id. Its payload
		/// is an ObjectMerge holding the id of the object it was merged into.
		/// </summary>
		private static void AddMergeMapping(MetaDataCollection mappings, BusinessObject oldObj, int newId) {
			DataObjects.MetaData m = new DataObjects.MetaData(mappings.Context);
			m.ObjectClassId = oldObj.ClassId;

			// Subclass ids are stored as their base class id, so lookups work whichever subtype
			// the caller passes.
			int? parentClassId = GetMergeParentClassId(m.ObjectClassId);

			if(parentClassId.HasValue) {
				m.ObjectClassId = parentClassId.Value;
			}

			m.ObjectId = oldObj.Id;

			var merge = new ObjectMerge();
			merge.NewObjectId = newId;

			m.MetaDataObject = merge;

			mappings.Add(m);
		}

		/// <summary>
		/// Reads the record written by AddMergeMapping, using the same class id normalization.
		/// Returns 0 when no mapping exists. For example, if PhysicalActor 42 was merged into 7,
		/// the record sits under the Actor class id, and GetMergedId with the PhysicalActor,
		/// MoralActor or Actor class id and 42 returns 7.
		/// </summary>
		public static int GetMergedId(Context context, int classId, int oldId) {
			int? parentClassId = GetMergeParentClassId(classId);

			if(parentClassId.HasValue) {
				classId = parentClassId.Value;
			}

			var criterias = new Filter.Criteria();
			criterias.Add(new Criterion(BusinessEntity.MetaData, MetaDataAttributes.ObjectId, oldId, Criterion.Operators.Equal), Filter.Criteria.LogicalOperartors.And);
			criterias.Add(new Criterion(BusinessEntity.MetaData, MetaDataAttributes.ObjectClassId, classId, Criterion.Operators.Equal), Filter.Criteria.LogicalOperartors.And);

			var mappings = new MetaDataCollection(context);
			mappings.Load(criterias, 0, 0);

			var merge = mappings.GetData<ObjectMerge>();

			if(merge != null) {
				return merge.NewObjectId;
			}

			return 0;
		}

		/// <summary>
		/// Only the two actor subclasses and the two address subclasses are mapped. Any other class
		/// id returns null and is used unchanged.
		/// </summary>
		private static int? GetMergeParentClassId(int classId) {
			if(classId == ClassIds.Get(typeof(PhysicalActor)) || classId == ClassIds.Get(typeof(MoralActor))) {
				return ClassIds.Get(typeof(Actor));
			}
			else if(classId == ClassIds.Get(typeof(NorthAmericanAddress)) || classId == ClassIds.Get(typeof(InternationalAddress))) {
				return ClassIds.Get(typeof(Address));
			}

			return null;
		}

		/// <summary>
		/// Placeholder {0} is the old actor id and {1} is the new one. Both are ints, so the
		/// formatted SQL contains only numbers.
		/// </summary>
		private static string GetMergeActor_IndexedDataQuery(Context context, int oldId, int newId) {

			StringBuilder sb = new StringBuilder();

			// In array columns, each element equal to the old id is replaced through unnest. For
			// example, {5,9} with old id 9 and new id 3 becomes {5,3}. The @> containment filter
			// limits the update to rows that contain the old id.
			sb.AppendLine("UPDATE indexed_data.activity set assignee_actor_ids = (SELECT ARRAY (SELECT CASE WHEN x = {0} THEN {1} ELSE x END FROM unnest(assignee_actor_ids) x)) WHERE assignee_actor_ids @> Array[{0}];");
			sb.AppendLine("UPDATE indexed_data.client set actor_id = {1} WHERE actor_id = {0};");
			sb.AppendLine("UPDATE indexed_data.client set responsible_actor_id = {1} WHERE responsible_actor_id = {0};");
			sb.AppendLine("UPDATE indexed_data.client set attention_actor_id = {1} WHERE attention_actor_id = {0};");
			sb.AppendLine("UPDATE indexed_data.corporationinfo set actor_id = {1} WHERE actor_id = {0};");
			sb.AppendLine("UPDATE indexed_data.matter set responsible_id = {1} WHERE responsible_id = {0};");
			sb.AppendLine("UPDATE indexed_data.matter set client_actor_id = {1} WHERE client_actor_id = {0};");
			sb.AppendLine("UPDATE indexed_data.matter set erc_actor_id = {1} WHERE erc_actor_id = {0};");
			sb.AppendLine("UPDATE indexed_data.matter_actor set actor_id = {1} WHERE actor_id = {0};");
			sb.AppendLine("UPDATE indexed_data.planning set responsible_id = {1} WHERE responsible_id = {0};");
			sb.AppendLine("UPDATE indexed_data.planning set activities_assignee_actor_ids = (SELECT ARRAY (SELECT CASE WHEN x = {0} THEN {1} ELSE x END FROM unnest(activities_assignee_actor_ids) x)) WHERE activities_assignee_actor_ids @> Array[{0}];");
			sb.AppendLine("UPDATE indexed_data.sharetransaction set transferor_id = {1} WHERE transferor_id = {0};");
			sb.AppendLine("UPDATE indexed_data.sharetransaction set assignee_id = {1} WHERE assignee_id = {0};");
			sb.AppendLine("UPDATE indexed_data.subledger_transaction set actor_id = {1} WHERE actor_id = {0};");
			sb.AppendLine("UPDATE indexed_data.supplier set actor_id = {1} WHERE actor_id = {0};");
			sb.AppendLine("UPDATE indexed_data.supplier set attention_actor_id = {1} WHERE attention_actor_id = {0};");
			sb.AppendLine("UPDATE indexed_data.timesheet set actor_id = {1} WHERE actor_id = {0};");
			sb.AppendLine("UPDATE indexed_data.chat set participant_actor_ids = (SELECT ARRAY (SELECT CASE WHEN x = {0} THEN {1} ELSE x END FROM unnest(participant_actor_ids) x)) WHERE participant_actor_ids @> Array[{0}];");
			sb.AppendLine("UPDATE indexed_data.external_outlay set actor_id = {1} WHERE actor_id = {0};");

			return string.Format(sb.ToString(), oldId, newId);
		}
  #endregion
  #region Methods
		#region HasMinuteBook
		/// <summary>
		/// Reads the minute book id from the indexed actor record. A value above zero means the
		/// actor has a minute book.
		/// </summary>
		public static bool HasMinuteBook(int ActorId, OBVATO.Core.DataObjects.Context context) {
			var actor = Singleton<IndexedActorCreator>.Instance.Create(ActorId, context) as IndexedActor;

			return actor.MinuteBookId > 0;


		}
		#endregion
		#region MergeCorpoInformations
		/// <summary>
		/// Called with a slave's info as master and the actor master's old infos as slaves. Scalar
		/// fields follow a fill-if-empty rule, and child collections are moved only when no
		/// equivalent exists on the master.
		/// </summary>
		private static void MergeCorpoInformations(CorporationInfo master, params CorporationInfo[] slaves) {
			foreach(var slave in slaves) {

				foreach(var accountant in slave.Accountants.ToList()) {
					// Accountants deduplicate on firm plus contact, and bank infos on bank plus
					// contact.
					if(!master.Accountants.Any(x => x.AccountantFirmId == accountant.AccountantFirmId && x.ContactId == accountant.ContactId)) {
						accountant.Corporation = master;

						master.Accountants.Add(accountant);
					}
				}

				foreach(var bank in slave.BankInfos.ToList()) {
					if(!master.BankInfos.Any(x => x.BankId == bank.BankId && x.ContactId == bank.ContactId)) {
						bank.Corporation = master;

						master.BankInfos.Add(bank);
					}
				}

				if(!string.IsNullOrEmpty(slave.BookNumber) && string.IsNullOrEmpty(master.BookNumber)) {
					master.BookNumber = slave.BookNumber;
				}

				if(slave.CheckerFirmId > 0 && master.CheckerFirmId == 0) {
					master.CheckerFirmId = slave.CheckerFirmId;
				}

				if(slave.CheckerId > 0 && master.CheckerId == 0) {
					master.CheckerId = slave.CheckerId;
				}

				if(slave.CorporationStatus != null && master.CorporationStatus == null) {
					master.CorporationStatus = slave.CorporationStatus;
				}

				if(slave.CorporationType != null && master.CorporationType == null) {
					master.CorporationType = slave.CorporationType;
				}

				if(slave.CurrentLegalSystem != null && master.CurrentLegalSystem == null) {
					master.CurrentLegalSystem = slave.CurrentLegalSystem;
				}

				// Dates, like the other scalar fields, are copied only when the slave has a value
				// and the master has none.
				if(slave.FinancialYearEnd.HasValue) {
					if(!master.FinancialYearEnd.HasValue) {
						master.FinancialYearEnd = slave.FinancialYearEnd;
					}
				}

				if(slave.ImmatriculationDate.HasValue) {
					if(!master.ImmatriculationDate.HasValue) {
						master.ImmatriculationDate = slave.ImmatriculationDate;
					}
				}

				// Incorporators deduplicate by actor id, and other names by a case-insensitive
				// ordinal name comparison.
				foreach(var incorporor in slave.Incorporators.ToList()) {
					if(!master.Incorporators.Any(x => x.ActorId == incorporor.ActorId)) {
						incorporor.Corporate = master;

						master.Incorporators.Add(incorporor);
					}
				}

				if(slave.IntialLegalSystem != null && master.IntialLegalSystem == null) {
					master.IntialLegalSystem = slave.IntialLegalSystem;
				}

				if(slave.LegalForm != null && master.LegalForm == null) {
					master.LegalForm = slave.LegalForm;
				}

				if(slave.NumberEmployees != null && master.NumberEmployees == null) {
					master.NumberEmployees = slave.NumberEmployees;
				}

				foreach(var other in slave.OtherNames.ToList()) {
					if(!master.OtherNames.Any(x => x.Name.Equals(other.Name, StringComparison.OrdinalIgnoreCase))) {
						other.Corporation = master;

						master.OtherNames.Add(other);
					}
				}

				if(!string.IsNullOrEmpty(slave.PlaceOfIssue) && string.IsNullOrEmpty(master.PlaceOfIssue)) {
					master.PlaceOfIssue = slave.PlaceOfIssue;
				}

			}
		}
		#endregion
  #endregion
  #endregion
}
}
