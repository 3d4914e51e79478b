/*
 * Static helpers for actor records, which are either physical persons or moral entities: building
 * search criteria over the indexed actor table, saving and deleting actors with their corporation
 * information inside storage transactions, and copying sub-collections from one actor to another.
 * Other groups keep titles and genders consistent, rebuild every indexed actor row page by page,
 * cache client, supplier, lawyer and employee status as boolean properties, update an actor from a
 * directory lawyer record, and merge corporation data from one record into another with paired
 * Compare and Assign methods. Almost every method builds a fresh collection or data object from a
 * Context and loads it with Criteria. Methods that change a status property can also save it and
 * then re-sync the actor's indexed row through IndexedActorCreator. The class holds no state of
 * its own, so calls can be made in any order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using OBVATO.Classes;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Collections;
using OBVATO.Utilities.Extensions;
using Lawyer = OBVATO.Core.LawyerInfoWebAccess.Lawyer;

namespace OBVATO.Core.BusinessTools
{
	/// <summary>
	/// Holds only static methods and two string constants, so nothing is shared between calls
	/// except what the Context, storage and singletons carry.
	/// </summary>
	public class BTActor
	{
		/// <summary>
		/// This nomenclature is used in expression for meta data about client number.
		/// </summary>
		public const string c_ClientNumberExpressionName = "Client";

		/// <summary>
		/// This nomenclature is used in expression for meta data about supplier number.
		/// </summary>
		public const string c_SupplierNumberExpressionName = "Fournisseur";

		#region Queries

		public static Criteria BuildSimilarActorCriteria(Context context, Actor actor, CorporationInfo corpo = null)
		{
			// The result is an AND of two parts: an OR of name groups, and a type equality. Each
			// name group requires every token of one name to match SearchString with Like.
			Criteria backCriteria = new Criteria();
			Criteria nameCriteria = new Criteria();

			// A name is cut into tokens at spaces, commas, periods and apostrophes, with empty
			// pieces dropped. Example: "Blue River, Inc." gives "Blue", "River" and "Inc", so the
			// group becomes SearchString Like Blue AND Like River AND Like Inc.
			char[] splitChar = new[] { ' ', ',', '.', '\'' };

			Criteria logFirmCriterias = new Criteria();
			// DisplayName must not be null, because Split is called on it directly.
			foreach (var split in actor.DisplayName.Split(splitChar, StringSplitOptions.RemoveEmptyEntries))
			{
				logFirmCriterias.Add(new Criterion(IndexedDataEntity.Actor, StandardIndexedAttributes.SearchString, split, Criterion.Operators.Like), Criteria.LogicalOperartors.And);
			}
			// A name made only of separator characters gives no tokens, and its empty group is not
			// added.
			if (logFirmCriterias.Count > 0)
			{
				nameCriteria.Add(logFirmCriterias, Criteria.LogicalOperartors.Or);
			}

			// Only moral actors add their corporation's other names. Each other name becomes one
			// more OR'd group, so an actor matches when all tokens of any one of its names match.
			if (actor is MoralActor)
			{
				// Passing corpo spares a storage load. Otherwise the corporation info is loaded by
				// the actor's Id, and its OtherNames are used whatever Load returned.
				if (corpo == null)
				{
					corpo = new CorporationInfo(actor as MoralActor, context);
					corpo.Load(new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, actor.Id));
				}

				foreach (var oName in corpo.OtherNames)
				{
					Criteria otherNameCriteria = new Criteria();
					foreach (var split in oName.Name.Split(splitChar, StringSplitOptions.RemoveEmptyEntries))
					{
						otherNameCriteria.Add(new Criterion(IndexedDataEntity.Actor, StandardIndexedAttributes.SearchString, split, Criterion.Operators.Like), Criteria.LogicalOperartors.And);
					}

					if (otherNameCriteria.Count > 0)
					{
						nameCriteria.Add(otherNameCriteria, Criteria.LogicalOperartors.Or);
					}
				}
			}

			// When no name produced any token, the name part is left out and only the type test
			// remains.
			if (nameCriteria.Count > 0)
			{
				backCriteria.Add(nameCriteria, Criteria.LogicalOperartors.And);
			}

			// The type criterion is added in every case, so this overload never returns an empty
			// Criteria.
			backCriteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Type, actor.Type), Criteria.LogicalOperartors.And);

			return backCriteria;
		}

		public static Criteria BuildSimilarActorCriteria(
			Context context
			, IEnumerable<string> searchStrings
			, ActorType? actorType = null)
		{
			// Each non-empty search string is tokenized like a display name into its own AND
			// group, and the groups are OR'd. Null or empty strings and a null sequence add
			// nothing.
			Criteria backCriteria = new Criteria();
			Criteria searchStringCriteria = new Criteria();

			char[] splitChar = new[] { ' ', ',', '.', '\'' };

			if (searchStrings != null)
			{
				foreach (string searchString in searchStrings)
				{
					if (!string.IsNullOrEmpty(searchString))
					{
						Criteria innerCriteria = new Criteria();
						foreach (var split in searchString.Split(splitChar, StringSplitOptions.RemoveEmptyEntries))
						{
							innerCriteria.Add(
								new Criterion(IndexedDataEntity.Actor, StandardIndexedAttributes.SearchString, split, Criterion.Operators.Like)
								, Criteria.LogicalOperartors.And);
						}

						if (innerCriteria.Count > 0)
						{
							searchStringCriteria.Add(innerCriteria, Criteria.LogicalOperartors.Or);
						}
					}
				}
			}

			// The search part is added only when at least one string produced a token, so an empty
			// subgroup never reaches the query.
			if (searchStringCriteria.Count > 0)
			{
				backCriteria.Add(searchStringCriteria, Criteria.LogicalOperartors.And);
			}

			if (actorType != null)
			{
				// The nullable enum is unwrapped and compared as its integer value.
				backCriteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Type, (int)actorType.Value), Criteria.LogicalOperartors.And);
			}

			// Returns null, not an empty Criteria, when neither a token nor a type was given.
			// Callers must test for null before combining the result.
			return backCriteria.Count > 0 ? backCriteria : null;
		}

		/// <summary>
		/// BTFilter.BuildCriteria merges the search words, the filters and the extra criteria into
		/// one Criteria for the indexed actor entity. The collection also receives the search words
		/// through its constructor.
		/// </summary>
		public static IndexedActorCollection SearchActors(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, IndexedActorFilters filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, uint limit = 0, uint offset = 0)
		{
			IndexedActorCollection actors = new IndexedActorCollection(context, searchWords);

			Criteria criteria = BTFilter.BuildCriteria(searchWords, filters, additionalCriteria, IndexedDataEntity.Actor);
			actors.SortDescriptor = sortDescriptor;
			Status status = Status.Success;
			// With an attribute list, Query fetches only those columns. Without one, Load fills
			// complete indexed rows. Both receive the same offset and limit as given.
			if (attributes != null)
			{
				status = actors.Query(attributes, criteria, offset, limit);
			}
			else
			{
				status = actors.Load(criteria, offset, limit);
			}

			// Any status other than Success yields null instead of a partly filled collection.
			return status == Status.Success ? actors : null;
		}

		/// <summary>
		/// Builds the same criteria and sort as SearchActors but asks the collection for ids only.
		/// idAttribute picks the column read as the id and is passed on unchanged when null.
		/// </summary>
		public static List<int> SearchActorIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, IndexedActorFilters filters = null,
			ICriteria additionalCriteria = null, Enum idAttribute = null)
		{
			IndexedActorCollection actors = new IndexedActorCollection(context, searchWords);
			Criteria criteria = BTFilter.BuildCriteria(searchWords, filters, additionalCriteria, IndexedDataEntity.Actor);
			actors.SortDescriptor = sortDescriptor;
			return actors.GetIds(idAttribute, criteria);
		}

		/// <summary>
		/// Counts the rows that SearchActors would match with the same words, filters and criteria.
		/// No sort or paging is applied.
		/// </summary>
		public static long CountActors(Context context, string[] searchWords = null, IndexedActorFilters filters = null, ICriteria additionalCritria = null)
		{
			IndexedActorCollection actors = new IndexedActorCollection(context, searchWords);
			Criteria criteria = BTFilter.BuildCriteria(searchWords, filters, additionalCritria, IndexedDataEntity.Actor);
			return actors.QueryCount(criteria);
		}

		/// <summary>
		/// Returns the position of the given id within the filtered and sorted result, as computed
		/// by GetIndex. The sort descriptor must equal the one used for listing, or the position
		/// will not line up with the list.
		/// </summary>
		public static int GetActorIndex(int id, Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, IndexedActorFilters filters = null,
			ICriteria additionalCriteria = null, Enum idAttribute = null)
		{
			IndexedActorCollection actors = new IndexedActorCollection(context, searchWords);
			Criteria criteria = BTFilter.BuildCriteria(searchWords, filters, additionalCriteria, IndexedDataEntity.Actor);
			actors.SortDescriptor = sortDescriptor;
			return actors.GetIndex(id, idAttribute, criteria);
		}

		public static IndexedActorFilters CreateFilters(Context context)
		{
			// Initialize is called with true before the filters are handed back.
			IndexedActorFilters filters = new IndexedActorFilters(context);
			filters.Initialize(true);
			return filters;
		}

		public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
		{
			// When the permission manager reports that this context could never read indexed
			// actors, the filters are left as they are and no query runs.
			if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(IndexedActor), BTFeaturePermission.Actions.Read, context))
			{
				DataAccessBase da = new DAIndexedActor(context.Storage);
				// With syncWithSearchWordsOnly set, the filters are passed as null, so the filter
				// values are synced against the search words and extra criteria alone. The current
				// filter selections then do not narrow one another.
				Criteria criteria = BTFilter.BuildCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria, IndexedDataEntity.Actor);
				BTFilter.SyncFilters(typeof(IndexedActor), da, criteria, filters, context);
			}
		}

		public static IEnumerable<int> GetActorIdsByEmail(string email, Context context)
		{
			EmailCollection emailCollection = new EmailCollection(context);
			// Matches the Address column by equality with the given text.
			Status status = emailCollection.Load(new Criterion(BusinessEntity.Email, EmailAttributes.Address, email));

			// Gives the distinct actor ids of all matching emails, so an actor holding the address
			// twice appears once. Gives null when Load does not return Success. The enumeration is
			// deferred over the already loaded collection.
			return status == Status.Success ? emailCollection.Select(x => x.ActorId).Distinct() : null;
		}

		#endregion

		/// <summary>
		/// Need to manage the CorpoInfo because an Actor will anyway be valid (because of it basic attributes) but but the included collections can be invalid:
		/// for example the identification. So we need to build the validation manager from scratch and we cannot use the standard IsValid because of it recursivety.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="actor"></param>
		/// <param name="corpoInfo"></param>
		/// <returns></returns>
		public static Status ValidateActor(Context context, Actor actor, CorporationInfo corpoInfo)
		{
			// Both IsValid calls run before their results are combined, so a failed actor does not
			// keep the corporation info from being checked.
			Status status = Status.Success;
			bool isActorValid = actor.IsValid();

			// Without corporation info only the actor's own validity decides. Either failure gives
			// InvalidObject.
			if (corpoInfo != null)
			{
				bool isCorpoValid = corpoInfo.IsValid();

				if (!isActorValid || !isCorpoValid)
				{
					status = Status.InvalidObject;
				}
			}
			else if (!isActorValid)
			{
				status = Status.InvalidObject;
			}

			return status;
		}

		public static Status SaveActor(Context context, Actor actor, CorporationInfo corpoInfo)
		{
			// Everything runs inside one storage transaction, and its status is the lambda's
			// return value.
			return context.Storage.Transaction(() =>
			{
				Status status = ValidateActor(context, actor, corpoInfo);
				if (status == Status.Success)
				{
					if (corpoInfo != null)
					{
						// The actor is saved before the corporation info, so a new actor has an id
						// by the time the corporation info links to it.
						status = actor.Save();
						if (status == Status.Success)
						{
							// A corporation info not yet tied to an actor is linked to the actor
							// just saved. The reference is first cleared and then set to the actor
							// cast as MoralActor, which is null for a physical actor.
							if (corpoInfo.ActorId == 0)
							{
								corpoInfo.Actor = null;
								corpoInfo.Actor = actor as MoralActor;
							}
							// The corporation info is saved only if the actor save succeeded. A
							// failed actor save returns that status and skips this step.
							status = corpoInfo.Save();
						}
					}
					else
					{
						status = actor.Save();
					}
				}

				return status;
			}
				);
		}

		/// <summary>
		/// Will save the actor, and all actors that must be related based on the composition of the actor like in a corpo info
		/// </summary>
		/// <param name="context">context</param>
		/// <param name="actor">actor reference</param>
		/// <param name="corpoInfo">corporation information</param>
		/// <returns>return the status of the save operation</returns>
		[SuppressMessage("ReSharper", "MethodTooLong")]
		public static Status DoSaveActorAndDependencies(Context context, Actor actor, CorporationInfo corpoInfo)
		{
			return context.Storage.Transaction(() =>
			{
				// Order inside the transaction: validate, save dirty contacts' actors, save the
				// actor, link the corporation info, save dirty CorpoActors' actors, handle dirty
				// incorporators, then save the corporation info. The first failing save returns
				// its status at once.
				Status status = ValidateActor(context, actor, corpoInfo);
				if (status == Status.Success)
				{
					// Id negatif devient 0 afin de pouvoir sauver les données nécessaires pour le corpoInfo
					if (actor.Id < 0)
					{
						// A negative id is reset to 0 before any save, so the actor is stored as a
						// new record.
						actor.Id = 0;
					}

					// Collects the actors saved during this call. Later new actors with the same
					// DisplayName reuse an entry instead of being saved again. Example: a new
					// contact and a new director both shown as "Blue River Inc." produce one saved
					// actor that both links point to.
					List<Actor> actors = new List<Actor>();

					// Save les actors de la table contact.
					foreach (var contact in actor.Contacts.Where(x => x.IsDirty))
					{
						var contactactor = contact.Actor;
						// The actor is detached from the contact while it is handled. It is
						// reattached either as the saved actor or as an earlier duplicate.
						contact.Actor = null;


						// Id negatif devient 0 afin de pouvoir sauver les données nécessaires
						if (contactactor.Id < 0)
						{
							contactactor.Id = 0;
						}

						// Only new actors are matched by name. An already stored actor is always
						// saved, even if another saved actor has the same DisplayName.
						if (contactactor.IsNew)
						{
							var otheActor = actors.FirstOrDefault(x => x.DisplayName == contactactor.DisplayName);
							if (otheActor != null)
							{
								contact.Actor = otheActor;
								continue;
							}
						}

						status = contactactor.Save();
						// A failed contact save returns straight out of the transaction lambda.
						// The main actor and the corporation info are then not saved.
						if (status != Status.Success)
						{
							return status;
						}

						contact.Actor = contactactor;
						actors.Add(contactactor);
					}


					// The main actor is saved only after all dirty contacts' actors succeeded.
					status = actor.Save();
					if (corpoInfo != null && status == Status.Success)
					{
						// Same re-linking as in SaveActor: a corporation info with ActorId 0 takes
						// the saved actor, cast as MoralActor.
						if (corpoInfo.ActorId == 0)
						{
							corpoInfo.Actor = null;
							corpoInfo.Actor = actor as MoralActor;
						}

						// Save les actors de la table CorpoActor
						foreach (var corpoActor in corpoInfo.CorpoActors.Where(x => x.IsDirty))
						{
							var adminActor = corpoActor.Actor;
							corpoActor.Actor = null;

							// Id negatif devient 0 afin de pouvoir sauver les données nécessaires
							if (adminActor.Id < 0)
							{
								adminActor.Id = 0;
							}

							if (adminActor.IsNew)
							{
								var otheActor = actors.FirstOrDefault(x => x.DisplayName == adminActor.DisplayName);
								if (otheActor != null)
								{
									corpoActor.Actor = otheActor;
									continue;
								}
							}

							status = adminActor.Save();
							if (status != Status.Success)
							{
								return status;
							}

							corpoActor.Actor = adminActor;
							actors.Add(adminActor);
						}

						// Save les acteurs de la table Incorporators
						foreach (var fondateur in corpoInfo.Incorporators.Where(x => x.IsDirty).ToList())
						{
							if (actors != null)
							{
								// An incorporator whose actor has the same DisplayName as any
								// actor saved in this call is linked to that saved actor, without
								// a validity check or a save.
								var otherActor = actors.FirstOrDefault(x => x.DisplayName == fondateur.Actor.DisplayName);
								if (otherActor == null)
								{
									var fActor = fondateur.Actor;
									fondateur.Actor = null;
									// An invalid unmatched incorporator actor is not saved. Its
									// incorporator entry is dropped from the corporation info, and
									// it stays detached.
									if (fActor.IsValid())
									{
										// Id negatif devient 0 afin de pouvoir sauver les données nécessaires
										if (fActor.Id < 0)
										{
											fActor.Id = 0;
										}

										if (fActor.IsNew)
										{
											var otherAdmin = actors.FirstOrDefault(x => x.DisplayName == fActor.DisplayName);
											if (otherAdmin != null)
											{
												fondateur.Actor = otherAdmin;
												continue;
											}
										}
										// The incorporator actor is reattached whatever the
										// status. A failure then ends the transaction lambda with
										// that status. Incorporator actors saved here are not
										// added to the list of saved actors.
										status = fActor.Save();
										fondateur.Actor = fActor;
										if (status == Status.Success)
										{
											continue;
										}

										return status;
									}
									corpoInfo.Incorporators.Remove(fondateur);
									continue;
								}
								fondateur.Actor = otherActor;
							}
						}
						// The corporation info is saved only when the main actor save succeeded.
						// Its status becomes the result.
						status = corpoInfo.Save();
					}
				}

				return status;
			}
				);
		}

		public static Status DeleteActor(Actor actor, Context context)
		{
			// Deletes the moral actor's corporation info first and the actor second. The two
			// deletes run without a transaction of their own here.
			Status status = Status.Success;

			if (actor is MoralActor)
			{
				CorporationInfo corpoInfo = new CorporationInfo(actor as MoralActor, context);
				// When no corporation info loads with Success, the actor delete still goes ahead.
				// A failed corporation info delete stops the actor delete.
				if (corpoInfo.Load(new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, actor.Id)) == Status.Success)
				{
					status = corpoInfo.Delete();
				}
			}

			if (status == Status.Success)
			{
				status = actor.Delete();
			}

			return status;
		}

		/// <summary>
		/// Transfert and add all addresses of a list to a specific actor
		/// </summary>
		/// <param name="actor"></param>
		/// <param name="addressCollection"></param>
		/// <param name="transferTypes"></param>
		public static void TransfertAddresses(Actor actor, IEnumerable<Address> addressCollection, bool transferTypes = false)
		{
			// Each source address becomes a new address object owned by the target actor, copied
			// field by field. The source addresses stay with their own actor, and no Id or
			// ParentId is copied.
			foreach (var item in addressCollection)
			{
				// A North American format is read as NorthAmericanAddress. Every other format is
				// read as InternationalAddress.
				if (item.Format == AddressFormat.NorthAmerica)
				{
					NorthAmericanAddress naAll = item as NorthAmericanAddress;

					NorthAmericanAddress newAdd = new NorthAmericanAddress(actor, actor.Context);
					newAdd.Country = naAll.Country;
					newAdd.Division = naAll.Division;
					newAdd.City = naAll.City;
					newAdd.PostalCode = naAll.PostalCode;
					newAdd.AdditionalDeliveryInformation = naAll.AdditionalDeliveryInformation;
					newAdd.CivicAddress = naAll.CivicAddress;
					newAdd.Rank = naAll.Rank;
					newAdd.Start = naAll.Start;
					newAdd.End = naAll.End;
					newAdd.IsConfidential = naAll.IsConfidential;

					// Address types are copied only on request. The conversion methods pass false,
					// and CopyActor passes true.
					if (transferTypes)
					{
						newAdd.Type = naAll.Type;
					}

					actor.Addresses.Add(newAdd);
				}
				else
				{
					InternationalAddress inter = item as InternationalAddress;

					InternationalAddress newInter = new InternationalAddress(actor, actor.Context);
					newInter.Country = inter.Country;
					newInter.FirstLine = inter.FirstLine;
					newInter.SecondLine = inter.SecondLine;
					newInter.ThirdLine = inter.ThirdLine;
					newInter.AdditionalDeliveryInformation = inter.AdditionalDeliveryInformation;
					newInter.Rank = inter.Rank;
					newInter.Start = inter.Start;
					newInter.End = inter.End;
					newInter.IsConfidential = inter.IsConfidential;

					if (transferTypes)
					{
						newInter.Type = inter.Type;
					}

					actor.Addresses.Add(newInter);
				}
			}
		}

		/// <summary>
		/// Transfert and add all phones of a list to a specific actor
		/// </summary>
		/// <param name="actor"></param>
		/// <param name="phoneCollection"></param>
		/// <param name="transferTypes"></param>
		public static void TransfertPhones(Actor actor, IEnumerable<Phone> phoneCollection, bool transferTypes = false)
		{
			// Number, rank and confidentiality are copied to a new phone owned by the target. The
			// type is copied only when transferTypes is true.
			foreach (var item in phoneCollection)
			{
				Phone newPhone = new Phone(actor, actor.Context);
				newPhone.Number = item.Number;
				newPhone.Rank = item.Rank;
				newPhone.IsConfidential = item.IsConfidential;
				if (transferTypes)
				{
					newPhone.Type = item.Type;
				}

				actor.Phones.Add(newPhone);
			}
		}

		/// <summary>
		/// Transfert and add all emails of a list to a specific actor
		/// </summary>
		/// <param name="actor"></param>
		/// <param name="emailCollection"></param>
		/// <param name="transferTypes"></param>
		public static void TransfertEmails(Actor actor, IEnumerable<Email> emailCollection, bool transferTypes = false)
		{
			// Same rule as phones: a new email owned by the target, with the type copied only on
			// request.
			foreach (var item in emailCollection)
			{
				Email newEmail = new Email(actor, actor.Context);
				newEmail.Address = item.Address;
				newEmail.Rank = item.Rank;
				newEmail.IsConfidential = item.IsConfidential;
				if (transferTypes)
				{
					newEmail.Type = item.Type;
				}

				actor.Emails.Add(newEmail);
			}
		}

		/// <summary>
		/// Transfert and add all contacts of a list to a specific actor
		/// </summary>
		/// <param name="actor"></param>
		/// <param name="contactCollection"></param>
		public static void TransfertContacts(Actor actor, IEnumerable<Contact> contactCollection)
		{
			// The new contact points at the same linked actor as the source contact, not at a copy
			// of it. Only role and rank are copied.
			foreach (var item in contactCollection)
			{
				Contact newContact = new Contact(item.Actor, actor, actor.Context);
				newContact.Role = item.Role;
				newContact.Rank = item.Rank;

				actor.Contacts.Add(newContact);
			}
		}

		/// <summary>
		/// Transfert and add all Id numbers of a list to a specific actor
		/// </summary>
		/// <param name="actor"></param>
		/// <param name="idNumberCollection"></param>
		/// <param name="transferDescriptors"></param>
		public static void TransfertIdNumbers(Actor actor, IEnumerable<IdNumber> idNumberCollection, bool transferDescriptors = false)
		{
			// Each new IdNumber gets only the value. Its descriptor is copied only when
			// transferDescriptors is true, and no owning object id is set here.
			foreach (var item in idNumberCollection)
			{
				IdNumber idNumber = new IdNumber(actor.Context);
				idNumber.Value = item.Value;
				if (transferDescriptors)
				{
					idNumber.Descriptor = item.Descriptor;
				}

				actor.IdNumbers.Add(idNumber);
			}
		}

		/// <summary>
		/// Transfert and add all notes of a list to a specific actor
		/// </summary>
		/// <param name="actor"></param>
		/// <param name="noteCollection"></param>
		public static void TransferNotes(Actor actor, IEnumerable<Note> noteCollection)
		{
			// Copies each note's value and date into a new note owned by the target actor.
			foreach (var item in noteCollection)
			{
				Note note = new Note(actor, actor.Context);
				note.Value = item.Value;
				note.Date = item.Date;

				actor.Notes.Add(note);
			}
		}

		/// <summary>
		/// Transfert and add all Classification items of a list to a specific actor
		/// </summary>
		/// <param name="context"></param>
		/// <param name="actor"></param>
		/// <param name="classificationItemLinkCollection"></param>
		public static void TransferClassification(Context context, Actor actor, IEnumerable<ClassificationItemLink> classificationItemLinkCollection)
		{
			// The new link shares the same ClassificationItem instance as the source and copies
			// its rank.
			foreach (var item in classificationItemLinkCollection)
			{
				ClassificationItemLink link = new ClassificationItemLink(context);
				link.ClassificationItem = item.ClassificationItem;
				link.Rank = item.Rank;

				actor.Classifications.Add(link);
			}
		}

		/// <summary>
		/// Transfert and add all Properties of a list to a specific actor
		/// </summary>
		/// <param name="context"></param>
		/// <param name="actor"></param>
		/// <param name="businessObjectPropertyCollection"></param>
		public static void TransferProperties(Context context, Actor actor, IEnumerable<BusinessObjectProperty> businessObjectPropertyCollection)
		{
			// The new property shares the source's definition object and copies the value.
			foreach (var item in businessObjectPropertyCollection)
			{
				BusinessObjectProperty objectProperty = new BusinessObjectProperty(context);
				objectProperty.Definition = item.Definition;
				objectProperty.Value = item.Value;

				actor.Properties.Add(objectProperty);
			}
		}

		public static void SyncTitleWithGender(PhysicalActor actor, Context context = null)
		{
			// A null actor is ignored. Otherwise the title is replaced by the one
			// GetTitleFromGender picks from the current gender and title.
			if (actor != null)
			{
				actor.Title = GetTitleFromGender(actor.Gender, actor.Title, context);
			}
		}

		public static LocalizableString GetTitleFromGender(Gender gender, LocalizableString oldTitle, Context context)
		{
			// Undefined gender uses the masculine or neutral forms: no title or Madame becomes
			// Mister, Doctore becomes Doctor, and Sister becomes Monseigneur. Any other title
			// stays.
			if (gender == Gender.Undefined)
			{
				if (oldTitle == null || oldTitle.SystemId == PhysicalActorTitleSystemIds.Madame)
				{
					return Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_actor_title", PhysicalActorTitleSystemIds.Mister, context);
				}

				if (oldTitle.SystemId == PhysicalActorTitleSystemIds.Doctore)
				{
					return Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_actor_title", PhysicalActorTitleSystemIds.Doctor, context);
				}

				if (oldTitle.SystemId == PhysicalActorTitleSystemIds.Sister)
				{
					return Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_actor_title", PhysicalActorTitleSystemIds.Monseigneur, context);
				}
			}
			else if (gender == Gender.Female)
			{
				// Female is the mirror case: no title or Mister becomes Madame, Doctor becomes
				// Doctore, and Monseigneur becomes Sister. Example: a female actor titled Doctor
				// ends up titled Doctore.
				if (oldTitle == null || oldTitle.SystemId == PhysicalActorTitleSystemIds.Mister)
				{
					return Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_actor_title", PhysicalActorTitleSystemIds.Madame, context);
				}

				if (oldTitle.SystemId == PhysicalActorTitleSystemIds.Doctor)
				{
					return Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_actor_title", PhysicalActorTitleSystemIds.Doctore, context);
				}

				if (oldTitle.SystemId == PhysicalActorTitleSystemIds.Monseigneur)
				{
					return Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_actor_title", PhysicalActorTitleSystemIds.Sister, context);
				}
			}
			else if (gender == Gender.NotGendered)
			{
				// For NotGendered only Honorable and Maitre are kept. Any other title, or none,
				// becomes the None title.
				if (oldTitle == null || (oldTitle.SystemId != PhysicalActorTitleSystemIds.Honorable && oldTitle.SystemId != PhysicalActorTitleSystemIds.Maitre))
				{
					return Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_actor_title", PhysicalActorTitleSystemIds.None, context);
				}
			}

			// Male has no branch here, so a male actor's title is never changed. Unmatched titles
			// in the other branches also come back as they are.
			return oldTitle;
		}

		public static void SyncGenderWithTitle(PhysicalActor actor)
		{
			if (actor != null)
			{
				// Replaces the gender with the one implied by the title, keeping the current
				// gender when the title implies none.
				actor.Gender = GetGenderFromTitle(actor.Title, actor.Gender);
			}
		}

		public static Gender GetGenderFromTitle(LocalizableString title, Gender oldGender)
		{
			if (title != null)
			{
				// Madame, Doctore and Sister mean Female. Mister, Doctor and Monseigneur mean
				// Male. Any other title, or a null title, keeps oldGender. This is the reverse of
				// GetTitleFromGender's mappings.
				if (title.SystemId == PhysicalActorTitleSystemIds.Doctore || title.SystemId == PhysicalActorTitleSystemIds.Madame || title.SystemId == PhysicalActorTitleSystemIds.Sister)
				{
					return Gender.Female;
				}

				if (title.SystemId == PhysicalActorTitleSystemIds.Doctor || title.SystemId == PhysicalActorTitleSystemIds.Mister || title.SystemId == PhysicalActorTitleSystemIds.Monseigneur)
				{
					return Gender.Male;
				}
			}

			return oldGender;
		}

		/// <summary>
		/// Supprime les index et les recrée afin d'assurer la conformité de la table IndexedActor
		/// Pas une méthode transactionnelle puisque trop longue et bloquerait la base de données.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="progress"></param>
		/// <returns></returns>
		public static Status FixIndexedActors(Context context, IJCProgress progress)
		{
			// Runs in three steps: drop the indexed actor table's indexes, rebuild every row,
			// recreate the indexes. If the drop fails, nothing else runs and that status is
			// returned.
			Status status = Status.Success;

			status = DeleteActorIndexes(context);
			if (status == Status.Success)
			{
				if (progress != null)
				{
					progress.Reset(CoreStrings.StepAppOptimization);
					progress.IncrementValue(null, "Mise à jour des acteurs indexés..");
				}

				// Actors are read 1000 per page.
				int incrementor = 1000;

				// Before each page's actors are visited, their addresses, classifications, emails,
				// phones and properties are fetched for the whole page at once.
				Action<ActorCollection> onPage = delegate(ActorCollection actors)
				{
					actors.FetchAddresses();
					actors.FetchClassifications();
					actors.FetchEmails();
					actors.FetchPhones();
					actors.FetchProperties();
				};

				Action<Actor> onItem = delegate(Actor actor)
				{
					// An existing index row is reused. When Create returns null, a new
					// IndexedActor is made, so actors with no row get one.
					IndexedActor index = Singleton<IndexedActorCreator>.Instance.Create(actor.Id, context) ?? new IndexedActor(context);

					index.SyncFrom(actor);
				};

				// Null criteria iterate over every actor. IterateActors reports no status, so only
				// the index recreation status is returned after the rebuild.
				IterateActors((uint)incrementor, onPage, onItem, context, null, progress);

				// The indexes are recreated even if some item syncs failed during the rebuild.
				status = CreateActorIndexes(context);
			}

			return status;
		}

		/// <summary>
		/// Each loaded actor is given to onItem.
		/// onPage is called after each page is loaded. (where page lenght depends on pageLenght argument)
		/// </summary>
		/// <param name="pageLenght"></param>
		/// <param name="onPage"></param>
		/// <param name="onItem"></param>
		/// <param name="context"></param>
		/// <param name="criteria"></param>
		/// <param name="progress"></param>
		/// <param name="cancelToken"></param>
		public static void IterateActors(
			uint pageLenght
			, Action<ActorCollection> onPage
			, Action<Actor> onItem
			, Context context
			, ICriteria criteria
			, IJCProgress progress = null
			, CancellationToken? cancelToken = null)
		{
			ActorCollection actors = new ActorCollection(context);

			// The total is counted once, before paging, and sets the progress maximum.
			long count = actors.QueryCount(criteria);

			if (progress != null)
			{
				progress.Value = 0;
				progress.Maximum = count;
			}

			// One page more than the whole quotient. Example: 2500 actors with pages of 1000 give
			// 3 pages at offsets 0, 1000 and 2000; exactly 2000 actors also give 3, and the last
			// one is empty. pageLenght 0 makes this division throw.
			int pageCount = (int)(count / pageLenght) + 1;

			for (int i = 0; i < pageCount; i++)
			{
				// A fresh collection per page holds only one page's actors in memory at a time.
				actors = new ActorCollection(context);

				// assure une stabilité de l'itération en ordonnant en fonction d'un id.
				actors.SortDescriptor.Add(BusinessEntity.Actor, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
				actors.Load(criteria, (uint)i * pageLenght, pageLenght);

				if (onPage != null)
				{
					onPage(actors);
				}

				foreach (Actor actor in actors)
				{
					// Cancellation is checked per actor, after onPage has already run for the
					// page. It ends the whole iteration at once.
					if (cancelToken != null && cancelToken.Value.IsCancellationRequested)
					{
						return;
					}

					if (onItem != null)
					{
						onItem(actor);
					}

					if (progress != null)
					{
						progress.Value += 1;
					}
				}
			}
		}

		/// <summary>
		/// Supprime les index des acteurs indexés
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public static Status DeleteActorIndexes(Context context)
		{
			// Drops the indexes of the indexed actor table through its data access class.
			// FixIndexedActors calls this before the bulk rebuild and CreateActorIndexes after it.
			DAIndexedActor da = new DAIndexedActor(context.Storage);
			return da.DeleteIndexes();
		}

		/// <summary>
		/// Création des index des acteurs indexés
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public static Status CreateActorIndexes(Context context)
		{
			// Recreates the indexes removed by DeleteActorIndexes.
			DAIndexedActor da = new DAIndexedActor(context.Storage);
			return da.CreateIndexes();
		}

		public static bool IsClient(Actor actor)
		{
			// A null actor is not a client.
			if (actor == null)
			{
				return false;
			}

			// The Client property acts as a cached answer. When it exists, its value decides
			// without any query.
			BusinessObjectProperty prop = actor.Properties.FirstOrDefault(x => x.Definition.SystemId == ActorPropIds.Client);

			// Without the property, a ClientBO row for the actor decides. On a hit, the property
			// is set to true and saved at once, so later calls take the fast path.
			if (prop == null)
			{
				ClientBO clientBO = new ClientBO(actor.Context);
				if (clientBO.Load(new Criterion(MatterEntity.ClientBO, ClientBOAttributes.ActorId, actor.Id)) == Status.Success)
				{
					SetActorClientProperty(actor, true, null, true);
					return true;
				}

				// No ClientBO row gives false, and no false property is written, so the lookup
				// repeats on every call for a non-client.
				return false;
			}

			// A property with a null value counts as not a client.
			return prop.BoolValue ?? false;
		}

		public static ClientBO GetClientBO(int actorId, Context context, bool createIfNotExists = false)
		{
			ClientBO clientBO = new ClientBO(context);

			// Loads the ClientBO by actor id. On any other status than Success, null comes back
			// unless creation was asked for.
			if (clientBO.Load(new Criterion(MatterEntity.ClientBO, ClientBOAttributes.ActorId, actorId)) != Status.Success)
			{
				if (!createIfNotExists)
				{
					return null;
				}

				// A fresh, unsaved ClientBO replaces the one whose load failed. It is tied to the
				// actor id, and the caller must save it.
				clientBO = new ClientBO(context);
				clientBO.ActorId = actorId;

				// Get the managebility setting from info bureau
				InfoBureau infoBureau = BTInfoBureau.GetDefaultInfoBureau(context);

				// ManageAccountStatement is taken from the default info bureau's metadata when
				// both exist. Otherwise it keeps the constructor's value.
				if (infoBureau != null && infoBureau.InfoBureauMetaData != null)
				{
					clientBO.ManageAccountStatement = infoBureau.InfoBureauMetaData.ManageAccountStatement;
				}
			}

			return clientBO;
		}

		public static ClientBO GetClientBO(Actor actor, bool createIfNotExists = false)
		{
			// A null actor gives null before the id overload is reached.
			if (actor == null)
			{
				return null;
			}

			return GetClientBO(actor.Id, actor.Context, createIfNotExists);
		}

		internal static void SetActorClientProperty(Actor actor, bool? isClient, BusinessObjectPropertyDef clientDefinition = null, bool saveNow = false)
		{
			// Finds the Client property among the actor's loaded properties by its definition's
			// SystemId.
			var clientProperty = actor.Properties.FirstOrDefault(x => x.Definition.SystemId == ActorPropIds.Client);

			if (clientProperty == null)
			{
				// With no definition passed, it is loaded by SystemId and by the actor's class id.
				// A caller updating many actors can pass a loaded definition to skip this query.
				if (clientDefinition == null)
				{
					clientDefinition = new BusinessObjectPropertyDef(actor.Context);
					Criteria criteria = new Criteria();
					criteria.Add(new Criterion(BusinessEntity.BusinessObjectPropertyDef, BusinessObjectPropertyDefAttributes.SystemId, ActorPropIds.Client, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
					criteria.Add(new Criterion(BusinessEntity.BusinessObjectPropertyDef, BusinessObjectPropertyDefAttributes.ObjectClassId, actor.ClassId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

					clientDefinition.Load(criteria);
				}

				// The new property is tied to the actor's class id and current id and added to its
				// properties. isClient may be null, which IsClient reads as false.
				clientProperty = new BusinessObjectProperty(clientDefinition, actor.Context) { BoolValue = isClient };
				clientProperty.ObjectClassId = actor.ClassId;
				clientProperty.ObjectId = actor.Id;
				actor.Properties.Add(clientProperty);
			}
			else
			{
				clientProperty.BoolValue = isClient;
			}

			// The immediate save happens only when requested and only for a stored actor. For Id 0
			// or below, only the in-memory collection changes.
			if (saveNow && actor.Id > 0 && clientProperty != null)
			{
				// In one transaction the property is saved, and then the indexed row is synced
				// from a freshly built actor, so indexed searches see the new client status.
				actor.Context.Storage.Transaction(() =>
				{
					var status = clientProperty.Save();
					if (status == Status.Success)
					{
						// sync actor indexed attribute
						var actorCreator = Singleton<ActorCreator>.Instance;
						var indexedActorCreator = Singleton<IndexedActorCreator>.Instance;

						var actorStruct = actorCreator.Create(actor.Id, actor.Context);
						var indexStruct = indexedActorCreator.Create(actor.Id, actor.Context);

						indexStruct.SyncFrom(actorStruct);
					}
					return status;
				});
			}
		}

		/// <summary>
		/// Vérifie si une valeur est utilisée pour le numéro de client
		/// </summary>
		/// <param name="number"></param>
		/// <param name="context"></param>
		/// <param name="excludeActorId"></param>
		/// <returns></returns>
		public static bool IsUsedClientNumber(string number, Context context, int excludeActorId = 0)
		{
			// Counts ClientBO rows with this number using the default comparison. That comparison
			// differs from GetClientBO(number), which ignores case.
			ClientBOCollection col = new ClientBOCollection(context);
			Criteria crit = new Criteria();
			crit.Add(new Criterion(MatterEntity.ClientBO, ClientBOAttributes.Number, number), Criteria.LogicalOperartors.And);

			// excludeActorId 0 means no exclusion. Example: number "C-100" held only by actor 42,
			// checked with excludeActorId 42, counts 0 and gives false, so an actor keeping its
			// own number is not a clash.
			if (excludeActorId != 0)
			{
				crit.Add(new Criterion(MatterEntity.ClientBO, ClientBOAttributes.ActorId, excludeActorId, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
			}

			return col.QueryCount(crit) > 0;
		}

		/// <summary>
		/// Get ClientBO using number.
		/// </summary>
		/// <param name="number"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public static ClientBO GetClientBO(string number, Context context)
		{
			ClientBOCollection col = new ClientBOCollection(context);
			Criteria crit = new Criteria();
			// Matches the number without regard to case. Several matches are possible, and only
			// the first is returned.
			crit.Add(new Criterion(MatterEntity.ClientBO, ClientBOAttributes.Number, number, Criterion.Operators.EqualIgnoreCase), Criteria.LogicalOperartors.And);
			col.Load(crit);

			// Null when nothing matched.
			return col.FirstOrDefault();
		}

		public static bool IsSupplier(Actor actor)
		{
			// Same pattern as IsClient, with the Supplier property and SupplierBO rows. A
			// SupplierBO hit sets and saves the property at once, and a miss writes nothing.
			if (actor == null)
			{
				return false;
			}

			BusinessObjectProperty prop = actor.Properties.FirstOrDefault(x => x.Definition.SystemId == ActorPropIds.Supplier);
			if (prop == null)
			{
				SupplierBO supplierBO = new SupplierBO(actor.Context);
				if (supplierBO.Load(new Criterion(MatterEntity.SupplierBO, SupplierBOAttributes.ActorId, actor.Id)) == Status.Success)
				{
					SetActorSupplierProperty(actor, true, null, true);
					return true;
				}

				return false;
			}

			return prop.BoolValue ?? false;
		}

		public static SupplierBO GetSupplierBO(int actorId, Context context, bool createIfNotExists = false)
		{
			SupplierBO supplierBO = new SupplierBO(context);

			// Same as GetClientBO by id, except that a newly created SupplierBO gets only the
			// actor id and no info bureau defaults.
			if (supplierBO.Load(new Criterion(MatterEntity.SupplierBO, SupplierBOAttributes.ActorId, actorId)) != Status.Success)
			{
				if (!createIfNotExists)
				{
					return null;
				}

				supplierBO = new SupplierBO(context);
				supplierBO.ActorId = actorId;
			}

			return supplierBO;
		}

		public static SupplierBO GetSupplierBO(Actor actor, bool createIfNotExists = false)
		{
			// A null actor gives null.
			if (actor == null)
			{
				return null;
			}

			return GetSupplierBO(actor.Id, actor.Context, createIfNotExists);
		}

		internal static void SetActorSupplierProperty(Actor actor, bool? isSupplier, BusinessObjectPropertyDef supplierDefinition = null, bool saveNow = false)
		{
			// Same steps as SetActorClientProperty, applied to the Supplier property: find, or
			// load the definition by SystemId and class id, create, then optionally save and
			// re-sync the index.
			var supplierProperty = actor.Properties.FirstOrDefault(x => x.Definition.SystemId == ActorPropIds.Supplier);

			if (supplierProperty == null)
			{
				if (supplierDefinition == null)
				{
					supplierDefinition = new BusinessObjectPropertyDef(actor.Context);
					Criteria criteria = new Criteria();
					criteria.Add(new Criterion(BusinessEntity.BusinessObjectPropertyDef, BusinessObjectPropertyDefAttributes.SystemId, ActorPropIds.Supplier, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
					criteria.Add(new Criterion(BusinessEntity.BusinessObjectPropertyDef, BusinessObjectPropertyDefAttributes.ObjectClassId, actor.ClassId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

					supplierDefinition.Load(criteria);
				}

				supplierProperty = new BusinessObjectProperty(supplierDefinition, actor.Context) { BoolValue = isSupplier };
				supplierProperty.ObjectClassId = actor.ClassId;
				supplierProperty.ObjectId = actor.Id;
				actor.Properties.Add(supplierProperty);
			}
			else
			{
				supplierProperty.BoolValue = isSupplier;
			}

			// Saved only when asked and only for a stored actor (Id above 0).
			if (saveNow && actor.Id > 0 && supplierProperty != null)
			{
				// The property save and the indexed row sync share one transaction.
				actor.Context.Storage.Transaction(() =>
				{
					var status = supplierProperty.Save();
					if (status == Status.Success)
					{
						// sync actor indexed attribute
						var actorCreator = Singleton<ActorCreator>.Instance;
						var indexedActorCreator = Singleton<IndexedActorCreator>.Instance;

						var actorStruct = actorCreator.Create(actor.Id, actor.Context);
						var indexStruct = indexedActorCreator.Create(actor.Id, actor.Context);

						indexStruct.SyncFrom(actorStruct);
					}
					return status;
				});
			}
		}

		/// <summary>
		/// Vérifie si une valeur est utilisée pour le numéro de fournisseur
		/// </summary>
		/// <param name="number"></param>
		/// <param name="context"></param>
		/// <param name="excludeActorId"></param>
		/// <returns></returns>
		public static bool IsUsedSupplierNumber(string number, Context context, int excludeActorId = 0)
		{
			SupplierBOCollection col = new SupplierBOCollection(context);
			Criteria crit = new Criteria();
			// Same counting as IsUsedClientNumber, applied to SupplierBO numbers. excludeActorId 0
			// excludes nobody.
			crit.Add(new Criterion(MatterEntity.SupplierBO, SupplierBOAttributes.Number, number), Criteria.LogicalOperartors.And);

			if (excludeActorId != 0)
			{
				crit.Add(new Criterion(MatterEntity.SupplierBO, SupplierBOAttributes.ActorId, excludeActorId, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
			}

			return col.QueryCount(crit) > 0;
		}

		/// <summary>
		/// Verify if an actor is cataloged as a lawyer
		/// First a PropertyBO is used for rapidity
		/// If not, we iterate through meta data to assert if there is any datalink with the lawyer metadata
		/// If true, then we assert the propery for next time
		/// </summary>
		/// <param name="actor"></param>
		/// <returns></returns>
		public static bool IsLawyer(Actor actor)
		{
			// The actor must not be null, since its properties are read directly.
			BusinessObjectProperty prop = actor.Properties.FirstOrDefault(x => x.Definition.SystemId == ActorPropIds.Lawyer);

			if (prop == null)
			{
				// With no Lawyer property, lawyer metadata on a physical actor counts. The
				// property is then set to true in memory only, through the PhysicalActor overload,
				// which saves nothing.
				if (actor.MetaData.Any(x => x.MetaDataObject is MetaData.Lawyer)
					&& actor is PhysicalActor)
				{
					// The static type is PhysicalActor, so the PhysicalActor overload is the one
					// called, not the Actor overload with a definition.
					SetActorLawyerProperty(actor as PhysicalActor, true);
					return true;
				}

				return false;
			}

			// With a property present, lawyer metadata still wins: the property's false or null
			// value is overridden whenever lawyer metadata exists.
			return (prop.BoolValue ?? false) || actor.MetaData.Any(x => x.MetaDataObject is MetaData.Lawyer);
		}

		public static DataObjects.MetaData GetLawyerMetaData(Actor actor, bool create = true)
		{
			// Returns the first metadata entry holding a Lawyer object.
			DataObjects.MetaData metaData = actor.MetaData.FirstOrDefault(x => x.MetaDataObject is MetaData.Lawyer);

			// With create set, missing lawyer metadata is made and added to the actor's metadata.
			// With create false, the result can be null.
			if (metaData == null && create)
			{
				metaData = CreateLawyerMetaData(actor.Context);
				actor.MetaData.Add(metaData);
			}

			return metaData;
		}

		public static void SetActorLawyerProperty(Actor actor, bool isLawyer, BusinessObjectPropertyDef lawyerDefinition = null)
		{
			// Updates an existing Lawyer property in place. Nothing is saved and the index is not
			// synced here.
			var lawyerProperty = actor.Properties.FirstOrDefault(x => x.Definition.SystemId == ActorPropIds.Lawyer);
			if (lawyerProperty == null)
			{
				// The definition is loaded by SystemId and the actor's class id when not passed.
				if (lawyerDefinition == null)
				{
					lawyerDefinition = new BusinessObjectPropertyDef(actor.Context);
					Criteria criteria = new Criteria();
					criteria.Add(new Criterion(BusinessEntity.BusinessObjectPropertyDef, BusinessObjectPropertyDefAttributes.SystemId, ActorPropIds.Lawyer, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
					criteria.Add(new Criterion(BusinessEntity.BusinessObjectPropertyDef, BusinessObjectPropertyDefAttributes.ObjectClassId, actor.ClassId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
					lawyerDefinition.Load(criteria);
				}

				// When the definition's Id is 0, no property is added, so the actor stays without
				// a Lawyer property.
				if (lawyerDefinition.Id != 0)
				{
					actor.Properties.Add(new BusinessObjectProperty(lawyerDefinition, actor.Context) { BoolValue = isLawyer });
				}
			}
			else
			{
				lawyerProperty.BoolValue = isLawyer;
			}
		}

		private static DataObjects.MetaData CreateLawyerMetaData(Context context)
		{
			// The metadata is tied to the Actor class id, not to the concrete physical or moral
			// class.
			return new DataObjects.MetaData(context)
			{
				ObjectClassId = ClassIds.Get(typeof(Actor)),
				MetaDataObject = new MetaData.Lawyer()
			};
		}

		public static string GetExistingLawyerSectionName(int section)
		{
			// Maps section numbers 1 to 15 to regional section names. Any other number, including
			// 0, gives an empty string.
			switch (section)
			{
				case 1: return "Abitibi-Témiscamingue";
				case 2: return "Arthabaska";
				case 3: return "Bas-St-Laurent / Gaspésie-IdlM";
				case 4: return "Bedford";
				case 5: return "Outaouais";
				case 6: return "Laurentides / Lanaudière";
				case 7: return "Montréal";
				case 8: return "Québec";
				case 9: return "Richelieu";
				case 10: return "Saint-François";
				case 11: return "Saguenay / Lac-Saint-Jean";
				case 12: return "Mauricie";
				case 13: return "Côte-Nord";
				case 14: return "Longueuil";
				case 15: return "Laval";
				default: return String.Empty;
			}
		}

		public static void RemoveAddressRedundancy(Lawyer lawyer)
		{
			// A null lawyer is ignored.
			if (lawyer == null)
			{
				return;
			}

			// When the city appears inside Address2, regardless of case, Address2 is cut from that
			// point, dropping the city and everything after it. Example: Address2 "Suite 200
			// Springfield QC" with City "Springfield" becomes "Suite 200 ", keeping the trailing
			// space.
			if (!string.IsNullOrEmpty(lawyer.City) && !string.IsNullOrEmpty(lawyer.Address2))
			{
				int index = lawyer.Address2.ToLower().IndexOf(lawyer.City.ToLower());
				if (index >= 0)
				{
					lawyer.Address2 = lawyer.Address2.Remove(index);
				}
			}
		}

		public static MoralActor ConvertToMoralActor(PhysicalActor actor)
		{
			// Any message from CanConvert blocks the conversion, and null is returned.
			if (!string.IsNullOrEmpty(CanConvert(actor)))
			{
				return null;
			}

			MoralActor moralActor = new MoralActor(actor);

			// Sub-collections are copied only for an actor not yet stored, without types, since
			// the transfer flags keep their defaults. For a stored actor only what the MoralActor
			// constructor takes over is kept.
			if (actor.IsNew)
			{
				TransfertAddresses(moralActor, actor.Addresses);
				TransfertPhones(moralActor, actor.Phones);
				TransfertEmails(moralActor, actor.Emails);
				TransfertContacts(moralActor, actor.Contacts);
				TransfertIdNumbers(moralActor, actor.IdNumbers);
				TransferNotes(moralActor, actor.Notes);
			}

			return moralActor;
		}

		public static PhysicalActor ConvertToPhysicalActor(MoralActor actor)
		{
			// Mirror of ConvertToMoralActor: a blocked conversion gives null, and only a new
			// actor's collections are copied, without types.
			if (!string.IsNullOrEmpty(CanConvert(actor)))
			{
				return null;
			}

			PhysicalActor physicalActor = new PhysicalActor(actor);

			if (actor.IsNew)
			{
				TransfertAddresses(physicalActor, actor.Addresses);
				TransfertPhones(physicalActor, actor.Phones);
				TransfertEmails(physicalActor, actor.Emails);
				TransfertContacts(physicalActor, actor.Contacts);
				TransfertIdNumbers(physicalActor, actor.IdNumbers);
				TransferNotes(physicalActor, actor.Notes);
			}

			return physicalActor;
		}

		public static string CanConvert(Actor actor)
		{
			// An empty string means the conversion is allowed.
			string errorMsg = string.Empty;

			// A moral actor with corporation info cannot be turned into a physical one.
			if (actor.Type == ActorType.Moral)
			{
				actor.CastTo<MoralActor>();
				if (BTCorpo.GetCorpoInfoFromActorId(actor.Id, actor.Context) != null)
				{
					errorMsg = CoreStrings.ErrorActorCannotBeConverted;
				}
			}
			else if (actor.Type == ActorType.Physical)
			{
				actor.CastTo<PhysicalActor>();
				if (BTEmployee.GetEmployeeIdFromActorId(actor.Id, actor.Context) != 0)
				{
					errorMsg = CoreStrings.EmployeConversionIsNotAllowed;
				}
			}

			return errorMsg;
		}

		public static Actor CopyActor(Context context, Actor actor)
		{
			Actor newActor;

			// Any non-physical actor is copied as a moral actor.
			if (actor is PhysicalActor)
			{
				newActor = CopyPhysicalActor(context, actor as PhysicalActor);
			}
			else
			{
				newActor = CopyMoralActor(context, actor as MoralActor);
			}

			//start, end, language are the same

			newActor.Start = actor.Start;
			newActor.End = actor.End;
			newActor.Language = actor.Language;

			// Unlike the conversions, the copy keeps address, phone and email types and id number
			// descriptors. Classifications and properties are copied too, and contacts still point
			// at the same linked actors.
			TransfertAddresses(newActor, actor.Addresses, true);
			TransfertPhones(newActor, actor.Phones, true);
			TransfertEmails(newActor, actor.Emails, true);
			TransfertContacts(newActor, actor.Contacts);
			TransfertIdNumbers(newActor, actor.IdNumbers, true);
			TransferNotes(newActor, actor.Notes);
			TransferClassification(context, newActor, actor.Classifications);
			TransferProperties(context, newActor, actor.Properties);

			return newActor;
		}

		private static PhysicalActor CopyPhysicalActor(Context context, PhysicalActor actor)
		{
			// The company reference is shared with the source, not copied. The new actor has no
			// id, so saving it creates a new record.
			return new PhysicalActor(context)
			{
				FirstName = actor.FirstName,
				LastName = actor.LastName,
				Gender = actor.Gender,
				Title = actor.Title,
				Company = actor.Company
			};
		}

		private static MoralActor CopyMoralActor(Context context, MoralActor actor)
		{
			// The copy is always created with ActorType.Moral. Only Name and NameEn are taken from
			// the source.
			return new MoralActor(context, ActorType.Moral)
			{
				Name = actor.Name,
				NameEn = actor.NameEn
			};
		}

		/// <summary>
		/// Get an indexed actor using the indexed attribute lawyer id instead of the actor id
		/// </summary>
		/// <param name="barreauId">Number of the barreau user account</param>
		/// <param name="context"></param>
		/// <returns></returns>
		public static PhysicalActor GetActorFromBarreauId(Context context, int barreauId)
		{
			IndexedActor indexedActor = new IndexedActor(context);
			// Finds the indexed row whose LawyerId equals barreauId, then builds the full actor
			// from that row's Id.
			if (indexedActor.Load(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.LawyerId, barreauId)) == Status.Success)
			{
				// Null when the actor built is not physical. Null also when no indexed row loads
				// with Success.
				return Singleton<ActorCreator>.Instance.Create(indexedActor.Id, context) as PhysicalActor;
			}

			return null;
		}

		/// <summary>
		/// True if the actor don't have the same information as the lawyer
		/// </summary>
		/// <param name="lawyer"></param>
		/// <param name="actor"></param>
		/// <returns></returns>
		public static bool CompareActorInfoWithLawyer(Lawyer lawyer, PhysicalActor actor)
		{
			// A missing company while the lawyer has a firm name counts as a difference at once.
			// The firm itself is not compared here.
			if (actor.Company == null && !string.IsNullOrEmpty(lawyer.CompagnyName))
			{
				return true;
			}

			// The checks short-circuit at the first difference. Each Compare method treats an
			// empty lawyer value as no difference, so blank directory fields never cause a change.
			// Phone and fax are compared as received, while AssignLawyerCompany reformats them for
			// the company.
			if (CompareLawyerMetadata(lawyer, actor) ||
				CompareLawyerName(lawyer, actor) ||
				CompareLawyerAddress(lawyer, actor) ||
				CompareLawyerEmail(lawyer.Email, actor) ||
				CompareLawyerFax(lawyer.Fax, actor) ||
				CompareLawyerPhone(lawyer.Phone, actor))
			{
				return true;
			}

			return false;
		}

		public static void InitializeActorFromLawyer(Lawyer lawyer, PhysicalActor actor)
		{
			actor.FirstName = lawyer.FirstName;
			actor.LastName = lawyer.LastName;
			// Any sex code other than "M" or "F" gives NotGendered.
			actor.Gender = ConvertGenderFromBarreau(lawyer.Sex);

			// The title is set to Maitre whatever the gender, and the Lawyer property is set in
			// memory.
			actor.Title = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_actor_title", PhysicalActorTitleSystemIds.Maitre, actor.Context);

			SetActorLawyerProperty(actor, true);
		}

		public static void UpdateActorInfoFromLawyer(Lawyer lawyer, PhysicalActor actor, IEnumerable<Country> countries = null)
		{
			// With a null lawyer or actor, nothing happens.
			if (lawyer == null || actor == null)
			{
				return;
			}

			// Each part is written only when its Compare method reports a difference. The Assign
			// methods for address, email, fax and phone add a new entry and move it to the top;
			// they never replace or remove older entries.
			if (CompareLawyerMetadata(lawyer, actor))
			{
				AssignLawyerMetadata(lawyer, actor);
			}

			if (CompareLawyerName(lawyer, actor))
			{
				AssignLawyerName(lawyer, actor);
			}

			if (CompareLawyerAddress(lawyer, actor))
			{
				AssignLawyerAddress(lawyer, actor, countries);
			}

			if (CompareLawyerEmail(lawyer.Email, actor))
			{
				AssignLawyerEmail(lawyer.Email, actor);
			}

			if (CompareLawyerFax(lawyer.Fax, actor))
			{
				AssignLawyerFax(lawyer.Fax, actor);
			}

			if (CompareLawyerPhone(lawyer.Phone, actor))
			{
				AssignLawyerPhone(lawyer.Phone, actor);
			}

			// The company is handled every time, since AssignLawyerCompany makes its own checks.
			// Nothing in this method is saved.
			AssignLawyerCompany(lawyer, actor, countries);

			SetActorLawyerProperty(actor, true);
		}

		public static void SetActorLawyerProperty(PhysicalActor actor, bool isLawyer)
		{
			// Unlike the Actor overload, the definition is loaded by SystemId alone, with no class
			// filter. The property is added whatever that load returned.
			var lawyerProperty = actor.Properties.FirstOrDefault(x => x.Definition.SystemId == ActorPropIds.Lawyer);

			if (lawyerProperty == null)
			{
				// define it
				BusinessObjectPropertyDef def = new BusinessObjectPropertyDef(actor.Context);
				def.Load(new Criterion(BusinessEntity.BusinessObjectPropertyDef, BusinessObjectPropertyDefAttributes.SystemId, ActorPropIds.Lawyer));
				// link it
				actor.Properties.Add(new BusinessObjectProperty(def, actor.Context) { BoolValue = isLawyer });
			}
			else
			{
				lawyerProperty.BoolValue = isLawyer;
			}
		}

		private static void AssignLawyerCompany(Lawyer lawyer, PhysicalActor actor, IEnumerable<Country> countries = null)
		{
			Context context = actor.Context;

			// Without a firm name, the actor's company is left untouched.
			if (!String.IsNullOrEmpty(lawyer.CompagnyName))
			{
				if (actor.Company == null)
				{
					// Create MoralActor from the organisation name and postal code.
					IndexedActorCollection actorList = new IndexedActorCollection(context, null);
					Criteria crit = new Criteria();
					crit.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, lawyer.CompagnyName, Criterion.Operators.EqualIgnoreCase), Criteria.LogicalOperartors.And);
					crit.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Type, ActorType.Moral), Criteria.LogicalOperartors.And);
					actorList.Load(crit);
					if (actorList.Count > 0)
					{
						// Organisation name is sufficient to find actor
						if (String.IsNullOrEmpty(lawyer.PostalCode))
						{
							actor.Company = Singleton<ActorCreator>.Instance.Create(actorList.First().Id, context) as MoralActor;
						}
						else
						{
							// With more than one actor by name, we add one that match name and postal code.
							foreach (IndexedActor item in actorList)
							{
								string address = lawyer.PostalCode;
								Actor existantActor = Singleton<ActorCreator>.Instance.Create(item.Id, context);
								if (existantActor.Addresses.Any(x => x is NorthAmericanAddress && (x as NorthAmericanAddress).PostalCode != null && (x as NorthAmericanAddress).PostalCode.RawInput.Equals(address, System.StringComparison.InvariantCultureIgnoreCase)))
								{
									actor.Company = existantActor as MoralActor;
								}
							}
						}
					}

					// When nothing matched, a new unsaved moral actor is created, with the firm
					// name as both its name and its English name.
					if (actor.Company == null)
					{
						actor.Company = new MoralActor(actor.Context, ActorType.Moral);
						actor.Company.Name = lawyer.CompagnyName;
						actor.Company.NameEn = lawyer.CompagnyName;
					}
				}

				// The lawyer's address, fax and phone are added to the company with the same
				// compare-then-assign rules as for the person.
				if (CompareLawyerAddress(lawyer, actor.Company))
				{
					AssignLawyerAddress(lawyer, actor.Company, countries);
				}

				// The company's fax and phone are reformatted through JCPhoneNumber.Format before
				// the comparison, unlike the person's numbers, which are used as received.
				JCPhoneNumber companyFax = new JCPhoneNumber(lawyer.Fax, "");
				string formattedNumber = companyFax.Format("#######", "", "#", "###");
				if (CompareLawyerFax(formattedNumber, actor.Company))
				{
					AssignLawyerFax(formattedNumber, actor.Company);
				}

				JCPhoneNumber companyPhone = new JCPhoneNumber(lawyer.Phone, "");
				formattedNumber = companyPhone.Format("#######", "", "#", "###");
				if (CompareLawyerPhone(formattedNumber, actor.Company))
				{
					AssignLawyerPhone(formattedNumber, actor.Company);
				}

				// The company is flagged as a law firm. A missing LawFirm property is created from
				// a definition loaded by SystemId alone.
				BusinessObjectProperty lawfirmProperty = actor.Company.Properties.FirstOrDefault(x => x.Definition.SystemId == ActorPropIds.LawFirm);

				if (lawfirmProperty == null)
				{
					// define it
					BusinessObjectPropertyDef def = new BusinessObjectPropertyDef(actor.Context);
					def.Load(new Criterion(BusinessEntity.BusinessObjectPropertyDef, BusinessObjectPropertyDefAttributes.SystemId, ActorPropIds.LawFirm));
					// link it
					actor.Company.Properties.Add(new BusinessObjectProperty(def, actor.Context) { BoolValue = true });
				}
				else
				{
					lawfirmProperty.BoolValue = true;
				}
			}
		}

		private static void AssignLawyerMetadata(Lawyer lawyer, PhysicalActor actor)
		{
			// GetLawyerMetaData creates the metadata when it is missing, because create defaults
			// to true, so the cast target always exists.
			MetaData.Lawyer lawyerMetaData = GetLawyerMetaData(actor).MetaDataObject.CastTo<MetaData.Lawyer>();

			lawyerMetaData.BarreauId = lawyer.Id;
			lawyerMetaData.StartYear = lawyer.StartYear;
			lawyerMetaData.IsCivilMediator = lawyer.IsCivilMediator;
			lawyerMetaData.IsFamilyMediator = lawyer.IsFamilyMediator;
			lawyerMetaData.IsSmallClaimMediator = lawyer.IsSmallClaimMediator;
		}

		private static bool CompareLawyerMetadata(Lawyer lawyer, PhysicalActor actor)
		{
			MetaData.Lawyer lawyerMetaData = actor.MetaData.GetData<MetaData.Lawyer>();

			// True when the actor has no lawyer metadata or when any of the five copied fields
			// differs.
			return (lawyerMetaData == null
				|| lawyerMetaData.BarreauId != lawyer.Id
				|| lawyerMetaData.StartYear != lawyer.StartYear
				|| lawyerMetaData.IsCivilMediator != lawyer.IsCivilMediator
				|| lawyerMetaData.IsFamilyMediator != lawyer.IsFamilyMediator
				|| lawyerMetaData.IsSmallClaimMediator != lawyer.IsSmallClaimMediator);
		}

		private static void AssignLawyerName(Lawyer lawyer, PhysicalActor actor)
		{
			actor.FirstName = lawyer.FirstName;
			actor.LastName = lawyer.LastName;
		}

		private static bool CompareLawyerName(Lawyer lawyer, PhysicalActor actor)
		{
			// Ordinal, case-sensitive comparison, so a change only in letter case counts as a
			// difference.
			return (lawyer.FirstName != actor.FirstName
				|| lawyer.LastName != actor.LastName);
		}

		private static void AssignLawyerAddress(Lawyer lawyer, Actor actor, IEnumerable<Country> countries = null)
		{
			Country CanadaCountry = null;
			Division QuebecDivision = null;
			// Countries are loaded when not given. A caller updating many lawyers can pass one
			// loaded list to avoid a query per call.
			if (countries == null)
			{
				countries = CountryCollection.Get(actor.Context);
			}

			// The country whose abbreviation is "CA" is used, with the last one winning if several
			// match. The list must contain it, since its divisions are read next.
			foreach (var country in countries)
			{
				if (country.Abbreviation == "CA")
				{
					CanadaCountry = country;
				}
			}

			QuebecDivision = CanadaCountry.Divisions.FirstOrDefault(x => x.Abbreviation == "QC");

			// Physical actors get an office-type address, and moral actors a headquarters-type
			// one. Address1 and Address2 are joined with ", " when Address2 is not empty. The
			// division is the one abbreviated "QC".
			actor.Addresses.Add(new NorthAmericanAddress(actor, actor.Context)
			{
				Type = IsPhysicalActorType(actor) ? Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_address_type", PhysicalActorAddressSystemIds.Office, actor.Context) :
				Singleton<LocalizableStringManager>.Instance.GetLocalizableString("moral_address_type", MoralActorAddressSystemIds.Headquarters, actor.Context),
				City = lawyer.City,
				CivicAddress = string.IsNullOrEmpty(lawyer.Address2) ? lawyer.Address1 : lawyer.Address1 + ", " + lawyer.Address2,
				Country = CanadaCountry,
				Division = QuebecDivision,
				PostalCode = new JCPostalCode(lawyer.PostalCode, "CA"),
				Rank = actor.Addresses.NextRank()
			});

			// The new address was appended with the next rank and is then moved to the top of the
			// list.
			actor.Addresses.MoveTop(actor.Addresses.Last());
		}

		private static bool CompareLawyerAddress(Lawyer lawyer, Actor actor)
		{
			JCPostalCode lawyerPostalCode;
			// An empty postal code means no difference, so no address is added.
			if (!String.IsNullOrEmpty(lawyer.PostalCode))
			{
				lawyerPostalCode = new JCPostalCode(lawyer.PostalCode, "CA");
			}
			else
			{
				return false;
			}

			// Only postal codes are compared. A different street with the same postal code is not
			// detected as a change.
			return (!actor.Addresses.Any(x => x is NorthAmericanAddress && (x as NorthAmericanAddress).PostalCode.Equals(lawyerPostalCode)));
		}

		private static void AssignLawyerPhone(string lawyerPhone, Actor actor)
		{
			// An empty number adds nothing. Otherwise a new phone is added and moved to the top:
			// office type for physical actors, plain phone type for moral ones.
			if (!String.IsNullOrEmpty(lawyerPhone))
			{
				actor.Phones.Add(new Phone(actor, actor.Context)
				{
					Number = new JCPhoneNumber(lawyerPhone),
					Type = IsPhysicalActorType(actor) ? Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_phone_type", PhysicalPhoneSystemIds.Office, actor.Context) :
					Singleton<LocalizableStringManager>.Instance.GetLocalizableString("moral_phone_type", MoralPhoneSystemIds.Phone, actor.Context),
					Rank = actor.Phones.NextRank()
				});
				actor.Phones.MoveTop(actor.Phones.Last());
			}
		}

		private static bool CompareLawyerPhone(string lawyerPhone, Actor actor)
		{
			JCPhoneNumber _lawyerPhone;
			// An empty number means no difference.
			if (!String.IsNullOrEmpty(lawyerPhone))
			{
				_lawyerPhone = new JCPhoneNumber(lawyerPhone);
			}
			else
			{
				return false;
			}

			// A difference exists when no existing phone's number equals this one under
			// JCPhoneNumber's equality.
			return (!actor.Phones.Any(x => x.Number.Equals(_lawyerPhone)));
		}

		private static void AssignLawyerFax(string lawyerFax, Actor actor)
		{
			// Same as AssignLawyerPhone, but the phone gets the office fax type for physical
			// actors and the fax type for moral ones.
			if (!String.IsNullOrEmpty(lawyerFax))
			{
				actor.Phones.Add(new Phone(actor, actor.Context)
				{
					Number = new JCPhoneNumber(lawyerFax),
					Type = IsPhysicalActorType(actor) ? Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_phone_type", PhysicalPhoneSystemIds.OfficeFax, actor.Context) :
					Singleton<LocalizableStringManager>.Instance.GetLocalizableString("moral_phone_type", MoralPhoneSystemIds.Fax, actor.Context),
					Rank = actor.Phones.NextRank()
				});
				actor.Phones.MoveTop(actor.Phones.Last());
			}
		}

		private static bool CompareLawyerFax(string lawyerFax, Actor actor)
		{
			JCPhoneNumber _lawyerFax;
			// Faxes are stored among the phones, so the fax is searched among all phone numbers
			// regardless of type.
			if (!String.IsNullOrEmpty(lawyerFax))
			{
				_lawyerFax = new JCPhoneNumber(lawyerFax);
			}
			else
			{
				return false;
			}

			return (!actor.Phones.Any(x => x.Number.Equals(_lawyerFax)));
		}

		private static void AssignLawyerEmail(string lawyerEmail, Actor actor)
		{
			// A non-empty email is added with an office type and moved to the top of the list.
			if (!String.IsNullOrEmpty(lawyerEmail))
			{
				actor.Emails.Add(new Email(actor, actor.Context)
				{
					Address = lawyerEmail,
					Type = IsPhysicalActorType(actor) ? Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_email_type", PhysicalActorEmailSystemIds.Office, actor.Context) :
					Singleton<LocalizableStringManager>.Instance.GetLocalizableString("moral_email_type", MoralActorEmailSystemIds.Office, actor.Context),
					Rank = actor.Emails.NextRank()
				});
				actor.Emails.MoveTop(actor.Emails.Last());
			}
		}

		private static bool CompareLawyerEmail(string lawyerEmail, Actor actor)
		{
			// Exact, case-sensitive string comparison against every email address of the actor.
			if (!String.IsNullOrEmpty(lawyerEmail))
			{
				return (!actor.Emails.Any(x => x.Address == lawyerEmail));
			}

			return false;
		}

		private static Gender ConvertGenderFromBarreau(string genderFromBarreau)
		{
			// Only the exact uppercase codes "M" and "F" are recognized. Lowercase codes, null and
			// any other code give NotGendered.
			Gender gender = Gender.NotGendered;
			switch (genderFromBarreau)
			{
				case "M":
					gender = Gender.Male;
					break;

				case "F":
					gender = Gender.Female;
					break;
			}

			return gender;
		}

		public static void AddActorNameToCorpoOtherNames(MoralActor actor, CorporationInfo corpo)
		{
			// Adds the actor's current name to the other names only when no entry has exactly that
			// name, so repeated calls add it once.
			if (corpo.OtherNames.Where(x => x.Name == actor.Name).FirstOrDefault() == null)
			{
				OtherName oName = new OtherName(actor.Context);
				oName.Name = actor.Name;
				oName.Corporation = corpo;
				corpo.OtherNames.Add(oName);
			}
		}

		public static bool CompareActivities(MoralActor actorA, MoralActor actorB)
		{
			// Only classification items whose definition is the Cae one are compared, by their
			// Value.
			List<ClassificationItem> activities = actorA.Classifications.Where(x => x.ClassificationItem.ClassificationDefId == ClassificationSystemIds.Cae).Select(x => x.ClassificationItem).ToList();
			List<ClassificationItem> activities2 = actorB.Classifications.Where(x => x.ClassificationItem.ClassificationDefId == ClassificationSystemIds.Cae).Select(x => x.ClassificationItem).ToList();

			// Returns true when A has an activity value that B lacks. B's extra activities do not
			// count.
			if (activities != null && activities2 != null)
			{
				foreach (ClassificationItem item in activities)
				{
					if (activities2.FirstOrDefault(x => x.Value == item.Value) == null)
					{
						return true;
					}
				}
			}

			return false;
		}

		public static void AssignActivities(MoralActor from, MoralActor to)
		{
			List<ClassificationItem> activities = from.Classifications.Where(x => x.ClassificationItem.ClassificationDefId == ClassificationSystemIds.Cae).Select(x => x.ClassificationItem).ToList();
			List<ClassificationItem> activities2 = to.Classifications.Where(x => x.ClassificationItem.ClassificationDefId == ClassificationSystemIds.Cae).Select(x => x.ClassificationItem).ToList();

			if (activities != null && activities2 != null)
			{
				foreach (ClassificationItem item in activities)
				{
					// Each activity missing from the target gets a new link to the same
					// ClassificationItem. No rank is set on the new link.
					if (activities2.FirstOrDefault(x => x.Value == item.Value) == null)
					{
						ClassificationItemLink link = new ClassificationItemLink(to.Context);
						link.ClassificationItem = item;

						to.Classifications.Add(link);
					}
				}
			}
		}

		public static bool CompareEstablishement(MoralActor actorA, MoralActor actorB)
		{
			// Compares branch addresses, those typed Sucursale, by postal code.
			List<Address> addresses = actorA.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Sucursale).ToList();
			List<Address> addresses2 = actorB.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Sucursale).ToList();

			if (addresses != null)
			{
				// The loop variable is typed NorthAmericanAddress, so every branch address of A
				// must be one. True when any of them has a postal code absent from B's branches.
				foreach (NorthAmericanAddress addresse in addresses)
				{
					if (!addresses2.Any(x => (x as NorthAmericanAddress).PostalCode.Equals(addresse.PostalCode)))
					{
						return true;
					}
				}
			}

			return false;
		}

		public static bool AssignEstablishement(MoralActor from, MoralActor to)
		{
			List<Address> addresses = from.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Sucursale).ToList();
			List<Address> addresses2 = to.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Sucursale).ToList();

			if (addresses != null)
			{
				foreach (NorthAmericanAddress addresse in addresses)
				{
					// A missing branch address is not copied: the same object is given the target
					// as owner and added to its list, while the source collection still holds it.
					if (!addresses2.Any(x => (x as NorthAmericanAddress).PostalCode.Equals(addresse.PostalCode)))
					{
						addresse.Actor = to;
						to.Addresses.Add(addresse);
					}
				}
			}

			// Always returns false, whatever was added.
			return false;
		}

		public static bool CompareOtherNames(CorporationInfo corpoA, CorporationInfo corpoB)
		{
			if (corpoA.OtherNames != null)
			{
				foreach (OtherName other in corpoA.OtherNames)
				{
					// True when A has another name whose exact text B lacks.
					if (!corpoB.OtherNames.Any(x => x.Name.Equals(other.Name)))
					{
						return true;
					}
				}
			}

			return false;
		}

		public static bool AssignOtherNames(CorporationInfo from, CorporationInfo to)
		{
			if (from.OtherNames != null)
			{
				foreach (OtherName other in from.OtherNames)
				{
					// A missing name is copied into a new OtherName owned by the target, keeping
					// its start and end dates. The method always returns false.
					if (!to.OtherNames.Any(x => x.Name.Equals(other.Name)))
					{
						OtherName name = new OtherName(to.Context);
						name.Corporation = to;
						name.Name = other.Name;
						name.Start = other.Start;
						name.End = other.End;
						to.OtherNames.Add(name);
					}
				}
			}

			return false;
		}

		public static bool CompareNoREQ(MoralActor actorA, MoralActor actorB)
		{
			IdNumber idA = actorA.IdNumbers.Where(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.QuebecEnterpriseNumber).FirstOrDefault();
			IdNumber idB = actorB.IdNumbers.Where(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.QuebecEnterpriseNumber).FirstOrDefault();

			// True only when both actors have an enterprise number and the values differ. A number
			// missing on either side is not a difference.
			if (idA != null && idB != null && idA.Value != idB.Value)
			{
				return true;
			}

			return false;
		}

		public static void AssignNoREQ(MoralActor from, MoralActor to)
		{
			IdNumber idA = from.IdNumbers.Where(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.QuebecEnterpriseNumber).FirstOrDefault();
			IdNumber idB = to.IdNumbers.Where(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.QuebecEnterpriseNumber).FirstOrDefault();

			// An existing target number is overwritten with the source value. With no source
			// number, the target is left as it is.
			if (idB != null)
			{
				if (idA != null)
				{
					idB.Value = idA.Value;
				}
			}
			else if (idA != null)
			{
				// Without a target number, a new one is created using the descriptor registered
				// for the MoralActor class with the enterprise number SystemId. Nothing is added
				// when the descriptors fail to load or none matches.
				IdNumberDescriptorCollection descCol = new IdNumberDescriptorCollection(to.Context);

				if (descCol.Load() == Status.Success)
				{
					IdNumberDescriptor searchIdNumberDescriptor = descCol.FirstOrDefault(x => x.ObjectClassId == ClassIds.Get(typeof(MoralActor)) && x.SystemId == MoralActorIdNumbersSystemIds.QuebecEnterpriseNumber);
					if (searchIdNumberDescriptor != null)
					{
						IdNumber NoREQ = new IdNumber(to.Context);
						NoREQ.ObjectId = to.Id;
						NoREQ.ObjectClassId = ClassIds.Get(typeof(MoralActor));
						NoREQ.Descriptor = searchIdNumberDescriptor;
						NoREQ.Value = idA.Value;

						to.IdNumbers.Add(NoREQ);
					}
				}
			}
		}

		public static bool CompareNbreEmployee(CorporationInfo corpoA, CorporationInfo corpoB)
		{
			// A difference needs both counts present and different.
			if (corpoA.NumberEmployees != null && corpoB.NumberEmployees != null && corpoA.NumberEmployees.Value != corpoB.NumberEmployees.Value)
			{
				return true;
			}

			return false;
		}

		public static void AssignNbreEmployee(CorporationInfo from, CorporationInfo to)
		{
			// Unlike the legal system Assign methods, this one overwrites any target count
			// whenever the source has one.
			if (from.NumberEmployees != null)
			{
				to.NumberEmployees = from.NumberEmployees;
			}
		}

		public static bool CompareInitialLegalSystem(CorporationInfo corpoA, CorporationInfo corpoB)
		{
			// Legal systems are compared by SystemId, and only when both sides have one.
			if (corpoA.IntialLegalSystem != null && corpoB.IntialLegalSystem != null && corpoA.IntialLegalSystem.SystemId != corpoB.IntialLegalSystem.SystemId)
			{
				return true;
			}

			return false;
		}

		public static void AssignInitialLegalSystem(CorporationInfo from, CorporationInfo to)
		{
			// Fills the target only when it has no initial legal system, so a differing existing
			// value is kept.
			if (to.IntialLegalSystem == null && from.IntialLegalSystem != null)
			{
				to.IntialLegalSystem = from.IntialLegalSystem;
			}
		}

		public static bool CompareCurrentLegalSystem(CorporationInfo corpoA, CorporationInfo corpoB)
		{
			// Same rule as CompareInitialLegalSystem, applied to the current legal system.
			if (corpoA.CurrentLegalSystem != null && corpoB.CurrentLegalSystem != null && corpoA.CurrentLegalSystem.SystemId != corpoB.CurrentLegalSystem.SystemId)
			{
				return true;
			}

			return false;
		}

		public static void AssignCurrentLegalSystem(CorporationInfo from, CorporationInfo to)
		{
			// Only an empty target is filled, and an existing value is never replaced.
			if (to.CurrentLegalSystem == null && from.CurrentLegalSystem != null)
			{
				to.CurrentLegalSystem = from.CurrentLegalSystem;
			}
		}

		public static bool CompareContact(MoralActor actorA, MoralActor actorB)
		{
			if (actorA.Contacts != null && actorB.Contacts != null)
			{
				foreach (Contact contact in actorA.Contacts)
				{
					// Matches contacts by applying == to the linked actor objects, not by display
					// name or role.
					if (!actorB.Contacts.Any(x => x.Actor == contact.Actor))
					{
						return true;
					}
				}
			}

			return false;
		}

		public static void AssignContact(MoralActor from, MoralActor to)
		{
			foreach (Contact contact in from.Contacts)
			{
				// A contact is skipped only when the target already has the same actor with the
				// same role value. Otherwise a new contact to the same actor is added with that
				// role but no rank.
				if (to.Contacts.Where(x => x.Actor == contact.Actor && x.Role.Value == contact.Role.Value).FirstOrDefault() == null)
				{
					Contact add = new Contact(contact.Actor, to, to.Context);
					add.Role = contact.Role;

					to.Contacts.Add(add);
				}
			}
		}

		public static bool CompareIncorporator(CorporationInfo corpoA, CorporationInfo corpoB)
		{
			List<Incorporator> incorporators = corpoA.Incorporators.ToList();
			List<Incorporator> incorporators2 = corpoB.Incorporators.ToList();

			if (incorporators != null)
			{
				foreach (Incorporator incorporator in incorporators)
				{
					// Incorporators without an actor are ignored. The others must match by
					// DisplayName only, and true means A has an incorporator name missing from B.
					if (incorporator.Actor != null)
					{
						if (!incorporators2.Any(x => x.Actor != null && x.Actor.DisplayName == incorporator.Actor.DisplayName))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public static void AssignIncorporator(CorporationInfo from, CorporationInfo to)
		{
			List<Incorporator> incorporators = from.Incorporators.ToList();
			List<Incorporator> incorporators2 = to.Incorporators.ToList();

			if (incorporators != null)
			{
				foreach (Incorporator incorporator in incorporators)
				{
					bool alreadyExist = false;

					// Candidates in the target share the incorporator's display name. Among them,
					// a current headquarters address decides for moral actors, and a current
					// domicile for physical ones.
					List<Incorporator> sameOfficer = incorporators2.Where(x => x.Actor.DisplayName == incorporator.Actor.DisplayName).ToList();
					if (sameOfficer.Count > 0)
					{
						if (incorporator.Actor is MoralActor)
						{
							List<MoralActor> acteurs = sameOfficer.Where(x => x.Actor is MoralActor).Select(x => x.Actor as MoralActor).ToList();
							// A current address has no end date or one in the future. An
							// incorporator without such an address is never found similar and is
							// always added.
							alreadyExist = FindSimilarAddressMoralActor(incorporator.Actor.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && (x.End == null || x.End > DateTime.Now)).FirstOrDefault(), acteurs);
						}
						else
						{
							List<PhysicalActor> acteurs = sameOfficer.Where(x => x.Actor is PhysicalActor).Select(x => x.Actor as PhysicalActor).ToList();
							alreadyExist = FindSimilarAddressPhysicalActor(incorporator.Actor.Addresses.Where(x => x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile && (x.End == null || x.End > DateTime.Now)).FirstOrDefault(), acteurs);
						}
					}

					if (!alreadyExist)
					{
						// Create a new Linked Actor
						Incorporator newActor = incorporator;
						newActor.Corporate = to;
						newActor.Actor = incorporator.Actor;
						to.Incorporators.Add(newActor);
					}
				}
			}
		}

		public static bool CompareDirectors(CorporationInfo corpoA, CorporationInfo corpoB)
		{
			// Reads BTCorpo.GetAdministrators on both sides and pairs entries by DisplayName and
			// function SystemId.
			List<CorpoActor> directors = BTCorpo.GetAdministrators(corpoA).ToList();
			List<CorpoActor> directors2 = BTCorpo.GetAdministrators(corpoB).ToList();

			if (directors != null)
			{
				foreach (CorpoActor director in directors)
				{
					List<PhysicalActor> acteurs = directors2.Where(x => x.Actor.DisplayName == director.Actor.DisplayName && x.FunctionRef.SystemId == director.FunctionRef.SystemId).Select(x => x.Actor as PhysicalActor).ToList();

					if (acteurs.Count > 0)
					{
						// Only a director with a current domicile can count as a difference, when
						// the stored addresses of the same-named actors hold no matching domicile.
						Address dom = director.Actor.Addresses.Where(x => x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile && (x.End == null || x.End > DateTime.Now)).FirstOrDefault();
						if (dom != null && !FindSimilarAddressPhysicalActor(dom, acteurs))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public static void AssignDirectors(CorporationInfo from, CorporationInfo to)
		{
			List<CorpoActor> directors = BTCorpo.GetAdministrators(from).ToList();
			List<CorpoActor> directors2 = BTCorpo.GetAdministrators(to).ToList();

			if (directors != null)
			{
				foreach (CorpoActor director in directors)
				{
					bool alreadyExist = false;

					// The same name-and-function pairing as CompareDirectors decides which target
					// directors are candidates.
					List<PhysicalActor> acteurs = directors2.Where(x => x.Actor.DisplayName == director.Actor.DisplayName && x.FunctionRef.SystemId == director.FunctionRef.SystemId).Select(x => x.Actor as PhysicalActor).ToList();

					if (acteurs.Count > 0)
					{
						// Here the first domicile is taken with no date condition, unlike the
						// Compare methods, which use only current domiciles.
						alreadyExist = FindSimilarAddressPhysicalActor(director.Actor.Addresses.Where(x => x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile).FirstOrDefault(), acteurs);
					}

					if (!alreadyExist)
					{
						//Create a new Linked Actor
						CorpoActor newActor = director;
						newActor.Corporate = to;
						newActor.Actor = director.Actor;
						to.CorpoActors.Add(newActor);
					}
				}
			}
		}

		public static bool CompareOfficers(CorporationInfo corpoA, CorporationInfo corpoB)
		{
			// Reads BTCorpo.GetDirectors on both sides. Otherwise it follows CompareDirectors step
			// by step.
			List<CorpoActor> directors = BTCorpo.GetDirectors(corpoA).ToList();
			List<CorpoActor> directors2 = BTCorpo.GetDirectors(corpoB).ToList();

			if (directors != null)
			{
				foreach (CorpoActor director in directors)
				{
					List<PhysicalActor> acteurs = directors2.Where(x => x.Actor.DisplayName == director.Actor.DisplayName && x.FunctionRef.SystemId == director.FunctionRef.SystemId).Select(x => x.Actor as PhysicalActor).ToList();

					if (acteurs.Count > 0)
					{
						// Here only current domicile addresses are picked, meaning one with no end
						// date or an end date after now.
						Address dom = director.Actor.Addresses.Where(x => x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile && (x.End == null || x.End > DateTime.Now)).FirstOrDefault();
						if (dom != null && !FindSimilarAddressPhysicalActor(dom, acteurs))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public static void AssignOfficers(CorporationInfo from, CorporationInfo to)
		{
			List<CorpoActor> directors = BTCorpo.GetDirectors(from).ToList();
			List<CorpoActor> directors2 = BTCorpo.GetDirectors(to).ToList();

			if (directors != null)
			{
				foreach (CorpoActor director in directors)
				{
					bool alreadyExist = false;

					// Same matching as AssignDirectors, over the lists returned by GetDirectors.
					List<PhysicalActor> acteurs = directors2.Where(x => x.Actor.DisplayName == director.Actor.DisplayName && x.FunctionRef.SystemId == director.FunctionRef.SystemId).Select(x => x.Actor as PhysicalActor).ToList();

					if (acteurs.Count > 0)
					{
						alreadyExist = FindSimilarAddressPhysicalActor(director.Actor.Addresses.Where(x => x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile).FirstOrDefault(), acteurs);
					}

					if (!alreadyExist)
					{
						//Create a new Linked Actor
						CorpoActor newActor = director;
						// The source CorpoActor is moved to the target, as in AssignDirectors.
						newActor.Corporate = to;
						newActor.Actor = director.Actor;
						to.CorpoActors.Add(newActor);
					}
				}
			}
		}

		public static bool CompareShareholders(CorporationInfo corpoA, CorporationInfo corpoB)
		{
			List<CorpoActor> actionnaires = BTCorpo.GetShareholders(corpoA).ToList();
			List<CorpoActor> actionnaires2 = BTCorpo.GetShareholders(corpoB).ToList();

			if (actionnaires != null)
			{
				foreach (CorpoActor actionnaire in actionnaires)
				{
					// Shareholders are paired by display name only, with no function test.
					List<CorpoActor> acteurs = actionnaires2.Where(x => x.Actor.DisplayName == actionnaire.Actor.DisplayName).ToList();

					if (acteurs.Count > 0)
					{
						// Moral shareholders are compared through current headquarters addresses.
						// A match moves on to the next shareholder, and a miss reports a
						// difference.
						if (actionnaire.Actor is MoralActor)
						{
							List<MoralActor> acts = acteurs.Where(x => x.Actor is MoralActor).Select(x => x.Actor as MoralActor).ToList();
							if (FindSimilarAddressMoralActor(actionnaire.Actor.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && (x.End == null || x.End > DateTime.Now)).FirstOrDefault(), acts))
							{
								continue;
							}
							return true;
						}
						List<PhysicalActor> acts2 = acteurs.Where(x => x.Actor is PhysicalActor).Select(x => x.Actor as PhysicalActor).ToList();
						// Physical shareholders need a current domicile match. A shareholder with
						// no current domicile counts as a difference here.
						if (!FindSimilarAddressPhysicalActor(actionnaire.Actor.Addresses.Where(x => x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile && (x.End == null || x.End > DateTime.Now)).FirstOrDefault(), acts2))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public static void AssignShareholders(CorporationInfo from, CorporationInfo to)
		{
			List<CorpoActor> actionnaires = BTCorpo.GetShareholders(from).ToList();
			List<CorpoActor> actionnaires2 = BTCorpo.GetShareholders(to).ToList();

			if (actionnaires != null)
			{
				foreach (CorpoActor actionnaire in actionnaires)
				{
					bool alreadyExist = false;

					// Same pairing and address tests as CompareShareholders. A shareholder with no
					// match is moved to the target as the same object.
					List<CorpoActor> acteurs = actionnaires2.Where(x => x.Actor.DisplayName == actionnaire.Actor.DisplayName).ToList();
					if (acteurs.Count > 0)
					{
						if (actionnaire.Actor is MoralActor)
						{
							List<MoralActor> acts = acteurs.Where(x => x.Actor is MoralActor).Select(x => x.Actor as MoralActor).ToList();
							alreadyExist = FindSimilarAddressMoralActor(actionnaire.Actor.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && (x.End == null || x.End > DateTime.Now)).FirstOrDefault(), acts);
						}
						else
						{
							List<PhysicalActor> acts = acteurs.Where(x => x.Actor is PhysicalActor).Select(x => x.Actor as PhysicalActor).ToList();
							alreadyExist = FindSimilarAddressPhysicalActor(actionnaire.Actor.Addresses.Where(x => x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile && (x.End == null || x.End > DateTime.Now)).FirstOrDefault(), acts);
						}
					}

					if (!alreadyExist)
					{
						//Create a new Linked Actor
						CorpoActor newActor = actionnaire;
						newActor.Corporate = to;
						newActor.Actor = actionnaire.Actor;
						to.CorpoActors.Add(newActor);
					}
				}
			}
		}

		public static bool ContainsHeadOfficeAddress(NorthAmericanAddress HeadOfficeAddress, MoralActor actor)
		{
			// A null address or one without a postal code is never considered contained.
			if (HeadOfficeAddress != null && HeadOfficeAddress.PostalCode != null)
			{
				// Only the actor's North American headquarters addresses are compared, by postal
				// code.
				return actor.Addresses.Any(x => x is NorthAmericanAddress && x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && (x as NorthAmericanAddress).PostalCode.Equals(HeadOfficeAddress.PostalCode));
			}
			return false;
		}

		public static void AddHeadOfficeAddress(NorthAmericanAddress HeadOfficeAddress, MoralActor actor)
		{
			// The given address must not be null. It is added as is when it has a postal code,
			// without changing the address's own Actor.
			if (HeadOfficeAddress.PostalCode != null)
			{
				actor.Addresses.Add(HeadOfficeAddress);
			}
		}

		public static bool CompareMailingAddress(MoralActor actorA, MoralActor actorB)
		{
			// Mailing addresses here are the ones typed Other, compared by postal code as with
			// branches.
			List<Address> addresses = actorA.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Other).ToList();
			List<Address> addresses2 = actorB.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Other).ToList();

			if (addresses != null)
			{
				foreach (NorthAmericanAddress addresse in addresses)
				{
					if (!addresses2.Any(x => (x as NorthAmericanAddress).PostalCode.Equals(addresse.PostalCode)))
					{
						return true;
					}
				}
			}
			return false;
		}

		public static bool AssignMailingAddress(MoralActor from, MoralActor to)
		{
			List<Address> addresses = from.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Other).ToList();
			List<Address> addresses2 = to.Addresses.Where(x => x.Type.SystemId == MoralActorAddressSystemIds.Other).ToList();

			if (addresses != null)
			{
				foreach (NorthAmericanAddress addresse in addresses)
				{
					// Missing mailing addresses are moved to the target by changing their owner,
					// as in AssignEstablishement. The method always returns false.
					if (!addresses2.Any(x => (x as NorthAmericanAddress).PostalCode.Equals(addresse.PostalCode)))
					{
						addresse.Actor = to;
						to.Addresses.Add(addresse);
					}
				}
			}

			return false;
		}

		private static bool FindSimilarAddressPhysicalActor(Address addresse, List<PhysicalActor> Actors)
		{
			// A null address never finds a match.
			if (addresse == null)
			{
				return false;
			}
			else
			{
				// All stored addresses of the candidate actors are loaded in one query through an
				// IN list of their distinct ids. The collection is created without a context.
				Criterion cri = new Criterion(BusinessEntity.Address, AddressAttributes.ActorId, Actors.Select(x => x.Id).Distinct().ToArray(), Criterion.Operators.In);
				AddressCollection addresseCol = new AddressCollection((Context)null);

				if (addresseCol.Load(cri) == Status.Success)
				{
					if (addresse is NorthAmericanAddress)
					{
						// North American addresses match when their civic address text and postal
						// code, joined into one string, are equal. Only stored addresses typed
						// Domicile are checked.
						if (addresseCol.Any(x => x is NorthAmericanAddress && x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile && (x as NorthAmericanAddress).CivicAddress + (x as NorthAmericanAddress).PostalCode == (addresse as NorthAmericanAddress).CivicAddress + (addresse as NorthAmericanAddress).PostalCode))
						{
							return true;
						}
					}
					else if (addresse is InternationalAddress)
					{
						// International addresses match on FirstLine alone.
						if (addresseCol.Any(x => x is InternationalAddress && x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile && (x as InternationalAddress).FirstLine == (addresse as InternationalAddress).FirstLine))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		private static bool FindSimilarAddressMoralActor(Address addresse, List<MoralActor> Actors)
		{
			if (addresse == null)
			{
				return false;
			}
			else
			{
				// Same as the physical version, except that stored addresses must be typed
				// Headquarters.
				Criterion cri = new Criterion(BusinessEntity.Address, AddressAttributes.ActorId, Actors.Select(x => x.Id).Distinct().ToArray(), Criterion.Operators.In);
				AddressCollection addresseCol = new AddressCollection((Context)null);

				if (addresseCol.Load(cri) == Status.Success)
				{
					if (addresse is NorthAmericanAddress)
					{
						if (addresseCol.Any(x => x is NorthAmericanAddress && x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && (x as NorthAmericanAddress).CivicAddress + (x as NorthAmericanAddress).PostalCode == (addresse as NorthAmericanAddress).CivicAddress + (addresse as NorthAmericanAddress).PostalCode))
						{
							return true;
						}
					}
					else if (addresse is InternationalAddress)
					{
						if (addresseCol.Any(x => x is InternationalAddress && x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && (x as InternationalAddress).FirstLine == (addresse as InternationalAddress).FirstLine))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		public static bool CompareAddress(Actor actorA, Actor actorB)
		{
			// Only the first address of A is checked. An actor with no address gives false.
			if (actorA.Addresses.FirstOrDefault() != null)
			{
				Address add = actorA.Addresses.First();

				if (add is NorthAmericanAddress)
				{
					// The Contains helpers return true when B lacks the address, so true here
					// means a difference.
					return ContainsNAAddress(add as NorthAmericanAddress, actorB);
				}
				return ContainsInternationalAddress(add as InternationalAddress, actorB);
			}
			return false;
		}

		private static bool ContainsInternationalAddress(InternationalAddress add, Actor actor)
		{
			// A physical B is searched among its international domicile addresses, and a moral B
			// among its international headquarters addresses, by FirstLine.
			if (actor is PhysicalActor)
			{
				if (!actor.Addresses.Any(x => x is InternationalAddress && x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile && (x as InternationalAddress).FirstLine == add.FirstLine))
				{
					return true;
				}
			}
			else
			{
				if (!actor.Addresses.Any(x => x is InternationalAddress && x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && (x as InternationalAddress).FirstLine == add.FirstLine))
				{
					return true;
				}
			}
			return false;
		}

		private static bool ContainsNAAddress(NorthAmericanAddress add, Actor actor)
		{
			if (actor is PhysicalActor)
			{
				// Matches on civic address and postal code joined into one string, among domiciles
				// for a physical B and headquarters for a moral B.
				if (!actor.Addresses.Any(x => x is NorthAmericanAddress && x.Type.SystemId == PhysicalActorAddressSystemIds.Domicile && (x as NorthAmericanAddress).CivicAddress + (x as NorthAmericanAddress).PostalCode == add.CivicAddress + add.PostalCode))
				{
					return true;
				}
			}
			else
			{
				if (!actor.Addresses.Any(x => x is NorthAmericanAddress && x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && (x as NorthAmericanAddress).CivicAddress + (x as NorthAmericanAddress).PostalCode == add.CivicAddress + add.PostalCode))
				{
					return true;
				}
			}
			return false;
		}

		public static void AssignAddress(Actor from, Actor to)
		{
			List<Address> addresses = from.Addresses.ToList();
			List<Address> addresses2 = to.Addresses.ToList();

			if (addresses != null)
			{
				// Only North American addresses are merged, whatever their type. International
				// addresses of the source are skipped.
				foreach (NorthAmericanAddress addresse in addresses.OfType<NorthAmericanAddress>())
				{
					// A source address whose postal code is absent from the target is moved to the
					// target by changing its owner, not copied.
					if (!addresses2.Any(x => x is NorthAmericanAddress && (x as NorthAmericanAddress).PostalCode.Equals(addresse.PostalCode)))
					{
						addresse.Actor = to;
						to.Addresses.Add(addresse);
					}
				}
			}
		}

		public static List<PhysicalActor> GetEmployeesFromMoralActorId(MoralActor moralActor, Context context, int actorId = 0)
		{
			List<PhysicalActor> employees = new List<PhysicalActor>();

			// With neither a moral actor nor an id, the result is an empty list.
			if (moralActor == null && actorId == 0)
			{
				return employees;
			}

			if (moralActor == null)
			{
				// When only an id is given, the actor is built from it. A missing or non-moral
				// actor gives an empty list.
				moralActor = Singleton<ActorCreator>.Instance.Create(actorId, context) as MoralActor;
				if (moralActor == null)
				{
					return employees;
				}
			}

			ActorCollection physActors = new ActorCollection(context);
			// Employees are the physical actors whose CompanyId is this moral actor's id. A failed
			// load gives an empty list, not null.
			if (physActors.Load(new Criterion(BusinessEntity.PhysicalActor, PhysicalActorAttributes.CompanyId, moralActor.Id)) != Status.Success)
			{
				return employees;
			}

			return physActors.Cast<PhysicalActor>().ToList();
		}

		public static bool IsEmploye(Actor actor)
		{
			Context context = actor?.Context;
			// A null actor is not an employee.
			if (actor == null)
			{
				return false;
			}

			// Same cached pattern as IsClient: the Employee property decides when present.
			// Otherwise an Employee row for the actor decides, and a hit writes the property.
			BusinessObjectProperty prop = actor.Properties.FirstOrDefault(x => x.Definition.SystemId == ActorPropIds.Employee);
			if (prop == null)
			{
				Employee employee = new Employee(actor, context);
				if (employee.Load(new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, actor.Id)) == Status.Success)
				{
					// For a stored physical actor, the property is saved and the index re-synced
					// at once. For other actors nothing is written, and the row is queried again
					// on the next call.
					SetActorEmployeeProperty(actor, true);
					return true;
				}

				return false;
			}

			return prop.BoolValue ?? false;
		}

		public static void SetActorEmployeeProperty(Actor actor, bool? isEmployee, BusinessObjectPropertyDef employeeDefinition = null)
		{
			// Only physical actors carry the Employee property. For others the call does nothing.
			if (!(actor is PhysicalActor))
			{
				return;
			}

			var employeeProperty = actor.Properties.FirstOrDefault(x => x.Definition.SystemId == ActorPropIds.Employee);

			if (employeeProperty == null)
			{
				// Same steps as the Client and Supplier setters: load the definition by SystemId
				// and class id, then create and attach the property.
				if (employeeDefinition == null)
				{
					employeeDefinition = new BusinessObjectPropertyDef(actor.Context);
					Criteria criteria = new Criteria();
					criteria.Add(new Criterion(BusinessEntity.BusinessObjectPropertyDef, BusinessObjectPropertyDefAttributes.SystemId, ActorPropIds.Employee, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
					criteria.Add(new Criterion(BusinessEntity.BusinessObjectPropertyDef, BusinessObjectPropertyDefAttributes.ObjectClassId, actor.ClassId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

					employeeDefinition.Load(criteria);
				}

				employeeProperty = new BusinessObjectProperty(employeeDefinition, actor.Context) { BoolValue = isEmployee };
				employeeProperty.ObjectClassId = actor.ClassId;
				employeeProperty.ObjectId = actor.Id;
				actor.Properties.Add(employeeProperty);
			}
			else
			{
				employeeProperty.BoolValue = isEmployee;
			}

			// There is no saveNow flag: the property is saved and the index re-synced whenever the
			// actor is stored (Id above 0).
			if (actor.Id > 0 && employeeProperty != null)
			{
				actor.Context.Storage.Transaction(() =>
				{
					var status = employeeProperty.Save();
					if (status == Status.Success)
					{
						// sync actor indexed attribute
						var actorCreator = Singleton<ActorCreator>.Instance;
						var indexedActorCreator = Singleton<IndexedActorCreator>.Instance;
						var actorStruct = actorCreator.Create(actor.Id, actor.Context);
						var indexStruct = indexedActorCreator.Create(actor.Id, actor.Context);

						indexStruct.SyncFrom(actorStruct);
					}
					return status;
				});
			}
		}

		private static void GetActorIdsFromPhoneQuery(Context context, string phone, HashSet<int> ids)
		{
			PhoneCollection collection = new PhoneCollection(context);
			// The phone text is split on spaces. Each lowercased piece must match the Number
			// column with Like, and all pieces are ANDed.
			string[] splits = phone.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);

			Criteria criterias = new Criteria();
			foreach (string split in splits)
			{
				string newPhone = split.ToLower();
				criterias.Add(new Criterion(BusinessEntity.Phone, PhoneAttributes.Number, newPhone, Criterion.Operators.Like), Criteria.LogicalOperartors.And);
			}

			collection.Load(criterias);
			if (collection.Count > 0)
			{
				// The matching actor ids are added to the caller's set, so ids found by several
				// calls appear once.
				foreach (Phone item in collection)
				{
					ids.Add(item.ActorId);
				}
			}
		}

		private static void GetActorIdsFromAddressQuery(Context context, string address, HashSet<int> ids)
		{
			AddressCollection collection = new AddressCollection(context);
			string[] splits = address.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);

			Criteria criterias = new Criteria();
			foreach (string split in splits)
			{
				// Each word is lowercased and stripped of diacritics. It must then match at least
				// one of seven address columns, and every word must match.
				string newAdd = split.ToLower().RemoveDiatrics();
				Criteria subCriterias = new Criteria();
				subCriterias.Add(new Criterion(BusinessEntity.InternationalAddress, InternationalAddressAttributes.Line1, newAdd, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
				subCriterias.Add(new Criterion(BusinessEntity.InternationalAddress, InternationalAddressAttributes.Line2, newAdd, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
				subCriterias.Add(new Criterion(BusinessEntity.InternationalAddress, InternationalAddressAttributes.Line3, newAdd, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
				subCriterias.Add(new Criterion(BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.City, newAdd, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
				subCriterias.Add(new Criterion(BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.CivicAddress, newAdd, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
				subCriterias.Add(new Criterion(BusinessEntity.NorthAmericaAddress, NorthAmericaAddressAttributes.PostalCode, newAdd, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
				subCriterias.Add(new Criterion(BusinessEntity.Address, AddressAttributes.AdditionalDeliveryInformation, newAdd, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
				// Example: "rue 12" requires (Line1 Like rue OR … OR AdditionalDeliveryInformation
				// Like rue) AND (Line1 Like 12 OR …), so both words can sit in different columns
				// of one address.
				criterias.Add(subCriterias, Criteria.LogicalOperartors.And);
			}

			collection.Load(criterias);
			if (collection.Count > 0)
			{
				foreach (Address item in collection)
				{
					// Ids are collected into the caller's set, so an actor with several matching
					// addresses is counted once.
					ids.Add(item.ActorId);
				}
			}
		}

		#region Actors Converters

		public static bool IsMoralActorType(Actor actor)
		{
			// A null actor is not moral, so IsPhysicalActorType(null) returns true.
			if (actor == null)
			{
				return false;
			}

			return IsMoralActorType(actor.Type);
		}

		public static bool IsPhysicalActorType(Actor actor)
		{
			return !IsMoralActorType(actor);
		}

		public static bool IsMoralActorType(ActorType actorType)
		{
			// Every type other than Physical counts as moral, including Employee.
			return (actorType != ActorType.Physical);
		}

		public static void AssignCompanyAddresses(PhysicalActor actor)
		{
			if (actor.Company != null)
			{
				// Only company addresses with no end date are linked, and only those not already
				// linked, meaning no actor address has them as ParentId, so repeated calls add
				// nothing twice.
				foreach (var address in actor.Company.Addresses.Where(x => x.End == null &&
				                                                           !actor.Addresses.Any(y => y.ParentId == x.Id)).ToList())
				{
					Address newAddress = BTAddress.CreateLinkedAddress(address, actor);

					// CreateLinkedAddress may return null, and such addresses are skipped.
					if (newAddress != null)
					{
						actor.Addresses.Add(newAddress);
					}
				}
			}
		}

		public static void AssignCompanyPhones(PhysicalActor actor)
		{
			if (actor.Company != null)
			{
				// Phones have no end date check. Any company phone without a linked copy gets one.
				foreach (var phone in actor.Company.Phones.Where(x => !actor.Phones.Any(y => y.ParentId == x.Id)).ToList())
				{
					Phone newPhone = BTPhone.CreateLinkedPhone(phone, actor);

					if (newPhone != null)
					{
						actor.Phones.Add(newPhone);
					}
				}
			}
		}

		#endregion

		#region Build Criteria

		public static ICriteria BuildIndexedActorPresetCriteria(ICriteria presetCriteria, bool? showFilterActive)
		{
			// The hidden actor types are excluded in both branches, and the preset criteria, when
			// given, are ANDed first.
			if (showFilterActive != null)
			{
				Criteria crit = new Criteria();
				if (presetCriteria != null)
				{
					crit.Add(presetCriteria, Criteria.LogicalOperartors.And);
				}
				crit.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Type, GetHiddenActorType(), Criterion.Operators.NotIn), Criteria.LogicalOperartors.And);
				// True keeps only actors with no End, meaning active ones. False keeps only those
				// with an End set.
				if ((bool)showFilterActive)
				{
					crit.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.End, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
				}
				else
				{
					crit.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.End, null, Criterion.Operators.IsNotNull), Criteria.LogicalOperartors.And);
				}
				return crit;
			}
			else
			{
				// Bypass if showFilterActive is null
				Criteria crit = new Criteria();
				// With a null flag, no End filter is applied, so active and ended actors are both
				// listed.
				if (presetCriteria != null)
				{
					crit.Add(presetCriteria, Criteria.LogicalOperartors.And);
				}
				crit.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Type, GetHiddenActorType(), Criterion.Operators.NotIn), Criteria.LogicalOperartors.And);
				return crit;
			}
		}

		/// <summary>
		/// Returns a new array on each call, holding only the Employee type's integer value.
		/// </summary>
		public static int[] GetHiddenActorType()
		{
			// Ne pas afficher les acteurs qui ont un type Employee ou toutes autres valeur caché
			return new[] { (int)ActorType.Employee };
		}

		#endregion

		#region Initial Generation

		public static string GetInitial(Actor actor)
		{
			// Moral actors and null give an empty string.
			if (actor != null && actor is PhysicalActor)
			{
				PhysicalActor physActor = actor.CastTo<PhysicalActor>();

				// Stored initials are used as they are, without upper-casing.
				if (!String.IsNullOrEmpty(physActor.Initials))
				{
					return physActor.Initials;
				}
				else
				{
					// Otherwise the first letter of each name piece is taken, splitting on
					// hyphens, periods, spaces, tabs and line breaks, then upper-cased. Example:
					// "Ann-Lee" and "stone" give "ALS". Missing names give no pieces and an empty
					// result.
					string[] names = (physActor.FirstName + " " + physActor.LastName).Split("-. \n\r\t".ToArray(), StringSplitOptions.RemoveEmptyEntries);

					if (names.Any())
					{
						return String.Join("", names.Select(x => x.Substring(0, 1))).ToUpper();
					}
				}
			}

			return "";
		}

		#endregion

		/// <summary>
		/// Créer une instance de DAIndexActor afin de localiser si une compagnie est débarrée d'accès.
		/// </summary>
		/// <param name="actorId">Id de l'acteur à vérifier</param>
		/// <param name="context">context</param>
		/// <returns>True si l'acteur est à restreindre</returns>
		public static bool IsRestricted(int actorId, Context context)
		{
			// Any exception during the check counts as restricted, so a read error hides the actor
			// rather than exposing it.
			DbStorageRef connection = context.Storage.NewReference();
			// A separate storage reference is opened with true before the indexed table is read
			// through the context's storage, and it is closed once the answer is known.
			try
			{
				connection.Open(true);
				DAIndexedActor da = new DAIndexedActor(context.Storage);
				bool restricted = da.IsRestricted(actorId);
				connection.Close();
				return restricted;
			}
			catch (Exception)
			{
				return true;
			}
		}

		/// <summary>
		/// Renvoyer les critères qui valide les acteurs restreints
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public static ICriteria AppendActorRestrictionCriteria(Context context)
		{
			// The permission manager gets a fresh Criteria and the table-qualified names of the
			// indexed actor's Id and IsRestricted columns, in the form "table.column", and returns
			// the criteria it builds.
			StorageAttributesMapper mapper = context.Storage.GetAttributesMapping(IndexedDataEntity.Actor);

			return Singleton<PermissionManager>.Instance.AppendAuthorizedActor(
				new Criteria(),
				context.Storage.TableName(IndexedDataEntity.Actor) + "." + mapper.Get(StandardAttributes.Id),
				context.Storage.TableName(IndexedDataEntity.Actor) + "." + mapper.Get(IndexedActorAttributes.IsRestricted),
				context);
		}

		public static void LinkCompanyInfosToActor(Actor actor, Actor companyActor)
		{
			// Links the company's addresses and phones into the actor's own collections. Items
			// already linked are skipped.
			LinkCompanyAddressToActor(actor, actor.Addresses, companyActor.Addresses);
			LinkCompanyPhonesToActor(actor, actor.Phones, companyActor.Phones);
		}

		private static void LinkCompanyAddressToActor(Actor actor, AddressCollection actorAddresses, AddressCollection companyActorAddresses)
		{
			// Only company addresses with no end date and not already linked through ParentId are
			// considered.
			foreach (var address in companyActorAddresses.Where(x => x.End == null && !actorAddresses.Any(y => y.ParentId == x.Id)).ToList())
			{
				Address linkedAddress = BTAddress.CreateLinkedAddress(address, actor);

				if (linkedAddress != null)
				{
					// Prohibits the linking of both a primary and a secondary address
					if (actor.Id == 0 && actorAddresses.Any(x => x.FormatedAddress.Equals(linkedAddress.FormatedAddress)))
					{
						//Get the actor main address in actor.Addresses collection
						int indexToRemove = Array.FindIndex(actorAddresses.ToArray(), x => x.FormatedAddress.Equals(linkedAddress.FormatedAddress));
						//Remove this address
						actorAddresses.RemoveAt(indexToRemove);
					}

					actorAddresses.Add(linkedAddress);
				}
			}
		}

		private static void LinkCompanyPhonesToActor(Actor actor, PhoneCollection actorPhones, PhoneCollection companyActorPhones)
		{
			// Every company phone without a linked copy is linked, with no end date check.
			foreach (var phone in companyActorPhones.Where(x => !actorPhones.Any(y => y.ParentId == x.Id)).ToList())
			{
				Phone linkedPhone = BTPhone.CreateLinkedPhone(phone, actor);

				if (linkedPhone != null)
				{
					// Prohibits the linking of both a primary and a secondary phone
					if (actor.Id == 0 && actorPhones.Any(x => x.Number.RawInput.Equals(linkedPhone.Number.RawInput)))
					{
						//Get the actor main phone in actor.Phones collection
						int indexToRemove = Array.FindIndex(actorPhones.ToArray(), x => x.Number.RawInput.Equals(linkedPhone.Number.RawInput));
						//Remove this phone
						actorPhones.RemoveAt(indexToRemove);
					}

					actorPhones.Add(linkedPhone);
				}
			}
		}

		#region Actor Errors

		/// <summary>
		/// Retourner tous les erreurs existant dans l'acteur
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="actor">Acteur à valider</param>
		/// <param name="corpoInfo">Acteur ou non</param>
		/// <param name="errorLevel">Niveau d'erreur</param>
		/// <returns>Retourne basé sur les niveau d'erreur les messages d'erreurs liés à l'acteur</returns>
		public static string GetActorErrorMsg(Context context, Actor actor, CorporationInfo corpoInfo, int errorLevel = 0)
		{
			string backMsg = string.Empty;
			// Each block is preceded by a newline and a bullet. Collection lines use a deeper
			// indented bullet.
			string sep = Environment.NewLine + "  • ";
			string sepSub = "      • ";

			List<string> msg = new List<string>();
			// The actor's own messages come first, followed by one block per sub-collection in a
			// fixed order.
			msg.AddRange(actor.ValidationManager.GetMessages(errorLevel));

			msg.Add(GetBusinessObjectCollectionErrorMsg(actor.IdNumbers, CoreStrings.IdCollectionTitle, sepSub, errorLevel));
			msg.Add(GetBusinessObjectCollectionErrorMsg(actor.Phones, CoreStrings.PhoneCollectionTitle, sepSub, errorLevel));
			msg.Add(GetBusinessObjectCollectionErrorMsg(actor.Emails, CoreStrings.EmailCollectionTitle, sepSub, errorLevel));
			msg.Add(GetBusinessObjectCollectionErrorMsg(actor.Addresses, CoreStrings.AddressCollectionTitle, sepSub, errorLevel));
			msg.Add(GetBusinessObjectCollectionErrorMsg(actor.Notes, CoreStrings.NoteCollectionTitle, sepSub, errorLevel));
			msg.Add(GetBusinessObjectCollectionErrorMsg(actor.Contacts, CoreStrings.ContactCollectionTitle, sepSub, errorLevel));
			// Corporate role errors are included only when corporation info is given.
			if (corpoInfo != null)
			{
				msg.Add(GetCorpoActorBusinessObjectCollectionErrorMsg(corpoInfo.CorpoActors, CoreStrings.FunctionsCollectionTitle, sepSub, errorLevel));
			}
			msg.Add(GetBusinessObjectCollectionErrorMsg(actor.Properties, CoreStrings.PropertyCollectionTitle, sepSub, errorLevel));
			msg.Add(GetClassificationItemLinkCollectionErrorMsg(actor.Classifications, actor.Classifications.DefLinkCollection, CoreStrings.ClassificationCollectionTitle, sepSub, errorLevel));

			// Collections without errors return empty strings, which are dropped here so no blank
			// bullets appear.
			var msgNotEmpty = msg.Where(x => !String.IsNullOrEmpty(x)).ToList();
			if (msgNotEmpty.Count > 0)
			{
				// The result starts with a separator, so it begins on a new line. With no messages
				// at all, it is empty.
				backMsg += sep + String.Join(sep, msgNotEmpty);
			}

			return backMsg;
		}

		/// <summary>
		/// Get error message for CorpoActor item in a CorpoActor collection
		/// </summary>
		/// <param name="collection">Tuple Collection</param>
		/// <param name="title">Title of business objects colletion</param>
		/// <param name="separator">Separator for tree item</param>
		/// <param name="errorLevel">Error level</param>
		/// <returns>Return message</returns>
		public static string GetCorpoActorBusinessObjectCollectionErrorMsg(IEnumerable<CorpoActor> collection, string title, string separator, int errorLevel)
		{
			string backMsg = String.Empty;

			List<Tuple<string, int>> messages = new List<Tuple<string, int>>();

			foreach (CorpoActor item in collection)
			{
				var validationMsg = item.ValidationManager.GetMessages(errorLevel);

				foreach (var msg in validationMsg)
				{
					// Each message is prefixed with the role actor's display name, so the same
					// text for two actors stays separate.
					string editedMessage = item.Actor.DisplayName + ": " + msg;

					// Ajoute occ à la fin
					Tuple<string, int> newMsg = messages.FirstOrDefault(x => x.Item1 == editedMessage);
					// A repeated message is removed and appended again with its count plus one, so
					// the list ends up in order of last occurrence. Example: the same message
					// three times becomes one line ending in " (3)".
					if (newMsg != null)
					{
						messages.Remove(newMsg);
						messages.Add(new Tuple<string, int>(editedMessage, newMsg.Item2 + 1));
					}
					else
					{
						messages.Add(new Tuple<string, int>(editedMessage, 1));
					}
				}
			}

			if (messages.Count > 0)
			{
				// Lines are joined with newlines and no separator prefix, unlike the other
				// collection methods.
				backMsg = String.Join(Environment.NewLine, messages.Select(x => x.Item2 > 1 ? string.Format("{0} ({1})", x.Item1, x.Item2) : x.Item1));
			}

			string newTitle = backMsg;
			if (!string.IsNullOrEmpty(newTitle))
			{
				// The header is CoreStrings.AdminOfficerShTitle. An empty string means no
				// messages.
				return CoreStrings.AdminOfficerShTitle + Environment.NewLine + newTitle;
			}

			return String.Empty;
		}

		/// <summary>
		/// Get error message for business object item in a collection
		/// </summary>
		/// <param name="collection">Tuple Collection</param>
		/// <param name="title">Title of business objects colletion</param>
		/// <param name="separator">Separator for tree item</param>
		/// <param name="errorLevel">Error level</param>
		/// <returns>Return message</returns>
		private static string GetBusinessObjectCollectionErrorMsg(IEnumerable<BusinessObject> collection, string title, string separator, int errorLevel)
		{
			string backMsg = String.Empty;

			List<Tuple<string, int>> messages = new List<Tuple<string, int>>();

			foreach (BusinessObject item in collection)
			{
				var validationMsg = item.ValidationManager.GetMessages(errorLevel);

				// Identical messages from different items are merged into one entry with a running
				// count.
				foreach (string message in validationMsg)
				{
					// Ajoute occ à la fin
					Tuple<string, int> newMsg = messages.FirstOrDefault(x => x.Item1 == message);
					if (newMsg != null)
					{
						messages.Remove(newMsg);
						messages.Add(new Tuple<string, int>(message, newMsg.Item2 + 1));
					}
					else
					{
						messages.Add(new Tuple<string, int>(message, 1));
					}
				}
			}

			if (messages.Count > 0)
			{
				// Each line starts with the separator. A message seen more than once shows its
				// count in parentheses.
				backMsg = separator + String.Join(Environment.NewLine + separator, messages.Select(x => x.Item2 > 1 ? string.Format("{0} ({1})", x.Item1, x.Item2) : x.Item1));
			}

			string newTitle = backMsg;
			if (!string.IsNullOrEmpty(newTitle))
			{
				// The title goes on its own line above the messages. Without messages, an empty
				// string is returned so the caller drops the block.
				return title + Environment.NewLine + newTitle;
			}

			return String.Empty;
		}

		/// <summary>
		/// Get error message for ClassificationItemLink item in a ClassificationItemLink collection
		/// </summary>
		/// <param name="itemLinkCollection">Tuple Collection</param>
		/// <param name="title">Title of business objects colletion</param>
		/// <param name="separator">Separator for tree item</param>
		/// <param name="errorLevel">Error level</param>
		/// <returns>Return message</returns>
		private static string GetClassificationItemLinkCollectionErrorMsg(IEnumerable<ClassificationItemLink> itemLinkCollection, IEnumerable<ClassificationDefLink> defLinkCollection, string title, string separator, int errorLevel = 0)
		{
			string backMsg = String.Empty;

			List<Tuple<string, int>> messages = new List<Tuple<string, int>>();

			// Messages from item links and from definition links go into one shared tally, so the
			// same text from both counts together.
			foreach (ClassificationItemLink item in itemLinkCollection)
			{
				var validationMsg = item.ValidationManager.GetMessages(errorLevel);

				foreach (string message in validationMsg)
				{
					// Ajoute occ à la fin
					Tuple<string, int> newMsg = messages.FirstOrDefault(x => x.Item1 == message);
					if (newMsg != null)
					{
						messages.Remove(newMsg);
						messages.Add(new Tuple<string, int>(message, newMsg.Item2 + 1));
					}
					else
					{
						messages.Add(new Tuple<string, int>(message, 1));
					}
				}
			}

			foreach (ClassificationDefLink item in defLinkCollection)
			{
				var validationMsg = item.ValidationManager.GetMessages(errorLevel);

				foreach (string message in validationMsg)
				{
					// Ajoute occ à la fin
					Tuple<string, int> newMsg = messages.FirstOrDefault(x => x.Item1 == message);
					if (newMsg != null)
					{
						messages.Remove(newMsg);
						messages.Add(new Tuple<string, int>(message, newMsg.Item2 + 1));
					}
					else
					{
						messages.Add(new Tuple<string, int>(message, 1));
					}
				}
			}

			if (messages.Count > 0)
			{
				// Same formatting as GetBusinessObjectCollectionErrorMsg: separator-prefixed lines
				// with counts for repeats, under the title.
				backMsg = separator + String.Join(Environment.NewLine + separator, messages.Select(x => x.Item2 > 1 ? string.Format("{0} ({1})", x.Item1, x.Item2) : x.Item1));
			}

			string newTitle = backMsg;
			if (!string.IsNullOrEmpty(newTitle))
			{
				return title + Environment.NewLine + newTitle;
			}

			return String.Empty;
		}

		#endregion
	}
}
