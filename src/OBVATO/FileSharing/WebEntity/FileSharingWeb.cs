/*
 * Provisions external users along with the actor and matter records they need. It uploads single
 * files or whole virtual data rooms into a business object's storage folder, and maps database
 * objects to random public keys kept in IdMapping rows. A caller first calls InitSession to set
 * the session data. UploadStart then stages a JaltetroDoc and a target path in that session, and
 * UploadTerminate checks the written file's CRC and saves the document. Every change to sharing
 * rights goes through ApplyPermission, which syncs data permissions on the document, its owner
 * object and any room content, unregisters entity accounts left with no file access, grants access
 * and sends invitations. Static helpers that need only a Context soft-delete expired shares and
 * schedule expiry reminder emails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.IO;

using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Events;
using OBVATO.Core.Utils;
using OBVATO.Core.Exceptions;
using OBVATO.Core.MultiEntities;
using OBVATO.Core.MultiEntities.BusinessTools;
using static OBVATO.Core.Storage.DbStorage;

using OBVATO.DataContracts;
using OBVATO.FileSharing.Client;
using OBVATO.ImportExport;
using OBVATO.ImportExport.DataObjects;

using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Extensions;

namespace OBVATO.FileSharing.WebEntity
{
	/// <summary>
	/// Holds the context it was built with and one SessionData replaced by InitSession. Members
	/// that read Info or CurrentSessionData need InitSession to have run first, because Info
	/// dereferences CurrentSessionData and throws while it is still null.
	/// </summary>
	public class FileSharingWeb
	{
		const string			c_DocKeyField = "{DOC_KEY}";
		/// <summary>
		/// Lifetimes passed to JCCache.AddOrGetExisting for session data entries and for the shared
		/// multi-entities context.
		/// </summary>
		const double			c_SessionDataCacheExpiration = 1200.0;
		const double			c_ContextCacheExpiration = 60.0;
		const string			c_DocumentsSharingType = "Documents";
		const string			c_BenchmarksSharingType = "Benchmarks";
		/// <summary>
		/// ExternalName stamped on every IdMapping row that links a public key to an object.
		/// GetPublishedKey and DoLoadObjectFromKey both filter on it, so mappings written under any
		/// other external name never resolve here.
		/// </summary>
		const string			c_MappingSystem = "FileSharingPublicKey";

		/// <summary>
		/// Created lazily by the Log property on first use.
		/// </summary>
		Logger					m_logger;

		/// <summary>
		/// Every lookup, save and permission change of this instance runs against this context. No
		/// session exists until InitSession is called.
		/// </summary>
		public FileSharingWeb(Context jzContext)
		{
			JzContext = jzContext;
		}

		~FileSharingWeb()
		{
		}

		/// <summary>
		/// Builds a context for the multi-entities database from this entity's multi-entities
		/// configuration. MultiDBContext caches the result, so this runs at most once per cache
		/// lifetime. A null context means the configuration could not produce one, and it is
		/// reported as a fault.
		/// </summary>
		private Context CreateMultiDBContext()
		{
			Context multiDbContext = JzContext.GetMultiEntitiesConfig().CreateContext();
			if(multiDbContext == null)
				throw new FaultException("Invalid Configuration file: Context");
			return multiDbContext;
		}

		/// <summary>
		/// Makes sure the publishing role exists before any login is created; GetPublishingRole
		/// creates and saves it on first use. The call then replaces any previous session state
		/// with a fresh SessionData that holds the caller's info.
		/// </summary>
		public void InitSession(SessionInfo info)
		{
			GetPublishingRole(JzContext);

			CurrentSessionData = new SessionData();
			CurrentSessionData.Info = info;
		}

		/// <summary>
		/// Per-instance state shared by UploadStart, UploadTerminate and the permission methods.
		/// Nothing but InitSession creates it.
		/// </summary>
		private SessionData	CurrentSessionData { get; set; }
		private SessionInfo	Info { get { return CurrentSessionData.Info; } }

		/// <summary>
		/// Returns the public key of the login found for this email, or an empty string when none
		/// is found. GetPublishedKey creates the key on first request, so even this lookup can
		/// write an IdMapping row.
		/// </summary>
		public string GetLoginId(string email)
		{
			// Return the existing login
			UserLogin login = BTUserLogin.FindByUserName(email, true, JzContext);
			if(login != null)
			{
				return GetPublishedKey(login);
			}
			else
				return "";
		}

		/// <summary>
		/// Resolves the public key to a UserLogin and then asks the multi-entities database whether
		/// an account exists for its user name. An unknown key gives false without touching that
		/// database.
		/// </summary>
		public bool CheckLoginId(string id)
		{
			UserLogin login = LoadObjectFromKey(JzContext, id).CastTo<UserLogin>();
			if(login == null)
			{
				return false;
			}
			else
				return BTAccount.Exists(login.UserName, MultiDBContext);
		}

		/// <summary>
		/// Resolves an email to a login in three stages. An existing login is reused. An alias
		/// raises UserLoginChangedException carrying the real user name, so the caller can retry
		/// with it. Otherwise a new disabled login is created for a freshly imported actor. On
		/// every success path the login is registered on the entities side before its public key is
		/// returned.
		/// </summary>
		public string CreateLogin(string email, DCJCDataContainer dcActor, int actorId, bool notify)
		{
			Context context = JzContext;
			UserLogin	login = new UserLogin(context);
			// The match ignores case, so two emails that differ only in letter case resolve to the
			// same login.
			Criterion criterion = new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.UserName, email, Criterion.Operators.EqualNoCase);
			if(login.Load(criterion) == Status.NoError)
			{
				// Registering an existing login again re-enables an entities account that
				// ApplyPermission disabled when the user lost all file access.
				CreateLoginOnEntities(login, notify);
				return GetPublishedKey(login);
			}

			UserAlias userAlias = new UserAlias(context);
			criterion = new Criterion(CoreLoginEntity.UserAlias, UserAliasAttributes.UserName, email, Criterion.Operators.EqualNoCase);
			if(userAlias.Load(criterion) == Status.NoError)
			{
				if(userAlias.UserLoginRef == null)
				{
					// This alias is not linked to a login
					throw new FaultException("Could not create login");
				}
				else
				{
					// throw an exception to notice the consumer that the login is an alias
					throw new UserLoginChangedException() { OldUserLogin = email, NewUserLogin = userAlias.UserLoginRef.UserName };
				}
			}
						
			// dcActor carries the actor data and actorId is the caller's own id for it.
			// DoCreateActor uses that id to find the imported record through the importer's id
			// mappings, and needs InitSession to have run.
			Actor boActor = DoCreateActor(dcActor, actorId);
			if(boActor == null)
			{
				throw new FaultException("Could not create actor");
			}
			// Create user
			login = new UserLogin(context);
			login.UserName = email;
			login.Password = "<default-password>";
			login.ActorId = boActor.Id;
			// The login starts with no employee link (-1), disabled, and holds only the publishing
			// role. When FindByUserName returns it, CreateLoginOnEntities treats it as a disabled
			// login, registers it and then enables it.
			login.EmployeId = -1;
			login.IsEnabled = false;
			login.RoleLinks.Add(new RoleLink(JzContext) { RoleId = GetPublishingRole(context).Id });
			
			if(login.Save() == Status.NoError)
			{
				//the new created user gets read access on the specified actor
				Singleton<PermissionManager>.Instance.AddDataPermission(boActor, DataPermissionAccess.Read, login.Id);
				// The login must be saved first so that login.Id is set for the data permission.
				// Saving the actor then persists the permission just added to it.
				boActor.Save();
				CreateLoginOnEntities(login, notify);
				return GetPublishedKey(login);
			}
			else
				throw new FaultException("Could not create login");
		}

		/// <summary>
		/// Registers the account when no login is found or the found one is disabled, passing
		/// RedirectUrl, the entity key and the inverse of notify. An enabled existing login is left
		/// as it is, so repeated calls change nothing.
		/// </summary>
		private void CreateLoginOnEntities(UserLogin login, bool notify)
		{
			UserLogin existingLogin = BTUserLogin.FindByUserName(login.UserName, true, JzContext);
			// Create his account if it doesn't exist or reactivate it if it was deactivated
			if(existingLogin == null || !existingLogin.IsEnabled)
			{
				Status regStatus = BTAccount.Register(login, RedirectUrl, JzContext.GetEntityKey(), MultiDBContext, !notify);
				if(regStatus != Status.NoError)
				{
					throw new FaultException("Could not create login on entities DB.");
				}
				else
				{
					// Re-enabling happens only after a successful registration, so a failed
					// registration throws and leaves the login disabled.
					if(existingLogin != null && !existingLogin.IsEnabled)
					{
						// Make it enabled again at the ID level
						existingLogin.IsEnabled = true;
						existingLogin.Save();
					}
				}
			}		
		}

		/// <summary>
		/// Unregisters the login from this entity in the multi-entities database. ApplyPermission
		/// calls it when a removed user no longer holds a permission on any JaltetroDoc.
		/// </summary>
		public void DisableLoginOnEntities(UserLogin login)
		{
			Status regStatus = BTAccount.Unregister(login, JzContext.GetEntityKey(), MultiDBContext);
			if(regStatus != Status.NoError)
				throw new FaultException("Could not deactivate login on entities DB.");
		}

		/// <summary>
		/// Soft-deletes every published file returned for the cut-off at the end of today. For each
		/// file linked to an object, it first publishes a SharingExpiration hook event. After a
		/// successful delete it syncs the file through FileSharingWebHelper. The returned status
		/// comes from the last file processed, and it is NoError when nothing is returned.
		/// </summary>
		public static Status DeleteExpiredPublishedFile(Context context)
		{
			Status hr = Status.NoError;
			PublishedFileCollection publisheds;
			// The last tick of today: for any day D this is D at 23:59:59.9999999. It is also used
			// as the start and end time of the hook activity.
			DateTime dateAbsoluteEnd = DateTime.Now.Date.AddDays(1).AddTicks(-1);
			publisheds = BTPublishing.GetPublishedFileByExpireDate(context, dateAbsoluteEnd);

			if(publisheds != null && publisheds.Any())
			{
				foreach(PublishedFile publishedFile in publisheds)
				{
					// Files with a LinkToObjectId get the hook event, and that id is loaded as a
					// Matter. All files are soft-deleted, whether or not they are linked.
					if(publishedFile.LinkToObjectId != 0)
					{
						Matter m = Singleton<MatterCreator>.Instance.Create(publishedFile.LinkToObjectId, context);
						JCLanguage BIlanguage = m.Language ?? m.Context.GetCurrentInfoBureau().ActorRef.Language;
						// The matter's own language wins, and the current info bureau's actor
						// language is the fallback. French or no language at all gives fr; any
						// other language gives en. For example, a matter in German falls back to
						// en.
						string BILanguageIsoCode = BIlanguage == null || BIlanguage.Code.ToLower() == "fr" ? "fr" : "en";
						IndexedActorCollection actors = new IndexedActorCollection(publishedFile.Context);
						{
							// Without this activity definition no event is published, but the file
							// is still soft-deleted below.
							ActivityDefinition jactivityDefinition = BTActivityDefinition.GetActivityDefinition(21, publishedFile.Context);
							if(jactivityDefinition != null)
							{
								// The UI culture is overridden while Publish runs, so localized
								// FileSharingStrings labels read during that time follow the
								// matter's language.
								using(new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(context, BILanguageIsoCode)))
								{
									Singleton<EventBus>.Instance.Publish(
										new HookEvent("SharingExpiration", context,
										 new HookEventParams
										 {
											 MatterId = m.Id,
											 PreviewSaveActivity = (Activity activityEvent, System.ComponentModel.CancelEventArgs arg) =>
											 {
												 // Builds the activity description from three parts:
												 // the file name, the names of the recipient actors,
												 // and up to five WEB documents of the shared room.
												 // The lambda captures publishedFile, actors and
												 // dateAbsoluteEnd, and reads them whenever the
												 // handler runs.
												 string desc = string.Empty;
												 activityEvent.StartTime = dateAbsoluteEnd;
												 activityEvent.EndTime = dateAbsoluteEnd;

												 desc = desc + (FileSharing.Client.FileSharingStrings.SharedFileName) + " : " + (publishedFile.Name) + "\n";
												 // Recipients come from a literal subquery that
												 // selects the ids of actors the file was published
												 // to. A failed load simply leaves the recipient
												 // section out.
												 if(actors.Load(new Criterion(null, null, BTPublishing.GetActorIdsPublishedToSubQuery(publishedFile.Id, publishedFile.Context), Criterion.Operators.Literal)) == Status.NoError)
												 {
													 if(actors.Any())
													 {
														 desc = desc + (FileSharing.Client.FileSharingStrings.ShareRecipients) + " :\n";
														 foreach(IndexedObject<Actor> jactorWeb in actors)
														 {
															 desc = desc + (jactorWeb.CastTo<IndexedActor>().Name) + "\n";
														 }
													 }
												 }

												 // For every other file type, RemoteFileKey is
												 // resolved as a public key to a JaltetroDoc, and the
												 // room's WEB documents are listed.
												 if(publishedFile.FileType != PublishedFileType.GoogleDrive)
												 {
													 Context jcurrentContext = BTEntity.GetJurisZoneContext(publishedFile.Context);
													 JaltetroDoc publishedVirtualDocument = LoadObjectFromKey(jcurrentContext, publishedFile.RemoteFileKey) as JaltetroDoc;
													 if(publishedVirtualDocument != null)
													 {
														 JaltetroDocCollection jvirtualDocs = new JaltetroDocCollection(jcurrentContext);
														 Criteria criteria1 = new Criteria();
														 criteria1.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VDRId, publishedVirtualDocument.Id, Criterion.Operators.Equal));
														 criteria1.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VirtualType, "WEB"));
														 jvirtualDocs.SortDescriptor.Add(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.FileModification);
														 // Loads at most five documents (offset 0, count 5)
														 // sorted by FileModification, so a larger room is
														 // truncated in the description.
														 jvirtualDocs.Load(criteria1, 0, 5);
														 List<string> contentList = jvirtualDocs.Select(x => x.Name).ToList();
														 if(contentList.Any())
														 {
															 desc = desc + (FileSharing.Client.FileSharingStrings.ShareDocuments) + " :\n";
															 contentList.ForEach(contentName => { desc = desc + contentName + "\n"; });
														 }
													 }
												 }

												 if(!string.IsNullOrEmpty(desc))
												 {
													 activityEvent.Description = desc ?? "";
												 }
											 }
										 }));
								}
							}
						}
					}

					//for soft delete
					publishedFile.IsDeleted = true;

					// FileSharingWebHelper.SyncPublishedFile runs only after a successful Delete,
					// and its status then becomes the running result.
					hr = publishedFile.Delete();
					if(hr == Status.NoError)
					{
						try
						{
							//sync
							hr = FileSharingWebHelper.SyncPublishedFile(publishedFile, "", "", true);
						}
						catch(Exception ex)
						{
							throw new Exception(ex.Message);
						}
					}
				}
			}
			return hr;
		}

		/// <summary>
		/// Finds shares that expire N days from today, N being the module's notify-days setting. It
		/// schedules a reminder email for every recipient actor that has at least one email
		/// address.
		/// </summary>
		public static void NotifyPublishedFileAboutToExpire(Context context, Context multiDbContext)
		{
			//get notification delay from the module configuration
			FileSharingModule fileSharingModule = FileSharingModule.GetModule(context);
			int notifyDelegateDays = fileSharingModule.GetFileSharingExpirationNotifyDays();

			PublishedFileCollection publisheds;

			DateTime limiteDate = DateTime.Now.Date.AddDays(notifyDelegateDays);
			// With N = 3 and today D, limiteDate is D+3 at midnight and the query cut-off is D+3
			// at 23:59:59.9999999.
			DateTime dateAbsoluteEnd = limiteDate.AddDays(1).AddTicks(-1);
			publisheds = BTPublishing.GetPublishedFileByExpireDate(context, dateAbsoluteEnd);

			if(publisheds != null && publisheds.Any())
			{
				List<PublishedFile> filteredPublished = new List<PublishedFile>();
				publisheds.ToList().ForEach(p =>
				{
					// TimeSpan.Days truncates toward zero, so a file is kept when its expiration
					// lies less than one day either side of limiteDate. An expiration at D+3 10:00
					// gives -10 hours, so Days is 0 and the file is kept. One at D+2 00:00 gives
					// exactly one day and is dropped.
					int days = (limiteDate - Convert.ToDateTime(p.ExpirationDate)).Days;
					if(days == 0)
					{
						filteredPublished.Add(p);
					}
				});

				foreach(PublishedFile published in filteredPublished)
				{
					IndexedActorCollection actors = new IndexedActorCollection(publisheds.Context);
					if(actors.Load(new Criterion(null, null, BTPublishing.GetActorIdsPublishedToSubQuery(published.Id, published.Context), Criterion.Operators.Literal)) == Status.NoError)
					{
						if(actors.Any())
						{
							foreach(IndexedObject<Actor> actorWeb in actors)
							{
								Actor actor = actorWeb.GetBusinessObject();
								// Actors with no email are skipped, because
								// ScheduleSendEmailForExpirationDate reads the first address with
								// First().
								if(actor.Emails.FirstOrDefault() != null)
								{
									ScheduleSendEmailForExpirationDate(context, multiDbContext, actor, published);
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Builds an InvitationInfo from the share and the recipient actor and passes it to
		/// BTJobDef.ScheduleSendInvitationEmail on the multi-entities context. When scheduleLater
		/// is set, the send time is the last tick of today. Callers must pass an actor with at
		/// least one email and a non-null Language, since First() and Language.Code are read
		/// directly.
		/// </summary>
		public static void ScheduleSendEmailForExpirationDate(Context context, Context multiDbContext, Actor boActor, PublishedFile published, bool scheduleLater = false)
		{
			InvitationInfo info = new InvitationInfo();
			// The null-conditional chain leaves EntityName null when no default info bureau
			// exists.
			info.EntityName = BTInfoBureau.GetDefaultInfoBureau(published.Context)?.ActorRef.DisplayName;
			info.Email = boActor.Emails.First().Address;
			info.ExpirationDate = published.ExpirationDate;
			info.LanguageIsoCode = boActor.Language.Code;
			info.ToTitle = published.Name;
			info.Comments = published.Comments;

			if(scheduleLater)
			{
				info.ScheduleLaterDateTime = DateTime.Now.Date.AddDays(1).AddTicks(-1);
			}
			// Only physical actors carry first and last names; for other actors those fields stay
			// unset.
			if(boActor is PhysicalActor)
			{
				info.ToFirstName = boActor.CastTo<PhysicalActor>().FirstName;
				info.ToLastName = boActor.CastTo<PhysicalActor>().LastName;
			}
			BTJobDef.ScheduleSendInvitationEmail(info, multiDbContext, context.GetEntityKey(), true);
		}

		/// <summary>
		/// True when the key resolves to any supported object type, not only to an actor.
		/// </summary>
		public bool CheckActorId(string id)
		{
			return LoadObjectFromKey(JzContext, id) != null;
		}

		/// <summary>
		/// Imports the actor and returns its public key. Every exception, including the "Could not
		/// create actor" fault, is wrapped again as a FaultException that carries only the message.
		/// </summary>
		public string CreateActor(DCJCDataContainer dcActor, int actorId)
		{
			try
			{
				Actor boActor = DoCreateActor(dcActor, actorId);
				if(boActor != null)
					return boActor != null ? GetPublishedKey(boActor) : null;
				throw new FaultException("Could not create actor");
			}
			catch(Exception ex)
			{
				throw new FaultException(ex.Message);
			}
		}

		/// <summary>
		/// Imports the container under this service's external id and looks up the actor that the
		/// import mapped to the caller's actorId. It tags that actor with this session's "published
		/// by" classification item when the tag is missing, then saves it. Returns null when the
		/// import fails, no mapping exists or the save fails.
		/// </summary>
		private Actor DoCreateActor(DCJCDataContainer dcActor, int actorId)
		{
			Context context = JzContext;
			Importer importer = new Importer(context, GetExternalId());
			if(importer.Import(dcActor))
			{
				// As there's no idmapping with local externalid, the import has created a new actor, but we consider the one created
				// on multientities side as the reference. We have saved its ID in the importrequest class
				Actor boActor = GetCreatedActor(importer.Context, actorId);
				ClassificationItem createdByItem = GetCreatedByItem(context);
				// The Any check stops a repeated import from adding the same classification link
				// twice.
				if(boActor != null && createdByItem != null && !boActor.Classifications.Any(x => x.ClassificationItemId == createdByItem.Id))
				{
					ClassificationItemLink classificationLink = new ClassificationItemLink(context);
					classificationLink.ClassificationItem = createdByItem;
					boActor.Classifications.Add(classificationLink);
				}
				if(boActor != null && boActor.Save() == Status.NoError)
				{
					return boActor;
				}
			}
			return null;
		}

		/// <summary>
		/// Reads the importer's id mapping keyed by the Actor class id and the caller's actorId,
		/// both as strings. It loads the mapped local actor, casting the converter context to
		/// Context for the creator.
		/// </summary>
		private Actor GetCreatedActor(ConverterContext	context, int actorId)
		{
			IdMapping idMapping = context.IdMappings.Get(ClassIds.Get(typeof(Actor)).ToString(), actorId.ToString());
			if(idMapping != null)
			{
				return Singleton<ActorCreator>.Instance.Create(idMapping.ObjectId, (Context)context);
			}
			return null;
		}

		/// <summary>
		/// Same check as CheckActorId: any key that resolves passes, whatever its object type.
		/// </summary>
		public bool CheckMatterId(string id)
		{
			return LoadObjectFromKey(JzContext, id) != null;
		}

		/// <summary>
		/// Imports the matter and returns its public key. Any exception is wrapped again as a
		/// FaultException with only its message.
		/// </summary>
		public string CreateMatter(DCJCDataContainer dcMatter, int matterId)
		{
			try
			{
				Matter boMatter = DoCreateMatter(dcMatter, matterId);
				if(boMatter != null)
					return boMatter != null ? GetPublishedKey(boMatter) : null;
				throw new FaultException("Could not create matter");
			}
			catch(Exception ex)
			{
				throw new FaultException(ex.Message);
			}
		}

		/// <summary>
		/// Mirrors DoCreateActor for matters: import, find the mapped matter, add the "published
		/// by" tag if missing, save. Returns null on any failed step.
		/// </summary>
		private Matter DoCreateMatter(DCJCDataContainer dcMatter, int matterId)
		{
			Context context = JzContext;
			Importer importer = new Importer(context, GetExternalId());
			
			if(importer.Import(dcMatter))
			{
				// As there's no idmapping with local externalid, the import has created a new matter, but we consider the one created
				// on multientities side as the reference. We have saved its ID in the importrequest class
				Matter boMatter = GetCreatedMatter(importer.Context, matterId);
				ClassificationItem createdByItem = GetCreatedByItem(context);
				if(boMatter != null && createdByItem != null && !boMatter.Classifications.Any(x => x.ClassificationItemId == createdByItem.Id))
				{
					ClassificationItemLink classificationLink = new ClassificationItemLink(context);
					classificationLink.ClassificationItem = createdByItem;
					boMatter.Classifications.Add(classificationLink);
				}
				if(boMatter != null && boMatter.Save() == Status.NoError)
				{
					return boMatter;
				}
			}
			return null;
		}

		/// <summary>
		/// Works inside one storage transaction. It finds the mapping for externalId whose external
		/// class is Matter and whose external id is matterId, deletes the mapped matter and then
		/// the mapping itself. A missing mapping or matter returns NoError with nothing changed,
		/// and a failed matter delete leaves the mapping in place.
		/// </summary>
		public Status DeleteMatter(string externalId, int matterId)
		{
			try
			{
				Context context = JzContext;
				return context.Storage.Transaction(
					() =>
						{
							Status hr = Status.NoError;
							IdMappingCollection mappingCollection = new IdMappingCollection(externalId, context);
							Criteria criteria = new Criteria();
							criteria.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ExternalClassId, ClassIds.Get(typeof(Matter)).ToString()));
							criteria.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ExternalId, matterId.ToString()));
							mappingCollection.Load(criteria);
							IdMapping idMapping = mappingCollection.FirstOrDefault();
							Matter bo = null;
							if(idMapping != null)
							{
								bo = Singleton<MatterCreator>.Instance.Create(idMapping.ObjectId, context);
							}
							if(bo != null)
							{
								hr = BTMatter.DeleteMatter(bo);
								if(hr == Status.NoError)
								{
									hr = idMapping.Delete(); // Delete only the mapping, currentEntity will be deleted on client side
								}
							}
							return hr;
						}, true, true);
				}
			catch(Exception ex)
			{
				throw new FaultException(ex.Message);
			}
		}

		/// <summary>
		/// Same lookup as GetCreatedActor, keyed by the Matter class id and the caller's matterId.
		/// </summary>
		private Matter GetCreatedMatter(ConverterContext	context, int matterId)
		{
			IdMapping idMapping = context.IdMappings.Get(ClassIds.Get(typeof(Matter)).ToString(), matterId.ToString());
			if(idMapping != null)
			{
				return Singleton<MatterCreator>.Instance.Create(idMapping.ObjectId, (Context)context);
			}
			return null;
		}

		/// <summary>
		/// Returns the id of the "published by" classification definition and creates it when it is
		/// absent. The new definition is optional, editable and unique, has French and English
		/// names, and is linked to the actor and matter classes listed so those objects can carry
		/// it. Returns 0 when the save fails, which GetCreatedByItem treats as no definition.
		/// </summary>
		private int GetPublishedByClassificationId(Context context)
		{
			ClassificationDef publishedByClassificationDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.JZPublishedBy, false);
			if(publishedByClassificationDef != null)
				return publishedByClassificationDef.Id;
			publishedByClassificationDef = new ClassificationDef(context);
			publishedByClassificationDef.SystemId = ClassificationSystemIds.JZPublishedBy;
			publishedByClassificationDef.IsObligatory = false;
			publishedByClassificationDef.IsEditable = true;
			publishedByClassificationDef.IsUnique = true;
			publishedByClassificationDef.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("classification_def_name", "Publié par");
			publishedByClassificationDef.Name["en"] = "Published by";
			publishedByClassificationDef.DefLinks.Add(new ClassificationDefLink(context) { ObjectClassId = ClassIds.Get(typeof(MoralActor)) });
			publishedByClassificationDef.DefLinks.Add(new ClassificationDefLink(context) { ObjectClassId = ClassIds.Get(typeof(PhysicalActor)) });
			publishedByClassificationDef.DefLinks.Add(new ClassificationDefLink(context) { ObjectClassId = ClassIds.Get(typeof(Matter)) });
			publishedByClassificationDef.DefLinks.Add(new ClassificationDefLink(context) { ObjectClassId = ClassIds.Get(typeof(CorporateBookMatter)) });
			publishedByClassificationDef.DefLinks.Add(new ClassificationDefLink(context) { ObjectClassId = ClassIds.Get(typeof(DevMatter)) });
			publishedByClassificationDef.DefLinks.Add(new ClassificationDefLink(context) { ObjectClassId = ClassIds.Get(typeof(EmployeeMatter)) });
			publishedByClassificationDef.DefLinks.Add(new ClassificationDefLink(context) { ObjectClassId = ClassIds.Get(typeof(ClientMatter)) });			
			if (publishedByClassificationDef.Save() == Status.NoError)
				return publishedByClassificationDef.Id;
			else
				return 0;
		}

		/// <summary>
		/// Finds or creates the classification item whose code is the session's EntityName in upper
		/// case, under the "published by" definition. Every object imported in sessions with the
		/// same entity name therefore shares one item. Returns null when EntityName is empty, the
		/// definition id is not positive, the save fails or anything throws.
		/// </summary>
		private ClassificationItem GetCreatedByItem(Context context)
		{
			if (!String.IsNullOrEmpty(Info.EntityName))
			{
				try
				{
					// The cache key includes the entity key, so each entity resolves and caches
					// its own definition id.
					int publishedByClassificationID = Singleton<JCCache>.Instance.AddOrGetExisting<int>("ClassificationDef.JZPublishedBy." + context.GetEntityKey(), 6000.0, () => GetPublishedByClassificationId(context));
					if (publishedByClassificationID > 0)
					{
						ClassificationItem classiticationItem = new ClassificationItem(context);
						Criteria criteria	= new Criteria
						{
							new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.ClassificationDefId, publishedByClassificationID),
							new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.Code, Info.EntityName.ToUpper())
						};
						// Codes are compared in upper case, so the entity names abc and ABC map to
						// the same item.
						if (classiticationItem.Load(criteria) != Status.NoError)
						{
							classiticationItem = new ClassificationItem(context);
							classiticationItem.Code = Info.EntityName.ToUpper();
							classiticationItem.Value = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("classification_item_value", Info.EntityName);
							classiticationItem.Definition = BTClassification.GetClassificationDef(context, ClassificationSystemIds.JZPublishedBy, false);
							classiticationItem.IsActive = true;
							classiticationItem.IsSelectable = true;
							if (classiticationItem.Save() == Status.NoError)
								return classiticationItem;
						}
						else
						{
							return classiticationItem;
						}
					}
				}
				catch
				{
					// continue
				}
			}
			return null;
		}

		/// <summary>
		/// Validates the request and resolves the owning object. It prepares the object's storage
		/// folder and a new GUID-based physical file name, then stages a JaltetroDoc in the session
		/// without saving it: a new one, or the existing one named by FileKey. Returns the full
		/// path where the caller must write the file before calling UploadTerminate.
		/// </summary>
		public string UploadStart(UploadedFileInfo	info)
		{
			// A size of zero or less is rejected here, while UploadVDR accepts any size.
			if(String.IsNullOrEmpty(info.ObjectKey) || info.Size <= 0 || String.IsNullOrEmpty(info.FileName))
			{
				throw new FaultException("Invalid parameters");
			}
			
			// Initialize session variables
			Context context = JzContext;
			BusinessObject boRef = LoadObjectFromKey(context, info.ObjectKey);
			if(boRef == null)
			{
				throw new FaultException("Invalid ObjectKey");
			}

			SessionData sessionData = CurrentSessionData;

			// Clears the previous upload's staging first, so a fault below leaves no stale
			// document for UploadTerminate to save.
			sessionData.JaltetroDoc = null;
			sessionData.OldFilePath = "";
			sessionData.Permissions = null;

			// Generate new key
			string			fileKey = Guid.NewGuid().ToString() + Path.GetExtension(info.FileName);

			// Initialize service's file path
			JCJaltetroPathBuilder builder = new JCJaltetroPathBuilder(context);
			sessionData.FilePath = builder.GetBusinessObjectPath(boRef);
                       
			try
			{
				// CreateDirectory does nothing when the folder already exists. Any failure is
				// reported as a base path configuration fault.
				Directory.CreateDirectory(sessionData.FilePath);
			}
			catch
			{
				throw new FaultException("Invalid service configuration : BasePath");
			}
			// The physical file name is the GUID key plus the original extension, so report.pdf is
			// stored as <guid>.pdf inside the object's folder and never overwrites another upload.
			sessionData.FilePath = Path.Combine(sessionData.FilePath, fileKey);

			// Modification
			if(!String.IsNullOrEmpty(info.FileKey))
			{
				sessionData.JaltetroDoc = LoadObjectFromKey(context, info.FileKey) as JaltetroDoc;
				if(sessionData.JaltetroDoc != null)
				{
					// A FileKey may only replace a document already attached to the same object,
					// checked by both class id and object id.
					if(sessionData.JaltetroDoc.ObjectClassId != boRef.ClassId || sessionData.JaltetroDoc.ObjectId != boRef.Id)
					{
						throw new FaultException("Specified FileKey is linked to another object");
					}
					// The replaced file keeps its old name, because the new upload uses a new key.
					// Its path is remembered so UploadTerminate can delete it once the new
					// document is saved.
					sessionData.OldFilePath = Path.Combine(builder.GetBusinessObjectPath(boRef), sessionData.JaltetroDoc.PhysicalKey);
				}
				else
				{
					throw new FaultException("Object not found for specified FileKey");
				}
			}
			// Creation
			else
				sessionData.JaltetroDoc = new JaltetroDoc(context);


			sessionData.JaltetroDoc.JaltetroDocMetaData.ShowTableOfContents = info.ShowTableOfContent;
			sessionData.JaltetroDoc.Name = info.FileName;
			sessionData.JaltetroDoc.Comments = info.Comments;

			sessionData.JaltetroDoc.VirtualType = "WEB";
			sessionData.JaltetroDoc.PhysicalKey = fileKey;
			sessionData.JaltetroDoc.IsVirtual = true;
			
			// Attach file to object
			sessionData.JaltetroDoc.ObjectClassId = boRef.ClassId;
			sessionData.JaltetroDoc.ObjectId = boRef.Id;

			// FileCreation is set only for new documents, so replacing a file keeps the original
			// creation time.
			if(sessionData.JaltetroDoc.IsNew)	
			
				sessionData.JaltetroDoc.FileCreation = info.FileCreation;

			sessionData.JaltetroDoc.FileModification = info.FileModification;
			sessionData.JaltetroDoc.Size = info.Size;

			// Permissions wait in the session until UploadTerminate, which applies them only after
			// the document is saved.
			sessionData.Permissions = info.FilePermissions;

			return sessionData.FilePath;
		}

		/* Upload all gdedoc linked to the VDR specified through the FileKey parameter 
		 * or create a new VDR if FileKey was not set
		 */
		public string UploadVDR(UploadedFileInfo info, bool appendVdrContent = false)
		{
			// Everything below runs inside one storage transaction. The room record is saved, its
			// content is synced against info.VDRContent, files are copied into the object's
			// folder, and permissions are applied to the room and its documents. Returns the
			// room's public key, or an empty string when the body returns early on a failed room
			// save.
			string key = "";
			Context context = JzContext;

			context.Storage.Transaction(() =>
			{
				Status hr = Status.NoError;
				if (String.IsNullOrEmpty(info.ObjectKey) || String.IsNullOrEmpty(info.FileName))
				{
					throw new FaultException("Invalid parameters");
				}

				// Initialize session variables
				BusinessObject boRef = LoadObjectFromKey(context, info.ObjectKey);
				if (boRef == null)
				{
					throw new FaultException("Invalid ObjectKey");
				}

				// Initialize service's file path
				JCJaltetroPathBuilder builder = new JCJaltetroPathBuilder(context);
				string destinationPath = builder.GetBusinessObjectPath(boRef);

				try
				{
					Directory.CreateDirectory(destinationPath);
				}
				catch
				{
					throw new FaultException("Invalid service configuration : BasePath");
				}

				// Modification
				JaltetroDoc vdr = null;
				if (!String.IsNullOrEmpty(info.FileKey))
				{
					vdr = LoadObjectFromKey(context, info.FileKey) as JaltetroDoc;
					if (vdr != null)
					{
						if (vdr.ObjectClassId != boRef.ClassId || vdr.ObjectId != boRef.Id)
						{
							throw new FaultException("Specified FileKey is linked to another object");
						}
					}
					else
					{
						throw new FaultException("Object not found for specified FileKey");
					}
				}
				else
				// Creation
				{
					vdr = new JaltetroDoc(context);
				}

				vdr.Name = info.FileName;
				vdr.VirtualType = "VDR";
				vdr.IsVirtual = true;

				// Attach file to object
				vdr.ObjectClassId = boRef.ClassId;
				vdr.ObjectId = boRef.Id;
				if (vdr.IsNew)
					vdr.FileCreation = info.FileCreation;

				vdr.FileModification = info.FileModification;
				vdr.Size = info.Size;

				// The room must be saved before the sync, so that vdr.Id exists for the VDRId
				// filter and for each document's VDRId.
				hr = vdr.Save();
				if (hr != Status.NoError)
					return hr;

				JaltetroDocCollection docs = new JaltetroDocCollection(context);
				docs.Load(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VDRId, vdr.Id, Criterion.Operators.Equal));
				// Each filesToCopy entry holds the source path, the destination path and the
				// folder-relative name used in error messages. Copies and deletes wait until after
				// docs.Save, so a failing copy can abort before any file is removed.
				List<Tuple<string, string, string>> filesToCopy = new List<Tuple<string, string, string>>();
				List<string> filesToDelete = new List<string>();

				// Synchronize documents in vdr.
				// Create collection from UploadedFileInfo, add, update, remove (including file) if needed. After that, set physical path
				docs.SyncFrom(info.VDRContent, (source, destination) => string.Equals(source.FileName, destination.Name, StringComparison.InvariantCultureIgnoreCase) && ((String.IsNullOrEmpty(source.FolderPath) && destination.Folder == null) || (destination.Folder != null && string.Equals(source.FolderPath, destination.Folder.PathValue, StringComparison.InvariantCultureIgnoreCase))), (source, destination) =>
				{
					// A source and a document match when their names agree ignoring case and
					// either both lack a folder or their folder paths agree ignoring case. This
					// callback copies the source values onto the matched document. The final
					// SyncFrom flag is the inverse of appendVdrContent.
					JaltetroFolder folder = null;
					if (!string.IsNullOrEmpty(source.FolderPath))
					{
						//Folder is included in source vdr fileInfo.
						//Need to get or create folder if path does not already exist.
						folder = BTJaltetroFolder.GetOrCreateFolder(context, source.FolderPath, vdr.ClassId, vdr.Id, true);
					}


					// An existing document keeps its physical key, so an update overwrites the
					// same file on disk; a document without a key gets a GUID plus the source
					// extension.
					if (string.IsNullOrEmpty(destination.PhysicalKey))
					{
						destination.PhysicalKey = Guid.NewGuid().ToString() + Path.GetExtension(source.FileName);
					}
					string destinationFile = Path.Combine(destinationPath, destination.PhysicalKey);

					//Copy properties
					destination.Folder = folder;
					destination.JaltetroDocMetaData.ShowTableOfContents = source.ShowTableOfContent;
					destination.Name = source.FileName;
					destination.VirtualType = "WEB";
					destination.IsVirtual = true;

					// Attach file to object
					destination.ObjectClassId = boRef.ClassId;
					destination.ObjectId = boRef.Id;
					if (destination.IsNew)
						destination.FileCreation = source.FileCreation;

					destination.FileModification = source.FileModification;
					destination.Size = source.Size;
					destination.VDRId = vdr.Id;

					// Classifications sync only when the source carries some. Entries match by
					// equal values, matched items are updated in place, and missing ones are built
					// through get-or-create of both the definition and the item, limited to the
					// JaltetroDoc class.
					if (source.Classifications != null && source.Classifications.Any())
					{
						// Find a reference doc from source archive
						destination.Classifications.SyncFrom(
							// Source classifications
							source.Classifications,
							// Check similarity between 2 classifications
							(sourceClassification, destinationClassification) => sourceClassification.Value.EqualValues(destinationClassification.ClassificationItem.Value),
							// Update our classification with values from the other
							(sourceClassification, destinationClassification) =>
							{
								destinationClassification.ClassificationItem.Value.SetValuesFrom(sourceClassification.Value);
								destinationClassification.ClassificationItem.Save();
							},
							// Create
							sourceClassification =>
							{
								ClassificationDef classiticationItemDef = BTClassification.GetOrCreateClassificationDef(sourceClassification.Definition.Name.Values, new int[] { ClassIds.Get(typeof(JaltetroDoc)) }, context, false);
								classiticationItemDef.Save();

								ClassificationItem classificationItem = BTClassification.GetOrCreateClassificationItem(classiticationItemDef, sourceClassification.Value.Values, context);
								classificationItem.Save();

								return new ClassificationItemLink(context) { ClassificationItem = classificationItem };
							},
							null,
							true);
					}


					// Item3 is the name shown to the user: a FolderPath of a/b and a FileName of
					// x.pdf give a/b/x.pdf, joined with the platform separator.
					filesToCopy.Add(new Tuple<string, string, string>(source.FilePath, destinationFile, !string.IsNullOrEmpty(source.FolderPath) ? Path.Combine(source.FolderPath, source.FileName) : source.FileName));
					// Source files flagged DeleteOnCopy are queued and removed only after every
					// copy has succeeded.
					if (source.DeleteOnCopy)
					{
						filesToDelete.Add(source.FilePath);
					}
				}, source => { return new JaltetroDoc(context); }, destination =>
				{
					// A document dropped from the room queues its physical file for deletion,
					// which happens after the copies.
					string destinationFile = Path.Combine(destinationPath, destination.PhysicalKey);
					filesToDelete.Add(destinationFile);
				}, !appendVdrContent);

				List<string> filesNotFound = new List<string>();
				// Saving the collection persists adds, updates and removals before any file on
				// disk is touched.
				docs.Save();
				
				//Perform all copy
				foreach (Tuple<string, string, string> tuple in filesToCopy)
				{
					try
					{
						// Overwriting is allowed because updated documents reuse their physical
						// key.
						File.Copy(tuple.Item1, tuple.Item2, true);
					}
					catch (Exception ex)
					{
						Log.Error("Unable to copy {0} to {1}: {2}", tuple.Item1, tuple.Item2, ex.Message);
						filesNotFound.Add(tuple.Item3);
					}
					
				}

				//Fail if some files could not be copied, otherwise perform all deletes
				if (filesNotFound.Count > 0)
				{
					// Throwing inside the transaction body lists every file that failed to copy,
					// one per line. It stops before any deletion or permission change.
					throw new Exception(string.Format(FileSharing.Client.FileSharingStrings.ErrFileNotFound, string.Join(System.Environment.NewLine, filesNotFound)));
				}

				foreach(string filePath in filesToDelete)
				{
					try
					{
						// Delete failures are ignored, so a leftover file does not fail the
						// upload.
						File.Delete(filePath);
					}
					catch
					{
					}
				}

				key = GetPublishedKey(vdr);
				// The room is shared with notification to all users, and its documents get the
				// same rules without notification. appendVdrContent makes ApplyPermission leave
				// the current login out of the notifications.
				ApplyPermission(vdr, key, info.FilePermissions, CurrentSessionData, true, true, info.ExpirationDate, info.Comments, appendVdrContent);

				foreach(JaltetroDoc doc in docs)
				{
					// Apply the same permissions to the VDR content, without notification
					ApplyPermission(doc, null, info.FilePermissions, CurrentSessionData, false, false, info.ExpirationDate, info.Comments, appendVdrContent);
				}

				return hr;
			}, true, true);

			return key;
		}

		// returns doc key
		public string UploadTerminate(uint	CRC)
		{
			// Finishes the upload staged by UploadStart. It checks the written file's CRC-32,
			// saves the document, applies the staged permissions with notification to all users,
			// and removes the replaced file. On a CRC mismatch or a failed save, the new file is
			// deleted and a fault is raised.
			SessionData	sessionData = CurrentSessionData;
			if(sessionData.JaltetroDoc == null)
				throw new FaultException("Upload not started");
			
			JaltetroDoc doc = sessionData.JaltetroDoc;
			// The staged document is taken out of the session before any check, so it cannot be
			// finalized twice. After any failure the client must restart with UploadStart.
			sessionData.JaltetroDoc = null;

			if(CRC != Crc32.ComputeFromFile(sessionData.FilePath))
			{
				try
				{
					File.Delete(sessionData.FilePath);
				}
				catch
				{
				}
				throw new FaultException("CRC Check Error");
			}

			if(doc.Save() == Status.NoError)
			{
				string docKey = GetPublishedKey(doc);
				ApplyPermission(doc, docKey, sessionData.Permissions, sessionData, true, true);		
				// The old file is deleted only after the new document is saved and its permissions
				// are applied.
				if(!String.IsNullOrEmpty(sessionData.OldFilePath))
				{
					try
					{
						File.Delete(sessionData.OldFilePath);
					}
					catch
					{
					}
				}

				return docKey;
			}
			else
			{
				try
				{
					File.Delete(sessionData.FilePath);
				}
				catch
				{
				}
				throw new FaultException("Saving error");
			}
		}
		
		/// <summary>
		/// Reapplies a published file's permissions when both keys resolve and the document's
		/// ObjectId equals the object's Id. Only users whose notification setting changed are
		/// notified. Returns false when those checks fail.
		/// </summary>
		public bool ModifyAllowedUsers(PublishedFile publishedFile)
		{
			Context context = JzContext;

			JaltetroDoc doc = LoadObjectFromKey(context, publishedFile.RemoteFileKey) as JaltetroDoc;
			BusinessObject bo = LoadObjectFromKey(context, publishedFile.RemoteBOKey);

			if(bo != null && doc != null && doc.ObjectId == bo.Id)
			{
				SessionData sessionData = CurrentSessionData;
				return ApplyPermission(doc, publishedFile, sessionData, true, false);
			}

			return false;
		}

		/// <summary>
		/// Returns true without changes when the keys fail the checks. Otherwise it returns whether
		/// the transaction ended with NoError.
		/// </summary>
		public bool DeleteRemoteFile(string boKey, string fileKey)
		{
			bool hr = true;
			Context context = JzContext;

			JaltetroDoc doc = LoadObjectFromKey(context, fileKey) as JaltetroDoc;
			BusinessObject bo = LoadObjectFromKey(context, boKey);

			if(bo != null && doc != null && doc.ObjectId == bo.Id)
			{
				hr = context.Storage.Transaction(
					() =>
					{
						// In one transaction this body clears the document's permissions, deletes
						// the record and its physical file, and for a room does the same for every
						// content document.
						JCJaltetroPathBuilder pathBuilder = new JCJaltetroPathBuilder(context);						

						// clear permissions
						if(!ApplyPermission(doc, fileKey, new List<FilePermission>(), CurrentSessionData, true))
						{
							return Status.Error;
						}

						Status status = doc.Delete();
						if(status != Status.NoError)
						{
							return status;
						}
						
						// The file is removed only after the record delete succeeds. A file that
						// cannot be deleted makes the body return FileSystemIssue.
						if(!string.IsNullOrEmpty(doc.PhysicalKey))
						{
							string destinationPath = Path.Combine(pathBuilder.GetBusinessObjectPath(bo), doc.PhysicalKey);
							if(File.Exists(destinationPath))
							{
								try
								{
									File.Delete(destinationPath);
								}
								catch
								{
									return Status.FileSystemIssue;
								}
							}
						}
						
						// Room content is found by VDRId after the room record itself has been
						// deleted.
						if(doc.VirtualType == "VDR")
						{
							JaltetroDocCollection docs = new JaltetroDocCollection(context);
							docs.Load(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VDRId, doc.Id, Criterion.Operators.Equal));
							// Each content document is stripped of permissions through the
							// PublishedFile overload with null, which applies an empty list
							// without notification. It is then deleted along with its file, and
							// the first failure returns its status.
							foreach(JaltetroDoc vdrContent in docs)
							{
								// clear permissions
								ApplyPermission(vdrContent, null, CurrentSessionData, false);

								status = vdrContent.Delete();
								if(status != Status.NoError)
								{
									return status;
								}

								if(!string.IsNullOrEmpty(vdrContent.PhysicalKey))
								{
									string destinationPath = Path.Combine(pathBuilder.GetBusinessObjectPath(bo), vdrContent.PhysicalKey);
									if(File.Exists(destinationPath))
									{
										//Delete file from server
										try
										{
											File.Delete(destinationPath);
										}
										catch
										{
											return Status.FileSystemIssue;
										}
									}
								}
							}
						}

						return Status.NoError;
					}, false, false) == Status.NoError;
			}
			return hr;
		}

		/// <summary>
		/// Routes a PublishedFile to the main overload with its key, permissions, expiration and
		/// comments. A null PublishedFile applies an empty permission list, which removes every
		/// permission from the document.
		/// </summary>
		private bool ApplyPermission(JaltetroDoc doc, PublishedFile publishedFile, SessionData sessionData, bool notify, bool notifyAllUser = false)
		{
			if(publishedFile != null)
				return ApplyPermission(doc, publishedFile.RemoteFileKey, publishedFile.Permissions, sessionData, notify, notifyAllUser, publishedFile.ExpirationDate, publishedFile.Comments);
			else
				return ApplyPermission(doc, null, new List<FilePermission>(), sessionData, notify, notifyAllUser);
		}


		/// <summary>
		/// Brings stored permissions in line with the requested list. The owner object gets Read
		/// for every requested user, plus every user with a direct permission on another top-level
		/// document of that object. The document gets one permission per requested user, Full when
		/// CanEditVdr is set and Read otherwise, and room content gets Read for the same users.
		/// Users left without any document permission are unregistered from the entity, current
		/// holders are granted access, and notifications are sent when asked. Returns false when
		/// the owner object is not found.
		/// </summary>
		private bool ApplyPermission(JaltetroDoc doc, string fileKey, IEnumerable<FilePermission> permissions, SessionData sessionData, bool notify, bool notifyAllUser = false, DateTime? expirationDate = null, string comments = null, bool appendVdrContent = false)
		{
			JCJaltetroPathBuilder builder = new JCJaltetroPathBuilder(doc.Context);
			BusinessObject bo = builder.GetBusinessObject(doc.ObjectClassId, doc.ObjectId);
			HashSet<int> excludedNotifyIds = new HashSet<int>();
			// When content is appended to a room, the uploader is not notified about their own
			// change.
			if (appendVdrContent)
			{
				excludedNotifyIds.Add(doc.Context.CurrentLoginId);
			}
			HashSet<int> removedLoginIds = new HashSet<int>();
			HashSet<int> possibleUserIdsToNotify = new HashSet<int>();
			if (bo != null)
			{
				List<BusinessObject> bosToSave = new List<BusinessObject>();
				bosToSave.Add(doc);
				bosToSave.Add(bo);
				HashSet<int> permissionsToKeep = new HashSet<int>();
				List<Tuple<int, FilePermission>> ruleInfos = new List<Tuple<int, FilePermission>>();
				foreach (FilePermission permission in permissions)
				{
					// Permissions whose login key does not resolve are dropped here, so the sync
					// below removes access for those users.
					if (permission.PublishedLoginRef != null)
					{
						BusinessObject bo2 = LoadObjectFromKey(doc.Context, permission.PublishedLoginRef.LoginKey);
						if (bo2 != null)
						{
							ruleInfos.Add(new Tuple<int, FilePermission>(bo2.Id, permission));
							permissionsToKeep.Add(bo2.Id);
						}
					}
				}


				//Propagation to all files on the same folder
				JaltetroDocCollection docsInSameFolder = new JaltetroDocCollection(doc.Context);
				// Selects the other top-level documents of the same owner object: not room content
				// (VDRId is null), and only of the WEB, WEBSHARED or VDR types. Users with a
				// direct permission on any of them keep their Read access on the owner object.
				Criteria criteriaSameFolder = new Criteria();
				criteriaSameFolder.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectClassId, bo.ClassId, Criterion.Operators.Equal));
				criteriaSameFolder.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectId, bo.Id, Criterion.Operators.Equal));
				criteriaSameFolder.Add(new Criterion(JaltetroEntity.JaltetroDoc, StandardAttributes.Id, doc.Id, Criterion.Operators.Different));
				criteriaSameFolder.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VDRId, null, Criterion.Operators.IsNull));
				criteriaSameFolder.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VirtualType, new string[] { "WEB", "WEBSHARED", "VDR" }, Criterion.Operators.In));
				docsInSameFolder.Load(criteriaSameFolder);
				if (docsInSameFolder.Count > 0)
				{
					//Get direct permissions on those files
					DataPermissionCollection directPermissions = new DataPermissionCollection(doc.Context);
					Criteria criteriaSameFolderPerm = new Criteria();
					criteriaSameFolderPerm.Add(new Criterion(CoreLoginEntity.DataPermission, DataPermissionAttributes.ObjectClassId, ClassIds.Get(typeof(JaltetroDoc)), Criterion.Operators.Equal));
					criteriaSameFolderPerm.Add(new Criterion(CoreLoginEntity.DataPermission, DataPermissionAttributes.ObjectId, docsInSameFolder.Select(x => x.Id).ToArray(), Criterion.Operators.In));
					directPermissions.Load(criteriaSameFolderPerm);
					//Add users that had direct permission, so we keep their permission
					permissionsToKeep.AddRange(directPermissions.Select(x => x.UserLoginId));
				}

				// First remove existing BO permissions
				bo.Permissions.SyncFrom(
					permissionsToKeep,
					(matterPermission, dataPermission) => matterPermission == dataPermission.UserLoginId,
					(matterPermission, dataPermission) =>
					{
						// A matched or new owner permission is reset to Read on the owner object.
						// An owner permission whose user is not kept is removed, and its login id
						// is collected for the account check below.
						dataPermission.Access = DataPermissionAccess.Read;
						dataPermission.ObjectId = bo.Id;
						dataPermission.ObjectClassId = bo.ClassId;
					},
					matterPermission => new DataPermission(doc.Context) { UserLoginId = matterPermission },
					dataPermission => { removedLoginIds.Add(dataPermission.UserLoginId); },
					true);

				// Create all DataPermisssions from client data
				doc.Permissions.SyncFrom(
					// User logins
                    ruleInfos,
					// Compare items => userLogin
					(filePermission, dataPermission) => filePermission.Item1 == dataPermission.UserLoginId,
					// Update items
					(filePermission, dataPermission) =>
					{
						// Notification choices per user: a rule with Notification off excludes
						// that user from every notification. A rule whose notification flag
						// changed makes the user a candidate when notifyAllUser is false.
						if(!filePermission.Item2.Notification)
						{
							excludedNotifyIds.Add(filePermission.Item1);
						}
						else if(filePermission.Item2.NotificationHasChanged)
						{
							possibleUserIdsToNotify.Add(filePermission.Item1);
						}
						// A rule with CanEditVdr set gives Full access; any other rule gives Read.
						dataPermission.Access = filePermission.Item2.CanEditVdr ? DataPermissionAccess.Full : DataPermissionAccess.Read;
						dataPermission.ObjectId = doc.Id;
						dataPermission.ObjectClassId = doc.ClassId;
						//Notify only for VDR
						if (doc.VirtualType.Equals("VDR"))
						{
							// The notification preference is stored only on room permissions,
							// where NotifyVDRChanges reads it.
							dataPermission.NotifyUserOnVDRChanges = filePermission.Item2.Notification;
						}
					},
					// Create items
					filePermission =>  new DataPermission(doc.Context) { UserLoginId = filePermission.Item1 },
					// Delete items
					dataPermission => { removedLoginIds.Add(dataPermission.UserLoginId); },
					true);

				// Create all DataPermisssions from client data for each gdedoc of the VDR
				if (doc.VirtualType == "VDR")
				{
					JaltetroDocCollection docs = new JaltetroDocCollection(doc.Context);
					docs.Load(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VDRId, doc.Id, Criterion.Operators.Equal));
					// Room content joins the save list, so its permissions are saved in the same
					// transaction as the room's.
					bosToSave.AddRange(docs);

					foreach (JaltetroDoc vdrContent in docs)
					{
						vdrContent.Permissions.SyncFrom(
							// User logins
							ruleInfos,
							// Compare items => userId
							(filePermission, dataPermission) => filePermission.Item1 == dataPermission.UserLoginId,
							// Update items
							(filePermission, dataPermission) =>
							{
								// Content documents always get Read, even for users who hold Full
								// on the room.
								dataPermission.Access = DataPermissionAccess.Read;
								dataPermission.ObjectId = vdrContent.Id;
								dataPermission.ObjectClassId = vdrContent.ClassId;
							},
							// Create items
							filePermission => new DataPermission(doc.Context) { UserLoginId = filePermission.Item1 },
							// Delete items
							dataPermission => { removedLoginIds.Add(dataPermission.UserLoginId); },
							true);
					}
				}
	
				// Saves each object's permission collection in order and stops at the first
				// failing status. The result decides whether notifications are sent and what the
				// method returns.
				Status result = doc.Context.Storage.Transaction(
					() =>
						{
							Status hr = Status.NoError;
							foreach (BusinessObject boToSave in bosToSave)
							{
								hr = boToSave.Permissions.Save();
								if (hr != Status.NoError)
								{
									return hr;
								}
							}
							return hr;
						}, true, false);

				// Removed users
				if (removedLoginIds.Any())
				{
					DataPermissionCollection allPermsInDB = new DataPermissionCollection(doc.Context);
					foreach (int removedLoginId in removedLoginIds)
					{
						Criteria criteriaPerms = new Criteria();
						criteriaPerms.Add(new Criterion(CoreLoginEntity.DataPermission, DataPermissionAttributes.UserLoginId, removedLoginId));
						criteriaPerms.Add(new Criterion(CoreLoginEntity.DataPermission, DataPermissionAttributes.ObjectClassId, ClassIds.Get(typeof(JaltetroDoc)), Criterion.Operators.Equal));
						// Counts the user's remaining permissions on any JaltetroDoc in the
						// database. Zero means this change removed their last shared file, so
						// their entity account is unregistered.
						long permsMatchingThisUserOnAnyFile = allPermsInDB.QueryCount(criteriaPerms);
						if (permsMatchingThisUserOnAnyFile == 0)
						{
							UserLogin ul = Singleton<UserLoginCreator>.Instance.Create(removedLoginId, doc.Context);
							if (ul != null)
							{
								DisableLoginOnEntities(ul);
							}
						}
					}
				}

				// Every user who still holds a permission on the document is granted entity
				// access.
				List<int> userIdsWithAccess = doc.Permissions.Select(x => x.UserLoginId).ToList();
				if (userIdsWithAccess != null && userIdsWithAccess.Count > 0)
				{
					GrantAccess(userIdsWithAccess.ToArray(), doc.Context, sessionData);
				}

				if (notify)
				{
					// With notifyAllUser, every current holder of the document is notified;
					// otherwise only users whose notification flag changed. For example, holders
					// 4, 7 and 9 with notifyAllUser, where 7 has Notification off, means 4 and 9
					// get invitations.
					List<int> userIdsToNotify = notifyAllUser ? doc.Permissions.Select(x => x.UserLoginId).ToList() : possibleUserIdsToNotify.ToList();

					// Remove some notified user
					if (excludedNotifyIds.Any())
					{
						foreach (int id in excludedNotifyIds)
						{
							userIdsToNotify.Remove(id);
						}
					}

					if(result == Status.NoError && userIdsToNotify.Any())
					{
						// Explicit comments take precedence over the document's stored comments.
						string comment = !string.IsNullOrEmpty(comments)? comments: doc.Comments;
						SendNotifications(GetDocUrl(doc), userIdsToNotify.ToArray(), doc.Context, sessionData, expirationDate, comment);
					}
				}

				return result == Status.NoError;
			}
			return false;
		}

		/// <summary>
		/// Invites every user whose room permission asks for change notifications, except the
		/// current user. The sender name is the main entity's info bureau display name, or its
		/// entity key when there is no bureau. Every exception is caught, so a notification failure
		/// never reaches the caller.
		/// </summary>
		public void NotifyVDRChanges(JaltetroDoc vdr)
		{
			try
			{
				UserLogin userLogin = vdr.Context.GetCurrentUserLogin();
				int userLoginId = userLogin != null ? userLogin.Id : 0;

				int[] userIdsToNotify = vdr.Permissions.Where(x => x.NotifyUserOnVDRChanges && !x.UserLoginId.Equals(userLoginId)).Select(x => x.UserLoginId).ToArray();
				string documentUrl = GetDocUrl(vdr);
				Context multiDbContext = BTEntity.GetMainEntityContextFromJurisZone(vdr.Context);
				InfoBureau infoBureau = multiDbContext?.GetCurrentInfoBureau();
				string entityDisplayName = infoBureau != null ? infoBureau.ActorRef.DisplayName : multiDbContext.GetEntityKey();
				foreach(int userId in userIdsToNotify)
				{
					UserLogin userLoginToNotify = Singleton<UserLoginCreator>.Instance.Create(userId, vdr.Context);
					if(userLoginToNotify != null)
					{
						BTEntity.InviteSomeone(userLoginToNotify.ActorId, userLoginToNotify.UserName, documentUrl, null, vdr.Context, MultiDBContext, entityDisplayName, false, null);
					}
				}
			}
			catch
			{

			}
		}

		/// <summary>
		/// Builds a link to the owner object's documents page with this document preselected. %5B
		/// and %5D are URL-encoded square brackets, giving defaultSelectedIds=[id]. Falls back to
		/// DocumentUrl when the context has no AppEnvironment.
		/// </summary>
		private string GetDocUrl(JaltetroDoc doc)
		{
			Context jzContext = doc.Context;
			AppEnvironment jzEnvironment = jzContext.GetAppEnvironment();
			if(jzEnvironment != null)
			{
				return string.Format("{0}/app/#/entity/{1}/popup/{2}/matters/{3}/documents?defaultSelectedIds=%5B{4}%5D", jzEnvironment.AppRootUrl, jzContext.GetEntityKey(), NameGenerator.Generate("{d,9}", true), doc.ObjectId, doc.Id);
			}
			else
				return DocumentUrl;
		}

		/// <summary>
		/// Invites each user through BTEntity.InviteSomeone with the document link, comments and
		/// expiration, passing the session's EntityName. The loop ends at the first id whose login
		/// cannot be loaded.
		/// </summary>
		private void SendNotifications(string documentUrl, int[] userIds, Context context, SessionData sessionData, DateTime? expirationDate, string comments)
		{
			foreach(int userId in userIds)
			{
				UserLogin toLogin = Singleton<UserLoginCreator>.Instance.Create(userId, context);
				if(toLogin == null)
					break;
				BTEntity.InviteSomeone(toLogin.ActorId, toLogin.UserName, documentUrl, comments, context, MultiDBContext, sessionData.Info.EntityName.CastTo<string>(), false, expirationDate);
			}
		}

		/// <summary>
		/// Grants each login access to this entity in the multi-entities database, by user name.
		/// The loop ends at the first missing login or failed grant, and later ids are left
		/// untouched.
		/// </summary>
		private void GrantAccess(int[] userIds, Context context, SessionData sessionData)
		{
			foreach(int userId in userIds)
			{
				UserLogin toLogin = Singleton<UserLoginCreator>.Instance.Create(userId, context);
				if(toLogin == null)
					break;
				Status status = BTEntity.GrantAccess(context.GetEntityKey(), toLogin.UserName, context, MultiDBContext);
				if(status != Status.NoError)
					break;
			}
		}
		
		/// <summary>
		/// The publishing role is the minute-book role, which CreateLogin attaches to every new
		/// login.
		/// </summary>
		private Role GetPublishingRole(Context context)
		{
			return GetMinuteBookRole(context);
		}

		/// <summary>
		/// Loads the role by its system id. On first use it creates the role with a fixed set of
		/// feature permissions, Read on matters and documents, and Full view on actors. It then
		/// saves the role, prunes hidden features except the six kept ids, and saves again. An
		/// existing role without feature -212 gets it added. Matter-type permissions are synced on
		/// every call, including each InitSession.
		/// </summary>
		private Role GetMinuteBookRole(Context context)
		{
			Role publishedRole = BTRole.GetBySystemId(RoleSystemId.VirutalMinuteBookUsers, context);
			if(publishedRole == null)
			{			
				publishedRole = BTRole.CreateNew("JurisZone", context);
				publishedRole.SystemId = RoleSystemId.VirutalMinuteBookUsers;
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -153, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -805, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -717, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -706, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -708, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -707, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -703, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -727, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -711, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -705, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -704, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -710, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -709, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -714, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -713, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -726, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -724, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -1201, 3,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -1201, 2,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -1201, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -1201, 4,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -909, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -752, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -212, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -1210, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, typeof(Matter), PermissionActionIds.View,																FeaturePermissionAccess.Read);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, typeof(JaltetroDoc),  PermissionActionIds.View,																FeaturePermissionAccess.Read);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, typeof(JaltetroDoc),  PermissionActionIds.Add,															FeaturePermissionAccess.Read);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, typeof(JaltetroDoc),  PermissionActionIds.Modify,															FeaturePermissionAccess.Read);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, typeof(JaltetroDoc),  PermissionActionIds.Delete,															FeaturePermissionAccess.Read);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, typeof(Actor),   PermissionActionIds.View,																FeaturePermissionAccess.Full);
				if(publishedRole.Save() != Status.NoError)
					throw new FaultException("Could not create user role");

				// Remove all hidden features
				{
					// Hidden feature ids are collected here. The ToList below copies the matching
					// permissions so they can be removed from the collection while looping.
					IEnumerable<int> featurePermDefsIds = Singleton<PermissionManager>.Instance.GetHiddenFeatureDefinitions(context).Select(x => x.FeatureId);
					int[] hiddenToKeeps = new[] { -729, -730, -731, -733, -734, -740 };
					foreach(var item in publishedRole.Permissions.Where(x => featurePermDefsIds.Contains(x.FeatureId) && !hiddenToKeeps.Contains(x.FeatureId)).ToList())
					{
						publishedRole.Permissions.Remove(item);
					}
				}

				publishedRole.Save();
				BTRole.ForceRefreshSystemId(RoleSystemId.VirutalMinuteBookUsers, context);
			}
			else
			{
				bool found = publishedRole.Permissions.Any(x => x.FeatureId == -212);
				if(!found)
				{
					Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -212, 1,		FeaturePermissionAccess.Full);
					publishedRole.Save();
					BTRole.ForceRefreshSystemId(RoleSystemId.VirutalMinuteBookUsers, context);
				}
			}

			BTRole.SynchMatterTypesPermissions(publishedRole, context);
				
			return publishedRole;
		}

		/// <summary>
		/// Uses the same system id as the minute-book role, so when that role exists it is returned
		/// unchanged. A smaller role is built only when none exists.
		/// </summary>
		private Role GetBenchmarkRole(Context context)
		{
			Role publishedRole = BTRole.GetBySystemId(RoleSystemId.VirutalMinuteBookUsers, context);
			if(publishedRole == null)
			{
				publishedRole = BTRole.CreateNew("BenchmarkZone", context);
				publishedRole.SystemId = RoleSystemId.VirutalMinuteBookUsers;
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -153, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -809, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -717, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, -709, 1,		FeaturePermissionAccess.Full);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, typeof(Actor), PermissionActionIds.View,																FeaturePermissionAccess.Read);
				Singleton<PermissionManager>.Instance.AddFeaturePermission(publishedRole, typeof(Matter), PermissionActionIds.View,																FeaturePermissionAccess.Read);
				if(publishedRole.Save() != Status.NoError)
					throw new FaultException("Could not create user role");
				BTRole.ForceRefreshSystemId(RoleSystemId.VirutalMinuteBookUsers, context);
			}
			return publishedRole;
		}

		/// <summary>
		/// Returns the stable public key for an object: the ExternalId of its IdMapping under
		/// c_MappingSystem, matched by class and id. The first call creates the mapping with a new
		/// GUID, and later calls return the same key. A failed save raises a fault.
		/// </summary>
		private string GetPublishedKey(BusinessObject bo)
		{
			IdMapping map = new IdMapping(bo.Context);
			Criteria crit = new Criteria();
			crit.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ExternalName, c_MappingSystem));
			crit.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ExternalClassId, bo.ClassId.ToString()));
			crit.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ObjectClassId, bo.ClassId));
			crit.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ObjectId, bo.Id));
			if(map.Load(crit) != Status.NoError)
			{
				map = new IdMapping(bo.Context);
				map.ExternalName = c_MappingSystem;
				map.ExternalClassId = bo.ClassId.ToString();
				map.ObjectClassId = bo.ClassId;
				map.ObjectId = bo.Id;
				map.ExternalId = Guid.NewGuid().ToString();

				if(map.Save() != Status.NoError)
				{
					throw new FaultException("Error While Saving PublishedKey");
				}
			}

			return map.ExternalId;
		}

		/// <summary>
		/// The lookup goes through JCCache under a key computed from the IdMapping type, the public
		/// key and the context, with a lifetime of 120, so repeated checks of one key reuse the
		/// first load.
		/// </summary>
		public static BusinessObject LoadObjectFromKey(Context context, string key)
		{
			string keyCache = OBVATO.Utilities.Singleton<JCCache>.Instance.ComputeKey(typeof(IdMapping), key, context);
			return Singleton<JCCache>.Instance.AddOrGetExisting<BusinessObject>(keyCache, 120.0, () => DoLoadObjectFromKey(context, key));
		}
		
		/// <summary>
		/// Finds the mapping by key ignoring case and loads the object through the creator for its
		/// mapped class: the actor classes, the matter classes listed, UserLogin or JaltetroDoc.
		/// Any other class, or no mapping, returns null.
		/// </summary>
		public static BusinessObject DoLoadObjectFromKey(Context context, string key)
		{
			IdMapping map = new IdMapping(context);
			Criteria crit = new Criteria();
			crit.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ExternalName, c_MappingSystem));
			crit.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ExternalId, key, Criterion.Operators.EqualNoCase));

			if(map.Load(crit) == Status.NoError)
			{
				if(map.ObjectClassId == ClassIds.Get(typeof(PhysicalActor)) || map.ObjectClassId == ClassIds.Get(typeof(MoralActor)) || map.ObjectClassId == ClassIds.Get(typeof(Actor)))
					return Singleton<ActorCreator>.Instance.Create(map.ObjectId, context);
				else if(map.ObjectClassId == ClassIds.Get(typeof(Matter)) || map.ObjectClassId == ClassIds.Get(typeof(CorporateBookMatter)) || map.ObjectClassId == ClassIds.Get(typeof(DevMatter)) || map.ObjectClassId == ClassIds.Get(typeof(ClientMatter)))
					return Singleton<MatterCreator>.Instance.Create(map.ObjectId, context);
				else if(map.ObjectClassId == ClassIds.Get(typeof(UserLogin)))
					return Singleton<UserLoginCreator>.Instance.Create(map.ObjectId, context);
				else if(map.ObjectClassId == ClassIds.Get(typeof(JaltetroDoc)))
					return Singleton<JaltetroDocCreator>.Instance.Create(map.ObjectId, context);
			}

			return null;
		}

		private Context MultiDBContext
		{
			get
			{
				// The cache key contains no entity key, so every instance reads the same cached
				// context until it expires.
				return Singleton<JCCache>.Instance.AddOrGetExisting<Context>("multidbcontext", c_ContextCacheExpiration, () => CreateMultiDBContext());
			}
		}

		private Context GetContext(string sessionKey)
		{
			return JzContext;
		}

		/// <summary>
		/// Stores session data under the session key only when no entry exists yet; an existing
		/// entry is kept as it is.
		/// </summary>
		private void SetSessionData(string sessionKey, SessionInfo sessionInfo)
		{
			Singleton<JCCache>.Instance.AddOrGetExisting<SessionData>(SessionDataCacheKey(sessionKey), c_SessionDataCacheExpiration, () =>
			{
				return
				new SessionData
				{
					Info = sessionInfo
				};
			});
		}

		private SessionData GetSessionData(string sessionKey)
		{
			// On a cache miss the factory returns null.
			return Singleton<JCCache>.Instance.AddOrGetExisting<SessionData>(SessionDataCacheKey(sessionKey), c_SessionDataCacheExpiration, () =>
			{
				return null;
			});
		}
		private string SessionDataCacheKey(string sessionKey)
		{
			// For a session key abc this gives FileSharingSessionData_abc.
			return "FileSharingSessionData_" + sessionKey;
		}

		private string ContextCacheKey(string sessionKey)
		{
			return "FileSharingEntityContext_" + sessionKey;
		}
		
		private Context	JzContext { get; set; }

		public string RedirectUrl { get; set; }
		public string DocumentUrl { get; set; }

		/// <summary>
		/// External id handed to the Importer; the id mappings that GetCreatedActor and
		/// GetCreatedMatter read come from imports run under it.
		/// </summary>
		private string GetExternalId()
		{
			return "OBVATO.FileSharing.Service";
		}
		
		private Logger Log
		{
			get
			{
				if(m_logger == null)
					m_logger = Logger.GetLogger("FileSharingWeb");
				return m_logger;
			}
		}
	}
}
