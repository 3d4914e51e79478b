/*
 * Turns a JSON request to open a matter into stored business objects. The ExternalData overloads
 * deserialize the text into a MatterPoco and pass it to FillMatter. FillMatter copies matter
 * fields, then synchronizes intervenors, classifications and custom metadata inside a storage
 * transaction before saving. Each intervenor goes through SynchIntervenor, which resolves its
 * role, finds or builds the actor in SynchActor and links representatives; SynchActor calls itself
 * again for contacts and a company. Objects from the external application are matched back through
 * BTIdMapping by application name plus unique identifier, and newly stored objects record that
 * pair. Missing classification items, id-number descriptors and contact roles are created on the
 * fly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Core.Filter;

using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

using OBVATO.Classes;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OBVATO.ImportExport.Poco
{
    public static class BTPoco
    {
        #region Properties

		/// <summary>
		/// Filled lazily by the Log property on first access and then shared by every method of the
		/// class.
		/// </summary>
		private static Logger m_logger;
        private static Logger Log
        {
            get
            {
                // Asks for a logger under the class name only when none is cached; each later
                // access returns the same instance.
                if (m_logger == null)
                    m_logger = Logger.GetLogger(nameof(BTPoco));

                return m_logger;
            }
        }

        #endregion Properties

        #region Methodes

        /// <summary>
        /// Récupère les données d'une demande d'ouverture du prodiguer.
        /// </summary>
        /// <param name="externalData"></param>
        /// <param name="matter"></param>
        /// <returns></returns>
        public static Status FillMatter(ExternalData externalData, Matter matter)
        {
            // Both arguments are checked without throwing. A null in either is logged and reported
            // as Error_Invalid_Argument instead of raising an exception.
            if (!Preconditions.Create()
                              .Requires(matter != null, "matter must be not null")
                              .Requires(externalData != null, "matterData must be not null")
                              .CheckNoThrowException())
            {
                Log.Error("Invalid arguments in FillMatter(ExternalData externalData, Matter matter)");
                return Status.Error_Invalid_Argument;
            }

            var status = Status.Success;
            // Any exception, whether from deserialization or from the overload below and its
            // transaction, is caught and mapped to Error_Invalid_Argument. A malformed payload and
            // a failure while filling therefore return the same status.
            try
            {
                // Json.NET returns null for a payload such as the JSON literal null, which is
                // handled just below. Text that is not valid JSON throws instead and ends in the
                // catch.
                var matterPoco = JsonConvert.DeserializeObject<MatterPoco>(externalData.Data);
                if (matterPoco == null)
                {
                    Log.Error("External data in not valid.");
                    return Status.Error_Invalid_Argument;
                }

                // Does all the work. Its status is passed back unchanged, whether success or
                // failure.
                status = FillMatter(matter, matterPoco);
            }
            catch(Exception)
            {
                status = Status.Error_Invalid_Argument;
            }

            return status;
        }

        /// <summary>
        /// Le dossier décrit par <paramref name="matterData" /> est implémenté à l'aide de la variable
        /// <paramref name="matter" />.
        /// </summary>
        /// <param name="matter"></param>
        /// <param name="matterData"></param>
        /// <returns></returns>
        public static Status FillMatter(Matter matter, MatterPoco matterData)
        {
            if (!Preconditions.Create()
                              .Requires(matter != null, "matter must be not null")
                              .Requires(matterData != null, "matterData must be not null")
                              .CheckNoThrowException())
            {
                Log.Error("Invalid arguments in FillMatter(Matter matter, MatterPoco matterData)");
                return Status.Error_Invalid_Argument;
            }

            // Every write below runs in the delegate given to the storage transaction. The status
            // the delegate returns becomes this method's result.
            return matter.Context.Storage.Transaction(delegate
            {
                #region Notes

                // Scalar fields are overwritten only when the incoming value is present, so a
                // partial payload keeps the stored description, number and dates. For example,
                // Number "  " leaves the current number as it is.
                if (!string.IsNullOrWhiteSpace(matterData.Description))
                {
                    matter.Description = matterData.Description;
                }

                if (!string.IsNullOrWhiteSpace(matterData.Number))
                {
                    matter.Number = matterData.Number;
                }

                if (matterData.Start.HasValue)
                {
                    matter.Start = matterData.Start;
                }

                if (matterData.End.HasValue)
                {
                    matter.End = matterData.End;
                }

                // Notes are always appended and never compared with existing ones, so sending the
                // same note text in two imports stores it twice.
                if (matterData.Notes != null)
                {
                    foreach (var noteData in matterData.Notes)
                    {
                        matter.Notes.Add(new Note(matter.Context)
                        {
                            Value = noteData
                        });
                    }
                }

                #endregion Notes

                // Holds the status of the last intervenor step. It is replaced by the matter save
                // further down, so only a failing intervenor changes the outcome.
                Status status = Status.Success;

                #region Intervenor

                if (matterData.Intervenors != null)
                {
                    // Null entries are skipped. The first intervenor that does not return Success
                    // ends the delegate with its status, before the matter is saved or its
                    // identifier mapped.
                    foreach (var intervenorData in matterData.Intervenors.Where(x => x != null))
                    {
                        status = SynchIntervenor(matter, intervenorData, matterData.ApplicationName);
                        if (status != Status.Success)
                        {
                            return status;
                        }
                    }
                }

                #endregion Intervenor


                #region Classifications

                if (matterData.Classifications != null)
                {
                    // The status of each classification is ignored. An unknown classification or
                    // item is logged inside SynchClassification and the import continues.
                    foreach (var classification in matterData.Classifications.Where(x => x != null))
                    {
                        SynchClassification(matter.Classifications, classification, matter.Context);
                    }
                }

                #endregion Classifications

                #region MetaData

                if(matterData.CustomMetaDataValues != null)
                {
                    // Custom key/value metadata is merged by key: incoming keys replace stored
                    // entries with the same key, and other stored keys are kept.
                    var metaData = matter.MetaDataCollection.GetMetaData<CustomMatterMetaData>();
                    // With no stored metadata of this kind yet, the incoming list is attached as
                    // received, including any repeated keys.
                    if (metaData == null)
                    {
                        //Add new metaData
                        metaData = new MetaData(matter.Context)
                        {
                            MetaDataObject = new CustomMatterMetaData 
                            {
                                CustomMatterMetaDataKeyValues = matterData.CustomMetaDataValues
                            }
                        };

                        matter.MetaDataCollection.Add(metaData);
                    }
                    else
                    {
                        // A new CustomMatterMetaData holding a copy of the stored entries is built
                        // and assigned back, rather than editing the stored list in place.
                        var metaDataObject = metaData.MetaDataObject.CastTo<CustomMatterMetaData>();

                        var newMetaDataObject = new CustomMatterMetaData
                        {
                            CustomMatterMetaDataKeyValues = new List<CustomMatterMetaDataKeyValue>()
                        };

                        if (metaDataObject.CustomMatterMetaDataKeyValues != null)
                        {
                            newMetaDataObject.CustomMatterMetaDataKeyValues.AddRange(metaDataObject.CustomMatterMetaDataKeyValues);
                        }

                        foreach(var value in matterData.CustomMetaDataValues)
                        {
                            // Only the first stored entry with the same key is removed before the
                            // incoming one is appended. For example, stored [A=1, B=2] merged with
                            // incoming [B=5, C=3] gives [A=1, B=5, C=3], with B moved to the end.
                            var first = newMetaDataObject.CustomMatterMetaDataKeyValues.FirstOrDefault(x => x.Key == value.Key);
                            if(first != null)
                            {
                                newMetaDataObject.CustomMatterMetaDataKeyValues.Remove(first);
                            }

                            newMetaDataObject.CustomMatterMetaDataKeyValues.Add(value);
                            // The assignment sits inside the loop, so an empty incoming list
                            // leaves the stored metadata object untouched.
                            metaData.MetaDataObject = newMetaDataObject;
                        }
                    }
                }

                #endregion


                // The matter is saved after intervenors, classifications and metadata are
                // attached. For a matter that already existed, new intervenors were already saved
                // one by one in SynchIntervenor.
                status = matter.Save();

                // The external identifier is recorded only when both application name and
                // identifier are present. The mapping call's outcome is not checked, and the save
                // status is what the transaction returns.
                if(!string.IsNullOrWhiteSpace(matterData.ApplicationName) && !string.IsNullOrWhiteSpace(matterData.UniqueIdentifier))
                {
                    BTIdMapping.AssignBOToId(matter.Context, matter, matterData.UniqueIdentifier, matterData.ApplicationName);
                }

                return status;
            }, false);
        }


        /// <summary>
        /// Valide si il y a un client pour le dossier.
        /// </summary>
        /// <param name="externalData"></param>
        /// <returns></returns>
        public static bool HasClientData(ExternalData externalData)
        {
            // Never throws. Null input, text that cannot be parsed and a null payload all give
            // false.
            if (!Preconditions.Create()
                .Requires(externalData != null, "externaldata must be not null")
                .CheckNoThrowException())
            {
                Log.Error("Invalid arguments in HasClientData(ExternalData externalData)");
                return false;
            }

            try
            {
                var poco = JsonConvert.DeserializeObject<MatterPoco>(externalData.Data);
                if (poco == null)
                {
                    Log.Error("External data not valid.");
                    return false;
                }

                if (poco.Intervenors != null)
                {
                    foreach (var intervenorData in poco.Intervenors.Where(x => x != null))
                    {
                        // The role comparison ignores case, so "Client" and "CLIENT" both count.
                        // The first match ends the search.
                        if (intervenorData.Role.Equals("client", StringComparison.InvariantCultureIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Valide si il y a un numéro pour le dossier.
        /// </summary>
        /// <param name="externalData"></param>
        /// <returns></returns>
        public static bool HasMatterNumber(ExternalData externalData)
        {
            // Same guard and parsing as HasClientData, with the same log message on a null
            // argument.
            if (!Preconditions.Create()
                .Requires(externalData != null, "externaldata must be not null")
                .CheckNoThrowException())
            {
                Log.Error("Invalid arguments in HasClientData(ExternalData externalData)");
                return false;
            }

            try
            {
                var poco = JsonConvert.DeserializeObject<MatterPoco>(externalData.Data);
                if (poco == null)
                {
                    Log.Error("External data not valid.");
                    return false;
                }

                // IsNullOrEmpty is used here, so a whitespace-only number counts as present.
                return string.IsNullOrEmpty(poco.Number) == false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Crée un dossier à partir de <paramref name="matterPoco" />.
        /// Aucune sauvegarde n'est exécutée.
        /// </summary>
        /// <param name="matterPoco">objet representant le dossier</param>
        /// <param name="context">context de travail</param>
        /// <returns></returns>
        public static Matter CreateMatter(MatterPoco matterPoco, Context context)
        {
            // Each failure returns null instead of a status: a missing application name,
            // identifier or type name, an unknown type, or a fill that does not succeed.
            if (string.IsNullOrWhiteSpace(matterPoco.ApplicationName))
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(matterPoco.UniqueIdentifier))
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(matterPoco.MatterTypeName))
            {
                return null;
            }

            // The type name is compared case-insensitively with the Value of each entry from
            // GetMatterTypeList. The first match wins.
            var matterType = BTMatter.GetMatterTypeList(context, 3).FirstOrDefault(x => x.Value.IsEqual(matterPoco.MatterTypeName, StringComparison.InvariantCultureIgnoreCase));
            if (matterType == null)
            {
                return null;
            }

            Matter matter = null;

            // Looks for a matter already mapped to this identifier and application across Matter
            // and all of its derived class ids. A second import with the same pair then updates
            // that matter instead of creating another.
            var id = BTIdMapping.GetBusinessIdFromId(context, matterPoco.UniqueIdentifier, matterPoco.ApplicationName, ClassIds.GetDerivedClassIds(typeof(Matter), true));
            // A null or zero id means no mapping. A mapped id for which MatterCreator returns null
            // also falls through to a new matter. For a mapped matter, the requested type is only
            // validated, not applied.
            if (id.GetValueOrDefault() != 0)
            {
                matter = Singleton<MatterCreator>.Instance.Create(id.Value, context);
            }
            if (matter == null)
            {
                matter = BTMatter.CreateMatter(matterType, context, null);
            }

            // FillMatter calls matter.Save() inside its transaction, so a returned matter has
            // already gone through a save.
            var status = FillMatter(matter, matterPoco);
            if (status != Status.Success)
            {
                return null;
            }

            return matter;
        }

        /// <summary>
        /// Vérifie si les informations contenues dans la requête d'ouverture sont valides.
        /// </summary>
        /// <param name="matterPoco"></param>
        /// <param name="message"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static bool IsValid(MatterPoco matterPoco, Context context, out string message)
        {
            // Every problem is collected, one line each, instead of stopping at the first. The
            // message stays empty when all checks pass.
            message = string.Empty;

            var sb = new StringBuilder();
            bool isValid = true;

            if (string.IsNullOrWhiteSpace(matterPoco.ApplicationName))
            {
                sb.AppendLine("ApplicationName is not specified.");
                isValid = false;
            }

            if (string.IsNullOrWhiteSpace(matterPoco.UniqueIdentifier))
            {
                sb.AppendLine("UniqueIdentifier is not specified.");
                isValid = false;
            }

            if (string.IsNullOrWhiteSpace(matterPoco.MatterTypeName))
            {
                sb.AppendLine("MatterTypeName is not specified.");
                isValid = false;
            }

            // Applies the same type-name lookup as CreateMatter, so a true result means
            // CreateMatter's own checks before the mapping lookup will pass.
            var matterType = BTMatter.GetMatterTypeList(context, 3).FirstOrDefault(x => x.Value.IsEqual(matterPoco.MatterTypeName, StringComparison.InvariantCultureIgnoreCase));
            if (matterType == null)
            {
                sb.AppendLine("MatterTypeName: " + matterPoco.MatterTypeName + " is not found or you don't have access.");
                isValid = false;
            }

            if (!isValid)
            {
                message = sb.ToString();
            }

            return isValid;
        }

        #endregion Methodes

        #region Helper Method

        /// <summary>
        /// Resolves the classification definition by name, finds or creates the named item, and
        /// links the item to the collection's parent. An unknown definition name is an error, while
        /// an unknown item name is created.
        /// </summary>
        private static Status SynchClassification(ClassificationItemLinkCollection classificationItemLinkCollection, ClassificationPoco classification, Context context)
        {
            var classDef = BTClassification.GetClassificationDefByName(context, classification.Name, true);
            if (classDef == null)
            {
                Log.Error("Unkown classification: {0}", classification.Name);
                return Status.Error_Unknown_Value;
            }

            // A null item here means creating the item failed when its definition was saved.
            var item = GetOrCreateClassificationItem(classification.Item, classDef);
            if (item == null)
            {
                Log.Error("Unkown classification item: {0}", classification.Item);
                return Status.Error_Unknown_Value;
            }

            // Duplicates are detected by item id, so importing the same classification again adds
            // no second link.
            if (!classificationItemLinkCollection.Any(x => x.ClassificationItemId == item.Id))
            {
                classificationItemLinkCollection.Add(new ClassificationItemLink(context)
                {
                    ObjectClassId = classificationItemLinkCollection.Parent.ClassId,
                    ObjectId = classificationItemLinkCollection.Parent.Id,
                    ClassificationItem = item
                });
            }

            return Status.Success;
        }

        /// <summary>
        /// Links one incoming intervenor to the matter. It resolves the role, synchronizes the
        /// person as an actor, then either reuses a matching intervenor, replaces the single client
        /// or form requester, or adds a new intervenor with its representatives.
        /// </summary>
        private static Status SynchIntervenor(Matter matter, IntervenorPoco intervenorData, string applicationName)
        {
            Actor actor = null;

            // A role is required. A blank role stops the whole matter import with
            // Error_Missing_Value.
            if (string.IsNullOrWhiteSpace(intervenorData.Role))
            {
                Log.Error("Intervenor role is not specified.");
                return Status.Error_Missing_Value;
            }

            // An unknown role name is added to the intervenor-role classification. Null means the
            // save of that new item failed.
            var role = GetOrCreateClassificationItem(intervenorData.Role, ClassificationSystemIds.IntervenorRole, matter.Context);
            if (role == null)
            {
                return Status.Error_Not_Found;
            }

            // The person is treated as an employee when flagged so, or when the role is matter
            // responsible or client responsible, even if the flag is false.
            var mustBeEmployee = (intervenorData.Person.IsEmployee || role.SystemId == IntervenorRoleSystemIds.MatterResponsible) || role.SystemId == IntervenorRoleSystemIds.ClientResponsible;

            var status = SynchActor(intervenorData.Person, matter.Context, applicationName, mustBeEmployee, out actor);
            if (status != Status.Success)
            {
                return status;
            }

            // If the same actor already holds the same role on the matter, nothing changes. Its
            // RepresentedBy entries are not processed on this path.
            if (matter.Intervenors.Any(x => x.ActorId == actor.Id && x.RoleId == role.Id))
            {
                return Status.Success;
            }

            // Before an actor is used as client, one that BTActor.IsClient rejects is passed to
            // GetClientBO and the returned object is saved. A failed save stops the intervenor.
            if (role.SystemId == IntervenorRoleSystemIds.Client && !BTActor.IsClient(actor))
            {
                var clientActor = BTActor.GetClientBO(actor, true);
                status = clientActor.Save();
                if (status != Status.Success)
                {
                    return status;
                }
            }

            // A matter keeps one client intervenor. An existing one is repointed to the new actor
            // and saved, replacing the previous client instead of adding a second. Representatives
            // are not synchronized on this path.
            if (role.SystemId == IntervenorRoleSystemIds.Client)
            {
                var intervenor = matter.Intervenors.FirstOrDefault(x => x.Role.SystemId == IntervenorRoleSystemIds.Client);
                if (intervenor != null)
                {
                    intervenor.Actor = actor;

                    return intervenor.Save();
                }
            }

            // The form requester follows the same rule as the client: the existing intervenor for
            // that role is repointed and saved, and RepresentedBy is not processed.
            if (role.SystemId == IntervenorRoleSystemIds.FormRequester)
            {
                var intervenor = matter.Intervenors.FirstOrDefault(x => x.Role.SystemId == IntervenorRoleSystemIds.FormRequester);
                if (intervenor != null)
                {
                    intervenor.Actor = actor;
                    return intervenor.Save();
                }
            }

            // Otherwise a new intervenor is built, with the role attached as a classification
            // link.
            var intervenorBO = new Intervenor(matter.Context);
            intervenorBO.Matter = matter;
            intervenorBO.Actor = actor;
            intervenorBO.Classifications.Add(new ClassificationItemLink(matter.Context) { ClassificationItem = role });

            // For a new matter the intervenor is not saved here and is only added to the
            // collection. For an existing matter it is saved first, and a failure stops before it
            // is added.
            if (!matter.IsNew)
            {
                status = intervenorBO.Save();
                if (status != Status.Success)
                {
                    return status;
                }
            }

            matter.Intervenors.Add(intervenorBO);

            // The status of the representatives becomes the result of this intervenor.
            if (intervenorData.RepresentedBy != null)
            {
                status = SynchIntervenorRelation(intervenorBO, intervenorData, applicationName);
            }


            return status;
        }

        /// <summary>
        /// For each representative, synchronizes the person as a non-employee actor, finds or
        /// creates the relation role in the intervenor-relations classification, and adds a
        /// relation to the intervenor. The first failure stops the loop.
        /// </summary>
        private static Status SynchIntervenorRelation(Intervenor intervenor, IntervenorPoco intervenorData, string applicationName)
        {
            if (intervenorData.RepresentedBy == null)
            {
                return Status.Success;
            }

            // Relations are not checked against existing ones, so importing the same
            // representative twice adds a second relation. An empty list returns Success.
            if (intervenorData.RepresentedBy != null && intervenorData.RepresentedBy.Count > 0)
            {
                foreach (var representedByData in intervenorData.RepresentedBy)
                {
                    Actor actor = null;

                    var status = SynchActor(representedByData.Person, intervenor.Context, applicationName, false, out actor);
                    if (status != Status.Success)
                    {
                        return status;
                    }

                    // A null role means creating the relation-role item failed when its definition
                    // was saved.
                    var role = GetOrCreateClassificationItem(representedByData.Role, ClassificationSystemIds.IntervenorRelations, intervenor.Context);
                    if (role == null)
                    {
                        return Status.Error_Not_Found;
                    }

                    var relation = new IntervenorRelation(intervenor.Context);

                    relation.Intervenor = intervenor;
                    relation.RelatedTo = actor;

                    relation.Classifications.Add(new ClassificationItemLink(intervenor.Context)
                    {
                        ClassificationItem = role
                    });

                    // The relation is saved right away only when the intervenor itself is already
                    // stored. Otherwise it is just added to the collection.
                    if (!intervenor.IsNew)
                    {
                        status = relation.Save();
                        if (status != Status.Success)
                        {
                            return status;
                        }
                    }


                    intervenor.Relations.Add(relation);
                }

            }

            return Status.Success;
        }

        /// <summary>
        /// Finds or builds the actor for one person or organization and fills it from the payload.
        /// The search goes by identifier mapping first, then among employees. The method saves the
        /// actor, records its identifier, creates an employee record when needed, then recurses for
        /// contacts and a company before a final save.
        /// </summary>
        private static Status SynchActor(ActorPoco actorData, Context context, string applicationName, bool isEmployee, out Actor actor)
        {
            actor = null;
            bool actorExists = false;


            // The kind is recomputed from the names and overwrites any Type the payload carried.
            // It is 0, a physical person, when a first or last name is present, and 1, an
            // organization, when both are blank. For example, FirstName "" with LastName "Smith"
            // gives 0.
            actorData.Type = string.IsNullOrWhiteSpace(actorData.FirstName) && string.IsNullOrWhiteSpace(actorData.LastName) ? 1 : 0;


            // The mapping lookup uses the physical or moral variant according to the kind. Only an
            // actor found through the mapping counts as existing, so one found among employees
            // still has its identifier recorded after the save.
            if (!string.IsNullOrWhiteSpace(applicationName) && !string.IsNullOrWhiteSpace(actorData.UniqueIdentifier))
            {
                if (actorData.Type == 0)
                {
                    actor = BTIdMapping.GetPhysicalActorFromId(context, actorData.UniqueIdentifier, applicationName);
                }
                else
                {
                    actor = BTIdMapping.GetMoralActorFromId(context, actorData.UniqueIdentifier, applicationName);
                }

                actorExists = actor != null;
            }

            // Employees are searched only when no mapped actor was found and the person must be an
            // employee.
            if (actor == null && isEmployee)
            {
                actor = TryFindFromEmployee(actorData, context);
            }

            bool isEmployeeChanged = false;

            // Only a brand-new actor that must be an employee gets an Employee record created
            // later. An actor found among employees is not registered again.
            if (actor == null)
            {
                actor = actorData.Type == 0 ? new PhysicalActor(context).CastTo<Actor>() : new MoralActor(context, ActorType.Moral).CastTo<Actor>();
                isEmployeeChanged = isEmployee;
            }

            Status status;

            // Names and gender are overwritten from the payload even when empty. An organization
            // only gets its Name.
            if (actorData.Type == 0)
            {
                var physicalActor = actor.CastTo<PhysicalActor>();
                physicalActor.FirstName = actorData.FirstName;
                physicalActor.LastName = actorData.LastName;

                // Gender codes are converted by GetGender.
                physicalActor.Gender = GetGender(actorData.Gender);
            }
            else
            {
                var moralActor = actor.CastTo<MoralActor>();
                moralActor.Name = actorData.Name;
            }

            // A language code is lowercased and checked against the default supported languages. A
            // code not in that list falls back to "fr". A blank language leaves the actor's
            // language unchanged.
            if (!string.IsNullOrWhiteSpace(actorData.Language))
            {
                actorData.Language = actorData.Language.ToLower();

                var languages = new JCSupportedLanguages();
                languages.AddDefaultLanguages();

                if (!languages.Any(x => x.Code.Equals(actorData.Language)))
                {
                    actorData.Language = "fr";
                }

                actor.Language = new JCLanguage(actorData.Language);
            }

            // Phones, emails and addresses are attached before the first save. Each may register
            // its identifier through the saved event.
            SynchPhones(actor, actorData, applicationName);
            SynchEmails(actor, actorData, applicationName);
            SynchAddresses(actor, actorData, applicationName);

            if (actorData.Classifications != null)
            {
                foreach (var classification in actorData.Classifications.Where(x => x != null))
                {
                    SynchClassification(actor.Classifications, classification, actor.Context);
                }
            }

            if (actorData.IdNumbers != null)
            {
                foreach (var idNumber in actorData.IdNumbers.Where(x => x != null))
                {
                    SynchIdNumber(actor.IdNumbers, idNumber, actor.Context);
                }
            }

            if (actorData.Start.HasValue)
            {
                actor.Start = actorData.Start;
            }

            if (actorData.End.HasValue)
            {
                actor.End = actorData.End;
            }

            // This first save comes before the id mapping, the employee record and the contact
            // links, which all refer to the actor. A failure stops here.
            status = actor.Save();
            if (status != Status.Success)
            {
                return status;
            }

            // The mapping status is not acted on. Later steps overwrite it unless CreateEmployee
            // fails.
            if (!actorExists && !string.IsNullOrWhiteSpace(actorData.UniqueIdentifier) && !string.IsNullOrWhiteSpace(applicationName))
            {
                status = BTIdMapping.AssignActorToId(context, actor, actorData.UniqueIdentifier, applicationName);
            }

            if (isEmployeeChanged)
            {
                status = CreateEmployee(actor, actor.Context);
                if (status != Status.Success)
                {
                    return status;
                }
            }

            // Each contact person is synchronized recursively as a non-employee actor. Contacts
            // without a person are skipped, and a contact whose synchronization fails is dropped
            // without failing the parent.
            if (actorData.Contacts != null)
            {
                foreach (var contactData in actorData.Contacts)
                {
                    if (contactData.Person == null)
                    {
                        continue;
                    }

                    Actor contactActor = null;

                    status = SynchActor(contactData.Person, context, applicationName, false, out contactActor);
                    if (status == Status.Success)
                    {
                        var contactItem = new Contact(contactActor, actor, context);
                        if (!string.IsNullOrEmpty(contactData.Role))
                        {
                            // The role text is matched in the contact_role list ignoring case, or
                            // added to it.
                            contactItem.Role = GetOrCreateLocalizableString(contactData.Role, "contact_role", context);
                        }

                        // Since takes precedence over Start when both are set.
                        if (contactData.Since.HasValue)
                        {
                            contactItem.Start = contactData.Since;
                        }
                        else if (contactData.Start.HasValue)
                        {
                            contactItem.Start = contactData.Start;
                        }

                        if (contactData.End.HasValue)
                        {
                            contactItem.End = contactData.End;
                        }

                        // The duplicate check compares role ids; a contact without a role matches
                        // an existing contact without a role.
                        if (!actor.Contacts.Any(x => x.ActorId == contactActor.Id && x.Role?.Id == contactItem.Role?.Id))
                        {
                            actor.Contacts.Add(contactItem);
                        }
                    }
                }
            }

            // A company is attached only to a physical person. The company payload is synchronized
            // recursively and its id stored, and a failure leaves CompanyId unchanged.
            if(actorData.Company != null && actor is PhysicalActor)
            {
                Actor companyActor = null;
                status = SynchActor(actorData.Company, context, applicationName, false, out companyActor);
                if (status == Status.Success)
                {
                    (actor as PhysicalActor).CompanyId = companyActor.Id;
                }
            }

            // The second save stores the contacts and the company link. Its status is the method's
            // result.
            status = actor.Save();

            return status;
        }

        /// <summary>
        /// Without at least one email the search is skipped, so a payload without emails never
        /// reuses an employee. A candidate must match first and last name ignoring case and share
        /// at least one email address ignoring case.
        /// </summary>
        private static Actor TryFindFromEmployee(ActorPoco actorData, Context context)
        {
            if (actorData.Emails == null || !actorData.Emails.Any())
            {
                return null;
            }

            // The search text is "Last, First". For example, LastName "Smith" and FirstName "Ann"
            // search "Smith, Ann".
            var employees = BTEmployee.GetEmployees(actorData.LastName + ", " + actorData.FirstName, EmployeeViewType.All, context);

            // Employees whose first or last name differs are skipped, so later results in the
            // list are still checked.
            foreach(var employee in employees.Select(x=> x.Actor).OfType<PhysicalActor>())
            {
                if(!actorData.FirstName.Equals(employee.FirstName, StringComparison.InvariantCultureIgnoreCase))
                {
                    continue;
                }

                if (!actorData.LastName.Equals(employee.LastName, StringComparison.InvariantCultureIgnoreCase))
                {
                    continue;
                }

                if(employee.Emails.Any(x => actorData.Emails.Any(y => x.Address.Equals(y.Address, StringComparison.InvariantCultureIgnoreCase))))
                {
                    return employee;
                }
            }

            return null;
        }


        /// <summary>
        /// Maps 1 to Male and 2 to Female. Any other number, including 0, becomes Undefined.
        /// </summary>
        private static Gender GetGender(int gender)
        {
            switch (gender)
            {
                case 1:
                    return Gender.Male;
                case 2:
                    return Gender.Female;
                default:
                    return Gender.Undefined;
            }
        }

        private static void SynchIdNumber(IdNumberCollection idNumberCollection, IdNumberPoco idNumberData, Context context)
        {
            // Descriptors are those registered for the parent's class id. One is matched when any
            // of its localized descriptions contains the incoming description.
            var descriptors = IdNumberDescriptorCollection.Get(idNumberCollection.Parent.ClassId, context);

            var idDesc = descriptors.FirstOrDefault(x => x.Description != null && x.Description.ContainsValue(idNumberData.Description, false));
            // An unknown description creates a descriptor carrying the same text for fr, en and
            // sys.
            if (idDesc == null)
            {
                idDesc = BTIdNumber.GetOrCreateIdNumberDescriptor(idNumberCollection.Parent.ClassId, new Dictionary<string, string>
                {
                    { "fr", idNumberData.Description},
                    { "en", idNumberData.Description},
                    { "sys", idNumberData.Description}
                }, context);
            }

            // A number with the same descriptor and value already on the parent is skipped.
            if (!idNumberCollection.Any(x => x.Descriptor.Id == idDesc.Id && x.Value == idNumberData.Number))
            {
                var idNumber = new IdNumber(context)
                {
                    Descriptor = idDesc,
                    Value = idNumberData.Number,
                    Start = idNumberData.Start,
                    End = idNumberData.End
                };

                // A number that fails IsValid is not stored as an id number. On an actor it
                // becomes a note such as "Passport : X123", added once. For any other parent it is
                // dropped.
                if (idNumber.IsValid())
                {
                    idNumberCollection.Add(idNumber);
                }
                else if (idNumberCollection.Parent is Actor)
                {
                    var note = new Note(context) { Value = string.Format("{0} : {1}", idNumberData.Description, idNumberData.Number) };

                    if (!idNumberCollection.Parent.CastTo<Actor>().Notes.Any(x => x.Value.Equals(note.Value)))
                    {
                        idNumberCollection.Parent.CastTo<Actor>().Notes.Add(note);

                    }
                }
            }
        }

        /// <summary>
        /// For each incoming address, reuses the actor's address mapped to its identifier.
        /// Otherwise it builds a North American address when province and postal code are given and
        /// the country resolves, or an international one, and reuses an equivalent stored address
        /// when no identifier is given.
        /// </summary>
        private static void SynchAddresses(Actor actor, ActorPoco actorData, string applicationName)
        {
            if (actorData.Addresses == null)
            {
                return;
            }

            foreach (var address in actorData.Addresses)
            {
                Address addressBO = null;

                bool existsFromId = false;

                if (!string.IsNullOrWhiteSpace(applicationName) && !string.IsNullOrWhiteSpace(address.UniqueIdentifier))
                {
                    addressBO = BTIdMapping.GetAddressFromId(actor.Context, address.UniqueIdentifier, applicationName);
                    // A mapped address that is not among this actor's addresses is ignored, so the
                    // mapping never pulls in another actor's address.
                    addressBO = addressBO != null ? actor.Addresses.FirstOrDefault(x => x.Id == addressBO.Id) : null;
                    existsFromId = addressBO != null;
                }

                // The type is resolved once per address and applied on every path below.
                var type = GetAddressType(actor, address.Type);

                if (addressBO == null)
                {
                    // The North American form needs both province and postal code. An address with
                    // only city and country goes straight to the international form.
                    if (!string.IsNullOrWhiteSpace(address.Province) && !string.IsNullOrWhiteSpace(address.PostalCode))
                    {
                        var nAaddressBO = new NorthAmericanAddress(actor, actor.Context);

                        nAaddressBO.CivicAddress = address.Address;
                        nAaddressBO.City = address.City;
                        // A missing country defaults to "CA" before lookup; an unknown name
                        // leaves the address to the international fallback below.
                        nAaddressBO.Country = GetCountry(address.Country.Coalesce("CA").RemoveDiatrics(), actor.Context);
                        if (nAaddressBO.Country != null)
                        {
                            // The postal code is built with the resolved country's abbreviation.
                            // The province is matched against that country's divisions.
                            nAaddressBO.PostalCode = new JCPostalCode(address.PostalCode, nAaddressBO.Country.Abbreviation);
                            nAaddressBO.Division = GetDivision(address.Province.RemoveDiatrics(), nAaddressBO.Country.Divisions);

                            addressBO = nAaddressBO;

                            addressBO.Type = type;
                        }
                    }

                    // A North American address that fails IsValid is discarded and rebuilt in
                    // international form.
                    if (addressBO == null || !addressBO.IsValid())
                    {
                        var intAddressBO = new InternationalAddress(actor, actor.Context);
                        var sb = new StringBuilder();

                        // The parts are joined into one first line. For example, "12 Main St",
                        // "Ottawa", "ON", "K1A 0B1" gives "12 Main St", a line break, then "Ottawa
                        // ON K1A 0B1".
                        if (!string.IsNullOrEmpty(address.Address))
                            sb.AppendLine(address.Address);

                        if (!string.IsNullOrEmpty(address.City))
                            sb.Append(address.City);

                        if (!string.IsNullOrWhiteSpace(address.Province))
                            sb.AppendFormat(" {0}", address.Province);

                        if (!string.IsNullOrEmpty(address.PostalCode))
                            sb.AppendFormat(" {0}", address.PostalCode);

                        intAddressBO.FirstLine = sb.ToString();

                        // The country stays null when the name does not resolve.
                        intAddressBO.Country = GetCountry(address.Country.Coalesce("CA").RemoveDiatrics(), actor.Context);

                        addressBO = intAddressBO;
                    }

                    // Without an identifier, an equivalent address already stored is reused.
                    if (string.IsNullOrWhiteSpace(applicationName) || string.IsNullOrWhiteSpace(address.UniqueIdentifier))
                    {
                        addressBO.Type = type;
                        var equivalent = actor.Addresses.FirstOrDefault(x => x.IsEquivalent(addressBO));
                        if (equivalent != null)
                        {
                            addressBO = equivalent;
                            existsFromId = true;
                        }
                    }
                }
                else
                {
                    // A mapped address keeps its stored kind. Its fields are replaced from the
                    // payload.
                    if (addressBO is NorthAmericanAddress)
                    {
                        var nAAddressBO = addressBO as NorthAmericanAddress;

                        nAAddressBO.CivicAddress = address.Address;
                        nAAddressBO.City = address.City;
                        // An unknown country name keeps the stored country.
                        nAAddressBO.Country = GetCountry(address.Country.Coalesce("CA").RemoveDiatrics(), actor.Context) ?? nAAddressBO.Country;
                        nAAddressBO.PostalCode = new JCPostalCode(address.PostalCode, nAAddressBO.Country.Abbreviation);
                        nAAddressBO.Division = GetDivision(address.Province.RemoveDiatrics(), nAAddressBO.Country.Divisions);
                    }
                    else if (addressBO is InternationalAddress)
                    {
                        var intAAddressBO = addressBO as InternationalAddress;

                        var sb = new StringBuilder();

                        if (!string.IsNullOrEmpty(address.Address))
                            sb.AppendLine(address.Address);

                        if (!string.IsNullOrEmpty(address.City))
                            sb.Append(address.City);

                        if (!string.IsNullOrWhiteSpace(address.Province))
                            sb.AppendFormat(" {0}", address.Province);

                        if (!string.IsNullOrEmpty(address.PostalCode))
                            sb.AppendFormat(" {0}", address.PostalCode);

                        intAAddressBO.FirstLine = sb.ToString();

                        // Unlike the North American branch, an unknown country name here replaces
                        // the stored country with null.
                        intAAddressBO.Country = GetCountry(address.Country.Coalesce("CA").RemoveDiatrics(), actor.Context);
                    }
                }

                // Type and dates are applied on every path, including to a reused equivalent
                // address.
                addressBO.Type = type;
                addressBO.Start = address.Start;
                addressBO.End = address.End;

                // New addresses are added and record their identifier once saved. Mapped or
                // equivalent ones are neither added again nor registered again.
                if (!existsFromId)
                {
                    actor.Addresses.Add(addressBO);

                    if (!string.IsNullOrEmpty(address.UniqueIdentifier))
                    {
                        // The lambda captures this iteration's payload, so each address registers
                        // its own identifier when its saved event fires.
                        addressBO.SavedEvent += (sender, e) => RegisterBO_SavedEvent(sender, e, address.UniqueIdentifier, applicationName);
                    }
                }

                // Rank is copied from the collection entry with the same Id. When no entry
                // matches, the rank is 0.
                addressBO.Rank = actor.Addresses.Any(x => x.Id.Equals(addressBO.Id)) ? actor.Addresses.First(x => x.Id.Equals(addressBO.Id)).Rank : 0;
            }
        }

        private static Division GetDivision(string province, DivisionCollection divisionCollection)
        {
            // The province is compared, ignoring case, with the French name, the English name or
            // the abbreviation, with diacritics removed on both sides. For example, "Quebec"
            // matches a division named "Québec". Returns null when nothing matches.
            return divisionCollection.FirstOrDefault(x => x.Name["fr"].RemoveDiatrics().Equals(province, StringComparison.OrdinalIgnoreCase) || x.Name["en"].RemoveDiatrics().Equals(province, StringComparison.OrdinalIgnoreCase) || x.Abbreviation.RemoveDiatrics().Equals(province, StringComparison.OrdinalIgnoreCase));
        }

        private static Country GetCountry(string country, Context context)
        {
            // Uses the same three-way, diacritic-insensitive comparison as GetDivision, over all
            // countries of the context. Returns null when nothing matches.
            return CountryCollection.Get(context).FirstOrDefault(x => x.Name["fr"].RemoveDiatrics().Equals(country, StringComparison.OrdinalIgnoreCase) || x.Name["en"].RemoveDiatrics().Equals(country, StringComparison.OrdinalIgnoreCase) || x.Abbreviation.RemoveDiatrics().Equals(country, StringComparison.OrdinalIgnoreCase));
        }

        private static LocalizableString GetAddressType(Actor actor, string type)
        {
            // A temporary address is built only to read its ListTypeName.
            var instance = new NorthAmericanAddress(actor, actor.Context);

            var available = LocalizableStringManager.Instance.GetStringList(instance.ListTypeName, actor.Context);

            var typeBO = available.FirstOrDefault(x => x.IsEqual(type, StringComparison.InvariantCultureIgnoreCase));
            // An unknown or missing type falls back to Domicile for a physical person and
            // Headquarters for an organization.
            if (typeBO == null)
            {
                if (actor is PhysicalActor)
                {
                    typeBO = available.FirstOrDefault(x => x.SystemId == PhysicalActorAddressSystemIds.Domicile);
                }
                else
                {
                    typeBO = available.FirstOrDefault(x => x.SystemId == MoralActorAddressSystemIds.Headquarters);
                }
            }

            return typeBO;
        }

        /// <summary>
        /// For each incoming email, reuses the actor's email mapped to its identifier, or creates a
        /// new one. An email already present with the same type and address is skipped.
        /// </summary>
        private static void SynchEmails(Actor actor, ActorPoco actorData, string applicationName)
        {
            if (actorData.Emails == null)
            {
                return;
            }

            foreach (var email in actorData.Emails)
            {
                Email emailBO = null;
                bool existsFromId = false;

                if (!string.IsNullOrWhiteSpace(applicationName) && !string.IsNullOrWhiteSpace(email.UniqueIdentifier))
                {
                    emailBO = BTIdMapping.GetEmailFromId(actor.Context, email.UniqueIdentifier, applicationName);
                    // A mapped email that is not among this actor's emails is ignored, as for
                    // addresses.
                    emailBO = emailBO != null ? actor.Emails.FirstOrDefault(x => x.Id == emailBO.Id) : null;
                    existsFromId = emailBO != null;
                }

                var type = GetEmailType(actor, email.Type);

                // The duplicate check runs before the mapped email is updated. Even a mapped email
                // is left as it is when an email of that type and address, compared ignoring case,
                // already exists.
                var exists = actor.Emails.Any(x => x.Type.Id == type.Id && x.Address.Equals(email.Address, StringComparison.InvariantCultureIgnoreCase));
                if (exists)
                {
                    continue;
                }

                // A new email is added to the actor and records its identifier once saved.
                if (emailBO == null)
                {
                    emailBO = new Email(actor, actor.Context);
                    actor.Emails.Add(emailBO);

                    if (!string.IsNullOrEmpty(email.UniqueIdentifier))
                    {
                        emailBO.SavedEvent += (sender, e) => RegisterBO_SavedEvent(sender, e, email.UniqueIdentifier, applicationName);
                    }
                }

                emailBO.Address = email.Address;
                emailBO.Type = type;
                // Rank is copied from the collection entry with the same Id. When no entry
                // matches, the rank is 0.
                emailBO.Rank = actor.Emails.Any(x => x.Id.Equals(emailBO.Id)) ? actor.Emails.First(x => x.Id.Equals(emailBO.Id)).Rank : 0;
            }
        }

        /// <summary>
        /// Runs from a SavedEvent handler and records the external identifier for the object that
        /// was just saved.
        /// </summary>
        private static void RegisterBO_SavedEvent(object sender, SavedEventArgs e, string uniqueIdentifier, string applicationName)
        {
            var bo = sender as BusinessObject;

            BTIdMapping.AssignBOToId(bo.Context, bo, uniqueIdentifier, applicationName);
        }

        /// <summary>
        /// Uses the same lookup as GetAddressType over the email type list. An unknown type falls
        /// back to Personal for a person and Office for an organization.
        /// </summary>
        private static LocalizableString GetEmailType(Actor actor, string type)
        {
            var instance = new Email(actor, actor.Context);

            var available = LocalizableStringManager.Instance.GetStringList(instance.ListTypeName, actor.Context);

            var typeBO = available.FirstOrDefault(x => x.IsEqual(type, StringComparison.InvariantCultureIgnoreCase));
            if (typeBO == null)
            {
                if (actor is PhysicalActor)
                {
                    typeBO = available.FirstOrDefault(x => x.SystemId == PhysicalActorEmailSystemIds.Personal);
                }
                else
                {
                    typeBO = available.FirstOrDefault(x => x.SystemId == MoralActorEmailSystemIds.Office);
                }
            }

            return typeBO;
        }

        /// <summary>
        /// For each incoming phone, reuses the mapped phone or adds a new one. The duplicate check
        /// on type and number guards only new phones, so a mapped phone is always updated.
        /// </summary>
        private static void SynchPhones(Actor actor, ActorPoco actorData, string applicationName)
        {
            if (actorData.Phones == null)
            {
                return;
            }

            foreach (var phone in actorData.Phones)
            {
                Phone phoneBO = null;

                bool existsFromId = false;

                if (!string.IsNullOrWhiteSpace(applicationName) && !string.IsNullOrWhiteSpace(phone.UniqueIdentifier))
                {
                    phoneBO = BTIdMapping.GetPhoneFromId(actor.Context, phone.UniqueIdentifier, applicationName);
                    // A mapped phone that is not among this actor's phones is ignored.
                    phoneBO = phoneBO != null ? actor.Phones.FirstOrDefault(x => x.Id == phoneBO.Id) : null;
                    existsFromId = phoneBO != null;
                }

                var type = GetPhoneType(actor, phone.Type);
                // The number object built here is used both for the duplicate comparison and as
                // the stored value.
                var number = new JCPhoneNumber(phone.Number, "");

                if (phoneBO == null)
                {
                    var exist = actor.Phones.Any(x => x.Type.Id == type.Id && x.Number.Equals(number));
                    if (exist)
                    {
                        continue;
                    }

                    phoneBO = new Phone(actor, actor.Context);
                    actor.Phones.Add(phoneBO);

                    if (!string.IsNullOrEmpty(phone.UniqueIdentifier))
                    {
                        // The lambda captures this iteration's payload, so each new phone
                        // registers its own identifier when saved.
                        phoneBO.SavedEvent += (sender, e) => RegisterBO_SavedEvent(sender, e, phone.UniqueIdentifier, applicationName);
                    }
                }

                phoneBO.Number = number;
                phoneBO.Type = type;
                // Rank is copied from the collection entry with the same Id. When no entry
                // matches, the rank is 0.
                phoneBO.Rank = actor.Phones.Any(x => x.Id.Equals(phoneBO.Id)) ? actor.Phones.First(x => x.Id.Equals(phoneBO.Id)).Rank : 0;
            }
        }

        private static LocalizableString GetPhoneType(Actor actor, string phoneType)
        {
            var instance = new Phone(actor, actor.Context);

            var available = LocalizableStringManager.Instance.GetStringList(instance.ListTypeName, actor.Context);

            // The type name is matched ignoring case. An unknown type falls back to the entry
            // whose SystemId is 0.
            var typeBO = available.FirstOrDefault(x => x.IsEqual(phoneType, StringComparison.InvariantCultureIgnoreCase));
            if (typeBO == null)
            {
                typeBO = available.FirstOrDefault(x => x.SystemId == 0);
            }

            return typeBO;
        }

        /// <summary>
        /// Looks up the classification definition by system id, then finds or creates the item in
        /// it.
        /// </summary>
        private static ClassificationItem GetOrCreateClassificationItem(string value, int systemId, Context context)
        {
            var classDef = BTClassification.GetClassificationDef(context, systemId, false);

            return GetOrCreateClassificationItem(value, classDef);
        }

        private static ClassificationItem GetOrCreateClassificationItem(string value, ClassificationDef classDef)
        {
            Status status;

            // An item matches when any of its localized values contains the text.
            var item = BTClassification.Find(classDef, x => x.Value.ContainsValue(value, false));
            if (item == null)
            {
                // A missing item is created with the same text for fr, en and sys, added to the
                // definition, and the whole definition is saved. A failed save returns null, which
                // callers report as not found.
                item = BTClassification.CreateClassificationItem(classDef, new Dictionary<string, string>
                {
                    { "fr", value},
                    { "en", value},
                    { "sys", value}
                }, classDef.Context);

                classDef.Items.Add(item);

                status = classDef.Save();
                if (status != Status.Success)
                {
                    return null;
                }
            }

            return item;
        }

        private static LocalizableString GetOrCreateLocalizableString(string value, string listType, Context context)
        {
            // Returns null for an empty value or list name, or when the list does not exist.
            if (string.IsNullOrEmpty(listType) || string.IsNullOrEmpty(value))
            {
                return null;
            }

            var list = LocalizableStringManager.Instance.GetStringList(listType, context);
            if (list == null)
            {
                return null;
            }

            // The value is matched ignoring case. Otherwise a new entry is created with the same
            // text for fr and en.
            var str = list.FirstOrDefault(x => x.Value.Equals(value, StringComparison.InvariantCultureIgnoreCase));
            if (str != null)
            {
                return str;
            }

            var values = new Dictionary<string, string>();
            values.Add("fr", value);
            values.Add("en", value);

            return LocalizableStringManager.Instance.CreateLocalisableString(listType, values, context, false);
        }

        /// <summary>
        /// Creates an Employee for the actor in the current info bureau. Once that save succeeds,
        /// it also creates an employee matter, numbered by the next number of its type's numbering
        /// expression and filled from the actor's display name and language.
        /// </summary>
        private static Status CreateEmployee(Actor actor, Context context)
        {
            var employee = new Employee(context)
            {
                Actor = actor,
                InfoBureauRef = context.GetCurrentInfoBureau()
            };

            var status = employee.Save();
            if (status != Status.Success)
            {
                return status;
            }

            var matter = BTMatter.CreateMatter(18, context, null) as EmployeeMatter;

            // The next number is taken from the numbering expression for this matter's class and
            // type before the matter is saved.
            matter.Number = BTNumberExpression.GetForMatter(matter.ClassId, matter.MatterTypeRef, context).GetNextNumber();
            matter.EmployeeActorId = employee.ActorId;
            matter.Description = employee.Actor.DisplayName;
            matter.Language = employee.Actor.Language;
            matter.InfoBureauId = employee.InfoBureauId;

            // The status of the employee matter's save becomes the result. A failed Employee save
            // returns earlier, before any matter is created.
            return matter.Save();
        }

        #endregion
    }
}
