/*
 * Imports a delimited text file of persons, matters and their roles into the conflict tables of
 * one ConflictEntity. IsValid checks the header and every row and collects the distinct role
 * names, which GetUniqueRoles exposes so that a role-to-system-id mapping can be built. Import
 * then reads the file twice inside one storage transaction. The first pass creates or updates
 * actors, matters, matter types, relations and clients, and records their database ids in
 * dictionaries keyed by the file's own identifiers. The second pass uses those dictionaries to
 * link actors to matters and clients. In update mode the dictionaries and external-id counters are
 * first seeded from the entity's existing records.
 */
using OBVATO.Classes;
using OBVATO.Core.Conflict.BusinessTools;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using static OBVATO.Core.Storage.DbStorage;
using OBVATO.ImportExport;
using OBVATO.ImportExport.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace OBVATO.Core.Conflict
{
	public class ConflictCSVImporter
	{
		private const string c_PersonUniqueId = "person_unique_id";
		private const string c_PersonType = "person_type";
		private const string c_PersonName = "person_name";
		private const string c_PersonAddress = "person_address";
		private const string c_PersonOtherNames = "person_other_names";
		private const string c_PersonStartDate = "person_start_date";
		private const string c_MatterNumber = "matter_number";
		private const string c_MatterDescription = "matter_description";
		private const string c_MatterOpeningDate = "matter_opening_date";
		private const string c_MatterClosingDate = "matter_closing_date";
		private const string c_MatterTypeFr = "matter_type_fr";
		private const string c_MatterTypeEn = "matter_type_en";
		private const string c_ClientNumber = "client_number";
		private const string c_RelationRoleFr = "role_fr";
		private const string c_RelationRoleEn = "role_en";
		private const string c_RelationIsOpposingParty = "is_opposing_party";
		private const string c_RelationRelatedToPersonUID = "related_to_person_unique_id";

		/// <summary>
		/// Expected column order; the constructor joins these with the detected delimiter to build
		/// the header that validation compares against.
		/// </summary>
		private static readonly string[] m_HeaderParts = new string[] { c_PersonUniqueId, c_PersonType, c_PersonName, c_PersonAddress, c_PersonOtherNames, c_PersonStartDate, c_MatterNumber, c_MatterDescription, c_MatterOpeningDate, c_MatterClosingDate, c_MatterTypeFr, c_MatterTypeEn, c_ClientNumber, c_RelationRoleFr, c_RelationRoleEn, c_RelationIsOpposingParty, c_RelationRelatedToPersonUID };
		public static int[] c_NeededRoleSystemIds = new int[] { IntervenorRoleSystemIds.Client, IntervenorRoleSystemIds.ClientResponsible, IntervenorRoleSystemIds.ClientRespondant, IntervenorRoleSystemIds.MatterResponsible };

		private string m_FileName;
		private string m_relationColumn;
		private string m_alternateRelationColumn;
		/// <summary>
		/// Maps person_unique_id to actor id. It is filled from IdMapping records in update mode
		/// and grows as actors are imported, so the second pass can resolve every person seen in
		/// the first.
		/// </summary>
		private Dictionary<string, int> m_ActorMappings;
		/// <summary>
		/// Keyed by matter_number and used the same way as m_ActorMappings.
		/// </summary>
		private Dictionary<string, int> m_MatterMappings;
		/// <summary>
		/// Keyed by the "fr|en" string from GetRelationKey.
		/// </summary>
		private Dictionary<string, int> m_RelationMappings;
		private Dictionary<string, int> m_ClientMappings;
		private string m_HeaderString;
		private bool m_IsUpdate;
		/// <summary>
		/// Distinct role names gathered during validation. The set is never cleared, so repeated
		/// IsValid calls only add to it.
		/// </summary>
		private HashSet<string> m_Relations = new HashSet<string>();
		private char? m_DelimiterChar;
		private HashSet<string> m_PersonTypes = new HashSet<string>() { "m", "p", "g" };
		/// <summary>
		/// Holds both true and false spellings; validation only checks membership, and the
		/// true/false meaning is decided later by ToBool.
		/// </summary>
		private HashSet<string> m_PossiblesBoolean = new HashSet<string>() { "1", "t", "v", "true", "vrai", "0", "f", "false", "faux" };
		/// <summary>
		/// A set, so the same message from several rows is reported once.
		/// </summary>
		private HashSet<string> m_RowValidationMessages;
		/// <summary>
		/// Highest ExternalId handed out so far; each new record pre-increments it. For example, if
		/// update mode finds a maximum of 41, the next new actor gets 42. Outside update mode it
		/// starts at 0, so the first actor gets 1.
		/// </summary>
		private int m_ActorExternalId;
		private int m_MatterExternalId;
		private int m_RelationExternalId;
		private int m_ClientExternalId;
		private int m_MatterTypeExternalId;
		private Dictionary<string, int> m_MatterTypeMappings;

		/// <summary>
		/// Person ids already refreshed in this run, so a person repeated on several rows is
		/// updated from its first row only. These sets are created only in update mode and are read
		/// only when m_IsUpdate is true.
		/// </summary>
		private HashSet<string> m_ActorUpdated;
		private HashSet<string> m_MatterUpdated;
		private Logger m_logger;

		public ConflictCSVImporter(string fileName, string currentLanguageCode, bool isUpdate = false)
		{
			m_FileName = fileName;
			// The role column of the caller's language comes first and the other language is the
			// fallback. For example, "EN" gives role_en first and role_fr as the fallback.
			m_relationColumn = "role_" + currentLanguageCode.ToLower();
			m_alternateRelationColumn = currentLanguageCode.ToLower().Equals("fr") ? c_RelationRoleEn : c_RelationRoleFr;

			// The result stays null when no delimiter can be found. IsValid then fails early, and
			// Import's use of .Value throws inside its try block, which turns it into
			// UnknownError.
			m_DelimiterChar = CsvUtils.ExtractDelimiterFromHeader(fileName);

			// The header text falls back to ";" only so that a string exists; validation still
			// stops on the missing delimiter.
			var strDel = m_DelimiterChar.HasValue ? m_DelimiterChar.Value.ToString() : ";";
			m_HeaderString = String.Join(strDel, m_HeaderParts);
			m_IsUpdate = isUpdate;
		}

		public bool IsValid(out string message)
		{
			message = null;
			// Reset on every call so that messages from an earlier validation do not leak into
			// this one.
			m_RowValidationMessages = new HashSet<string>();
			var rvalue = true;
			if (!m_DelimiterChar.HasValue)
			{
				message = String.Format(ConflictStrings.CSVConflictBadFormat, ConflictStrings.CSVInvalidDelimiter);
				return false;
			}

			// ValidateRow runs for each data row and collects problems in m_RowValidationMessages
			// instead of failing the scan. A false result here is reported as a header mismatch.
			var valid = CsvUtils.IsValid(m_FileName, m_HeaderString, m_DelimiterChar.Value, System.Text.Encoding.UTF8, true, ValidateRow);
			if (!valid)
			{
				message = String.Format(ConflictStrings.CSVConflictBadFormat, String.Format(ConflictStrings.CSVColumnDoesNotMatch, m_HeaderString));
				return false;
			}

			if (m_RowValidationMessages.Any())
			{
				// All collected row problems go into one message, each on its own indented line.
				message = String.Format(ConflictStrings.CSVConflictBadFormat, String.Join("\n  ", m_RowValidationMessages));
				return false;
			}

			return rvalue;
		}

		public IEnumerable<string> GetUniqueRoles()
		{
			// Validation fills the role set as a side effect, so an empty set triggers a
			// validation run first. An invalid file gives null instead of a partial list.
			if (m_Relations == null || m_Relations.Count == 0)
			{
				if (!IsValid(out string message))
				{
					return null;
				}
			}

			return m_Relations;
		}

		public Status Import(ConflictEntity entity, Dictionary<string, int> roleSystemMappings)
		{
			// Must run before any row is read: it resets the dictionaries and counters and, in
			// update mode, seeds them from the database.
			Initalize(entity);
			if (!ValidateRoleSystemMapping(roleSystemMappings))
				return Status.ImportRoleSystemIdsNotFound;

			// Both passes run inside one storage transaction callback, whose returned status
			// becomes Import's result.
			return entity.Context.Storage.Transaction(() =>
			{
				var status = Status.Ok;

				try
				{
					using (var csvFile = new CsvReader(m_FileName, true, System.Text.Encoding.UTF8, m_DelimiterChar.Value))
					{
						csvFile.ReadHeader();

						CsvRow row = null;
						// First pass: creates or updates the records that each row names, and
						// stops at the first row whose status is not Ok.
						do
						{
							row = csvFile.ReadRow();
							if (row != null)
							{
								status = Import(row, entity, roleSystemMappings);
							}
						} while (row != null && status == Status.Ok);


					}

					if (status != Status.Ok)
					{
						return status;
					}

					// Second pass: the file is reopened so that links can be made once every
					// actor, matter, relation and client exists. A row may refer through
					// related_to_person_unique_id to a person who first appears on a later row.
					using (var csvFile = new CsvReader(m_FileName, true, System.Text.Encoding.UTF8, m_DelimiterChar.Value))
					{
						csvFile.ReadHeader();

						CsvRow row = null;
						do
						{
							row = csvFile.ReadRow();
							if (row != null)
							{
								status = FillMatterActor(row, entity, roleSystemMappings);
							}
						} while (row != null && status == Status.Ok);


					}
				}
				catch (Exception ex)
				{
					status = Status.UnknownError;
					Log.Error(ex);
				}

				return status;
			});
		}

		/// <summary>
		/// Requires at least two entries, with both the Client and MatterResponsible system ids
		/// among the values. For example, a single entry mapping a role to Client fails the count
		/// check.
		/// </summary>
		public bool ValidateRoleSystemMapping(Dictionary<string, int> relationSystemMappings)
		{
			if (relationSystemMappings.Count < 2)
				return false;
			
			var systemIds = relationSystemMappings.Values;
			if (!systemIds.Contains(IntervenorRoleSystemIds.Client))
				return false;
			if (!systemIds.Contains(IntervenorRoleSystemIds.MatterResponsible))
				return false;

			return true;
		}

		#region Public Properties
		public string HeaderString 
		{ 
			get
			{
				return m_HeaderString;
			}
		}

		#endregion

		/// <summary>
		/// Second-pass work for one row: resolves the actor, matter and relation ids recorded in
		/// the first pass. ObjectNotFound means a key the first pass did not record.
		/// </summary>
		private Status FillMatterActor(CsvRow row, ConflictEntity entity, Dictionary<string, int> systemRelationMappings)
		{
			var csvRow = new ConflictCSVRow(row);
			if (!m_ActorMappings.TryGetValue(csvRow.PersonUniqueId, out var actorId))
			{
				return Status.ObjectNotFound;
			}

			if (!m_MatterMappings.TryGetValue(csvRow.MatterNumber, out var matterId))
			{
				return Status.ObjectNotFound;
			}

			var relationKey = GetRelationKey(csvRow);
			if (!m_RelationMappings.TryGetValue(relationKey, out var relationId))
			{
				return Status.ObjectNotFound;
			}

			// Branches on the row's role system id. ClientResponsible and Respondent rows store
			// the actor on the client and then still create the matter-actor link below. A
			// MatterResponsible row stores the actor on the matter and returns without creating a
			// link.
			if (IsERC(row, systemRelationMappings))
			{
				if (!m_ClientMappings.TryGetValue(csvRow.ClientNumber, out var clientId))
				{
					return Status.ObjectNotFound;
				}

				var client = Singleton<ConflictClientCreator>.Instance.Create(clientId, entity.Context);
				client.ErcId = actorId;
				client.Save();
			}
			else if (IsRespondant(row, systemRelationMappings))
			{
				if (!m_ClientMappings.TryGetValue(csvRow.ClientNumber, out var clientId))
				{
					return Status.ObjectNotFound;
				}

				var client = Singleton<ConflictClientCreator>.Instance.Create(clientId, entity.Context);
				client.RespondantId = actorId;
				client.Save();
			}
			else if (IsERD(row, systemRelationMappings))
			{
				var matter = Singleton<ConflictMatterCreator>.Instance.Create(matterId, entity.Context);
				matter.ErdId =  actorId;
				return matter.Save();
			}

			ConflictMatterActor matterActor = null;
			// In update mode an existing link with the same actor, matter and relation is reused,
			// so re-importing a file updates links instead of duplicating them.
			if (m_IsUpdate)
			{
				matterActor = GetConflictMatterActor(entity, actorId, matterId, relationId);
			}

			if (matterActor == null)
			{
				matterActor = new ConflictMatterActor(entity.Context)
				{
					ActorId = actorId,
					MatterId = matterId,
					RelationId = relationId
				};
			}

			matterActor.IsOppositeParty = csvRow.IsOpposingParty;

			// FromActorId is set only when the related person is known and is not the row's own
			// person; otherwise it keeps the value already on the object.
			var fromActorId = 0;
			if (!string.IsNullOrWhiteSpace(csvRow.RelatedToPersonUID) 
				&& m_ActorMappings.TryGetValue(csvRow.RelatedToPersonUID, out fromActorId)
				&& fromActorId != actorId)
			{
				matterActor.FromActorId = fromActorId;
			}

			return matterActor.Save();
		}

		private void Initalize(ConflictEntity conflictEntity)
		{
			m_ActorExternalId = 0;
			m_MatterExternalId = 0;
			m_RelationExternalId = 0;
			m_ClientExternalId = 0;
			m_MatterTypeExternalId = 0;
			m_ActorMappings = new Dictionary<string, int>();
			m_MatterMappings = new Dictionary<string, int>();
			m_RelationMappings = new Dictionary<string, int>();
			m_ClientMappings = new Dictionary<string, int>();
			m_MatterTypeMappings = new Dictionary<string, int>();
			// A fresh import keeps the empty dictionaries and zero counters. An update preloads
			// existing records so that rows match them by file identifier, and raises each counter
			// to the entity's highest ExternalId.
			if (m_IsUpdate)
			{
				FillActorMappings(conflictEntity);
				FillClientMappings(conflictEntity);
				FillMattterMappings(conflictEntity);
				FillRelationMappings(conflictEntity);
				FillMatterTypeMappings(conflictEntity);
				m_ActorUpdated = new HashSet<string>();
				m_MatterUpdated = new HashSet<string>();

	
				AdjustActorExternalId(conflictEntity);
				AdjustClientExternalId(conflictEntity);
				AdjustMatterExternalId(conflictEntity);
				AdjustRelationExternalId(conflictEntity);
				AdjustMatterTypeExternalId(conflictEntity);
			}
		}

		/// <summary>
		/// First-pass work for one row, in this order: actor, matter, relation, then client. The
		/// client needs the actor id resolved at the start.
		/// </summary>
		private Status Import(CsvRow row, ConflictEntity entity, Dictionary<string, int> systemRelationMappings)
		{
			var status = Status.Ok;

			var conflictCSVRow = new ConflictCSVRow(row);

			// A person seen for the first time is created. A known person is refreshed once per
			// run, in update mode only; in a fresh import a repeated person keeps the values from
			// its first row.
			if (!m_ActorMappings.TryGetValue(conflictCSVRow.PersonUniqueId, out var actorId))
			{
				actorId = ImportActor(conflictCSVRow, entity);
				if (actorId == 0)
				{
					return Status.UnknownError;
				}
			}
			else if (m_IsUpdate && !m_ActorUpdated.Contains(conflictCSVRow.PersonUniqueId))
			{
				status = UpdateActor(conflictCSVRow, entity, actorId);
				if (status != Status.Ok)
				{
					return status;
				}
				m_ActorUpdated.Add(conflictCSVRow.PersonUniqueId);
			}

			if (!m_MatterMappings.ContainsKey(conflictCSVRow.MatterNumber))
			{
				if (ImportMatter(conflictCSVRow, entity) == 0)
				{
					return Status.UnknownError;
				}
			}
			else if (m_IsUpdate && !m_MatterUpdated.Contains(conflictCSVRow.MatterNumber))
			{
				status = UpdateMatter(conflictCSVRow, entity, conflictCSVRow.MatterNumber);
				if (status != Status.Ok)
				{
					return status;
				}

				m_MatterUpdated.Add(conflictCSVRow.MatterNumber);
			}

			var relationKey = GetRelationKey(conflictCSVRow);
			// Short-circuit: a relation is created only when its key is new, and only a failed
			// creation stops the row.
			if (!m_RelationMappings.ContainsKey(relationKey)
					&& ImportRelation(conflictCSVRow, entity, relationKey) == 0)
			{
				return Status.UnknownError;
			}

			// Only rows whose role maps to the Client system id create a client, once per
			// client_number, owned by that row's actor.
			if (IsClient(row, systemRelationMappings)
					&& !m_ClientMappings.ContainsKey(conflictCSVRow.ClientNumber)
					&& ImportClient(conflictCSVRow, entity, actorId) == 0)
			{
				return Status.UnknownError;
			}

			return Status.Ok;
		}

		private int ImportClient(ConflictCSVRow conflictCSVRow, ConflictEntity entity, int actorId)
		{
			var client = new DataObjects.ConflictClient(entity.Context)
			{
				ActorId = actorId,
				ClientNumber = conflictCSVRow.ClientNumber,
				ExternalId = ++m_ClientExternalId,
				EntityId = entity.Id,
			};

			var status = client.Save();
			if (status != Status.Ok)
			{
				return 0;
			}

			// Registered only after a successful save, so a failed client is not left in the map.
			m_ClientMappings.Add(conflictCSVRow.ClientNumber, client.Id);

			return client.Id;
		}

		private bool IsClient(CsvRow row, Dictionary<string, int> systemRelationMappings)
		{
			return GetSystemMapping(row, systemRelationMappings) == IntervenorRoleSystemIds.Client;
		}

		private bool IsERC(CsvRow row, Dictionary<string, int> systemRelationMappings)
		{
			return GetSystemMapping(row, systemRelationMappings) == IntervenorRoleSystemIds.ClientResponsible;
		}

		private bool IsERD(CsvRow row, Dictionary<string, int> systemRelationMappings)
		{
			return GetSystemMapping(row, systemRelationMappings) == IntervenorRoleSystemIds.MatterResponsible;
		}

		private bool IsRespondant(CsvRow row, Dictionary<string, int> systemRelationMappings)
		{
			return GetSystemMapping(row, systemRelationMappings) == IntervenorRoleSystemIds.Respondent;
		}

		private int GetSystemMapping(CsvRow row, Dictionary<string, int> systemRelationMappings)
		{
			var relationValue = 0;
			// The role is read from the current-language column, falling back to the other one. A
			// role missing from the mapping leaves 0.
			_ = systemRelationMappings.TryGetValue((row[m_relationColumn]).Coalesce(row[m_alternateRelationColumn])
				, out relationValue);

			return relationValue;
		}

		/// <summary>
		/// Key built from both role columns, each empty one taking the other as the stored
		/// descriptions do. For example, role_fr "Client" with an empty role_en gives "Client|Client".
		/// </summary>
		private string GetRelationKey(ConflictCSVRow conflictCSVRow)
		{
			return conflictCSVRow.RelationFr.Coalesce(conflictCSVRow.RelationEn) + "|" + conflictCSVRow.RelationEn.Coalesce(conflictCSVRow.RelationFr);
		}

		/// <summary>
		/// New relations are always typed Adversary. The "sys" text repeats the French-first value.
		/// </summary>
		private int ImportRelation(ConflictCSVRow conflictCSVRow, ConflictEntity entity, string relationKey)
		{
			var relation = new ConflictRelation(entity.Context)
			{
				Type = MatterActorRelationType.Adversary,
				Description = new Dictionary<string, string>()
				{
					{"fr",  conflictCSVRow.RelationFr.Coalesce(conflictCSVRow.RelationEn) },
					{"en",  conflictCSVRow.RelationEn.Coalesce(conflictCSVRow.RelationFr) },
					{ "sys",  conflictCSVRow.RelationFr.Coalesce(conflictCSVRow.RelationEn) }
				},
				ExternalId = ++m_RelationExternalId,
				EntityId = entity.Id
			};

			var status = relation.Save();
			if (status != Status.Ok)
			{
				return 0;
			}

			// Keyed the same way FillRelationMappings keys stored relations, since both sides
			// combine the same fr and en values.
			m_RelationMappings.Add(GetRelationKey(conflictCSVRow), relation.Id);

			return relation.Id;
		}

		private int ImportMatter(ConflictCSVRow conflictCSVRow, ConflictEntity entity)
		{
			var matter = new ConflictMatter(entity.Context);

			SetMatter(conflictCSVRow, entity, matter);

			// A matter type is attached only when at least one of its two columns has text;
			// otherwise MatterTypeId is left unset.
			if (!string.IsNullOrWhiteSpace(conflictCSVRow.MatterTypeFr) || !string.IsNullOrWhiteSpace(conflictCSVRow.MatterTypeEn))
			{
				matter.MatterTypeId = ImportMatterType(conflictCSVRow, entity);
			}

			var status = matter.Save();
			if (status != Status.Ok)
			{
				return 0;
			}

			m_MatterMappings.Add(conflictCSVRow.MatterNumber, matter.Id);

			return matter.Id;
		}

		private string GetMatterTypeKey(ConflictCSVRow conflictCSVRow)
		{
			// Uses the same fr|en combination stored in ConflictMatterType.Value, so
			// FillMatterTypeMappings rebuilds identical keys from saved types.
			return conflictCSVRow.MatterTypeFr.Coalesce(conflictCSVRow.MatterTypeEn) + "|" + conflictCSVRow.MatterTypeEn.Coalesce(conflictCSVRow.MatterTypeFr);
		}

		private int ImportMatterType(ConflictCSVRow conflictCSVRow, ConflictEntity entity)
		{
			var matterTypeId = 0;

			var key = GetMatterTypeKey(conflictCSVRow);
			// Matter types are shared: a key seen before reuses its id. A failed save returns 0,
			// which becomes the matter's MatterTypeId.
			if (!m_MatterTypeMappings.TryGetValue(key, out matterTypeId))
			{
				var matterType = new ConflictMatterType(entity.Context)
				{
					Value = new Dictionary<string, string>()
					{
						{"fr",  conflictCSVRow.MatterTypeFr.Coalesce(conflictCSVRow.MatterTypeEn) },
						{"en",  conflictCSVRow.MatterTypeEn.Coalesce(conflictCSVRow.MatterTypeFr) },
						{ "sys",  conflictCSVRow.MatterTypeFr.Coalesce(conflictCSVRow.MatterTypeEn) }
					},
					ExternalId = ++m_MatterTypeExternalId,
					EntityId = entity.Id
				};

				var status = matterType.Save();
				if (status != Status.Ok)
				{
					return 0;
				}

				matterTypeId = matterType.Id;
				m_MatterTypeMappings.Add(key, matterTypeId);
			}

			return matterTypeId;
		}

		private void SetMatter(ConflictCSVRow conflictCSVRow, ConflictEntity entity, ConflictMatter conflictMatter)
		{
			conflictMatter.MatterNumber = conflictCSVRow.MatterNumber;
			conflictMatter.Description = conflictCSVRow.MatterDescription;
			conflictMatter.OpenedOn = conflictCSVRow.MatterOpeningDate;
			conflictMatter.ClosedOn = conflictCSVRow.MatterClosingDate;

			// An ExternalId is given only to a matter that has none, so updated matters keep their
			// original ExternalId.
			if (conflictMatter.ExternalId == 0)
			{
				conflictMatter.ExternalId = ++m_MatterExternalId;
			}

			conflictMatter.EntityId = entity.Id;
		}

		private int ImportActor(ConflictCSVRow conflictCSVRow, ConflictEntity entity)
		{
			var conflictActor = new ConflictActor(entity.Context);

			SetActor(conflictCSVRow, entity, conflictActor);

			var status = conflictActor.Save();
			if (status != Status.Ok)
			{
				return 0;
			}

			// The actor is added to the map before its IdMapping is saved. That IdMapping, stored
			// under the entity-specific external name, is what FillActorMappings reads back in
			// later update runs.
			m_ActorMappings.Add(conflictCSVRow.PersonUniqueId, conflictActor.Id);

			var idMapping = new IdMapping(entity.Context)
			{
				ExternalName = GetIdMappingExternalName(entity),
				ExternalClassId = conflictActor.ClassId.ToString(),
				ExternalId = conflictCSVRow.PersonUniqueId,
				ObjectClassId = conflictActor.ClassId,
				ObjectId = conflictActor.Id
			};

			status = idMapping.Save();
			if (status != Status.Ok)
			{
				return 0;
			}

			return conflictActor.Id;
		}

		private void SetActor(ConflictCSVRow conflictCSVRow, ConflictEntity entity, ConflictActor conflictActor)
		{
			conflictActor.Name = conflictCSVRow.PersonName;
			conflictActor.Type = GetActorType(conflictCSVRow);
			conflictActor.Address = conflictCSVRow.PersonAddress;
			// Other names are split on '|' with empty parts dropped; for example, "A||B|" gives
			// ["A", "B"]. An empty column gives null.
			conflictActor.OtherNames = !String.IsNullOrEmpty(conflictCSVRow.PersonOtherNames) ? conflictCSVRow.PersonOtherNames.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries) : null;
			if (conflictActor.ExternalId == 0)
			{
				conflictActor.ExternalId = ++m_ActorExternalId;
			}

			conflictActor.EntityId = entity.Id;
			conflictActor.StartDate = conflictCSVRow.PersonStartDate;
		}

		private string GetIdMappingExternalName(ConflictEntity entity)
		{
			// The entity id makes the external name unique per entity, so each entity's person ids
			// are kept apart in IdMapping.
			return $"ExternalConflict_{entity.Id}";
		}

		private ActorType GetActorType(ConflictCSVRow conflictCSVRow)
		{
			// Only lowercase m, p and g match here. Any other value, including an uppercase
			// letter, falls through to Physical.
			switch (conflictCSVRow.PersonType)
			{
				case "m":
					return ActorType.Moral;
				case "p":
					return ActorType.Physical;
				case "g":
					return ActorType.Group;
			}

			return ActorType.Physical;
		}

		/// <summary>
		/// Always returns true; row problems are reported only through m_RowValidationMessages,
		/// which IsValid inspects after the scan.
		/// </summary>
		private bool ValidateRow(CsvRow row, int lineNumber)
		{
			if (String.IsNullOrWhiteSpace(row[c_PersonUniqueId]))
			{
				m_RowValidationMessages.Add(String.Format(ConflictStrings.CSVValueRequired, c_PersonUniqueId));
			}

			if (String.IsNullOrWhiteSpace(row[c_MatterNumber]))
			{
				m_RowValidationMessages.Add(String.Format(ConflictStrings.CSVValueRequired, c_MatterNumber));
			}

			// A role is required in at least one language. The message names role_fr even when
			// both are empty.
			if (String.IsNullOrWhiteSpace(row[c_RelationRoleFr]) && String.IsNullOrWhiteSpace(row[c_RelationRoleEn]))
			{
				m_RowValidationMessages.Add(String.Format(ConflictStrings.CSVValueRequired, c_RelationRoleFr));
			}

			if (String.IsNullOrWhiteSpace(row[c_PersonType]) || !m_PersonTypes.Contains(row[c_PersonType].ToLower()))
			{
				m_RowValidationMessages.Add(String.Format(ConflictStrings.CSVInvalidPersonType, c_PersonType));
			}

			if (!ValidateDate(row, c_MatterOpeningDate))
			{
				m_RowValidationMessages.Add(String.Format(ConflictStrings.CSVInvalidDateFormat, c_MatterOpeningDate));
			}

			if (!ValidateDate(row, c_MatterClosingDate))
			{
				m_RowValidationMessages.Add(String.Format(ConflictStrings.CSVInvalidDateFormat, c_MatterClosingDate));
			}

			if (String.IsNullOrWhiteSpace(row[c_RelationIsOpposingParty]) || !m_PossiblesBoolean.Contains(row[c_RelationIsOpposingParty].ToLower()))
			{
				m_RowValidationMessages.Add(String.Format(ConflictStrings.CSVInvalidBoolean, c_RelationIsOpposingParty));
			}

			// Roles are collected only while no row so far has produced a message, so after the
			// first bad row no further roles are added.
			if (!m_RowValidationMessages.Any())
			{
				m_Relations.Add((row[m_relationColumn]).Coalesce(row[m_alternateRelationColumn]));
			}

			return true;
		}

		private bool ValidateDate(CsvRow row, string column)
		{
			var colValue = row[column];
			// A blank date passes. Otherwise it must match yyyy-MM-dd exactly in the invariant
			// culture, so a one-digit month or day fails.
			if (!String.IsNullOrWhiteSpace(colValue) && !(DateTime.TryParseExact(colValue, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateTime)))
			{
				return false;
			}

			return true;
		}

		private void FillActorMappings(ConflictEntity conflictEntity)
		{
			var mappings = BTIdMapping.GetIdMappings(conflictEntity.Context, ClassIds.Get(typeof(ConflictActor)), GetIdMappingExternalName(conflictEntity));
			foreach (var mapping in mappings)
			{
				// The indexer overwrites instead of adding, so a repeated external id keeps the
				// last mapping loaded.
				m_ActorMappings[mapping.ExternalId] = mapping.ObjectId;
			}
		}

		private void FillMattterMappings(ConflictEntity conflictEntity)
		{
			var matterCollection = new ConflictMatterCollection(conflictEntity.Context);
			matterCollection.Load(new Criterion(ConflictEntities.Matter, ConflictMatterAttributes.EntityId, conflictEntity.Id));

			foreach (var matter in matterCollection)
			{
				m_MatterMappings[matter.MatterNumber] = matter.Id;
			}
		}

		private void FillClientMappings(ConflictEntity conflictEntity)
		{
			var clientCollection = new ConflictClientCollection(conflictEntity.Context);
			clientCollection.Load(new Criterion(ConflictEntities.Client, ConflictClientAttributes.EntityId, conflictEntity.Id));

			foreach (var client in clientCollection)
			{
				m_ClientMappings[client.ClientNumber] = client.Id;
			}
		}

		private void FillRelationMappings(ConflictEntity conflictEntity)
		{
			var relationCollection = new ConflictRelationCollection(conflictEntity.Context);
			relationCollection.Load(new Criterion(ConflictEntities.Relation, ConflictRelationAttributes.EntityId, conflictEntity.Id));

			foreach (var relation in relationCollection)
			{
				m_RelationMappings[GetRelationKey(relation)] = relation.Id;
			}
		}

		private void FillMatterTypeMappings(ConflictEntity conflictEntity)
		{
			var matterTypeCollection = new ConflictMatterTypeCollection(conflictEntity.Context);
			matterTypeCollection.Load(new Criterion(ConflictEntities.MatterType, ConflictMatterTypeAttributes.EntityId, conflictEntity.Id));

			foreach (var matterType in matterTypeCollection)
			{
				// Builds keys from the stored fr and en values, matching GetMatterTypeKey for
				// types this importer saved.
				m_MatterTypeMappings[matterType.Value["fr"] + "|" + matterType.Value["en"]] = matterType.Id;
			}
		}

		private string GetRelationKey(ConflictRelation relation)
		{
			return relation.Description["fr"] + "|" + relation.Description["en"];
		}

		/// <summary>
		/// Looks the matter up by entity and number and falls back to a new matter when none is
		/// found. Only that new case changes m_MatterMappings.
		/// </summary>
		private Status UpdateMatter(ConflictCSVRow conflictCSVRow, ConflictEntity entity, string matterNumber)
		{
			var isNew = false;
			var conflictMatter = BTConflictMatter.GetMatter(entity.Context, entity.Id, matterNumber);
			if (conflictMatter is null)
			{
				conflictMatter = new ConflictMatter(entity.Context);
				isNew = true;
			}

			SetMatter(conflictCSVRow, entity, conflictMatter);

			var status = conflictMatter.Save();
			if (status == Status.Ok && isNew)
			{
				m_MatterMappings[conflictCSVRow.MatterNumber] = conflictMatter.Id;
			}

			return status;
		}

		private Status UpdateActor(ConflictCSVRow conflictCSVRow, ConflictEntity entity, int actorId)
		{
			var isNew = false;
			// When the mapped actor can no longer be loaded, a new actor is created. The stale
			// IdMapping for the old id is deleted and replaced with one pointing at the new actor.
			var conflictActor = Singleton<ConflictActorCreator>.Instance.Create(actorId, entity.Context);
			if (conflictActor is null)
			{
				conflictActor = new ConflictActor(entity.Context);
				isNew = true;
			}

			SetActor(conflictCSVRow, entity, conflictActor);

			var status = conflictActor.Save();
			if (status == Status.Ok && isNew)
			{
				m_ActorMappings[conflictCSVRow.PersonUniqueId] = conflictActor.Id;
				var mapping = BTIdMapping.GetIdMapping(entity.Context, GetIdMappingExternalName(entity), conflictActor.ClassId, actorId);
				mapping.Delete();

				var idMapping = new IdMapping(entity.Context)
				{
					ExternalName = GetIdMappingExternalName(entity),
					ExternalClassId = conflictActor.ClassId.ToString(),
					ExternalId = conflictCSVRow.PersonUniqueId,
					ObjectClassId = conflictActor.ClassId,
					ObjectId = conflictActor.Id
				};

				status = idMapping.Save();
			}

			return status;
		}

		private ConflictMatterActor GetConflictMatterActor(ConflictEntity entity, int actorId, int matterId, int relationId)
		{
			var conflictMatterActorCollection = new ConflictMatterActorCollection(entity.Context);
			var criteria = new Criteria()
							.Add(new Criterion(ConflictEntities.MatterActor, ConflictMatterActorAttributes.ActorId, actorId), Criteria.LogicalOperartors.And)
							.Add(new Criterion(ConflictEntities.MatterActor, ConflictMatterActorAttributes.MatterId, matterId), Criteria.LogicalOperartors.And)
							.Add(new Criterion(ConflictEntities.MatterActor, ConflictMatterActorAttributes.RelationId, relationId), Criteria.LogicalOperartors.And);

			// A failed load is treated like no match, so the caller creates a new link.
			var status = conflictMatterActorCollection.Load(criteria);
			if (status != Status.Ok)
			{
				return null;
			}

			return conflictMatterActorCollection.FirstOrDefault();
		}

		/// <summary>
		/// Sorted by ExternalId descending, so the first item holds the entity's highest value,
		/// which becomes the counter's starting point. An entity without actors leaves the counter
		/// at 0.
		/// </summary>
		private void AdjustActorExternalId(ConflictEntity conflictEntity)
		{
			var conflictActorCollection = new ConflictActorCollection(conflictEntity.Context);
			conflictActorCollection.SortDescriptor = new SortDescriptor();
			conflictActorCollection.SortDescriptor.Add(ConflictEntities.Actor, ConflictActorAttributes.ExternalId, SortOrder.Descending);
			conflictActorCollection.Load(new Criterion(ConflictEntities.Actor, ConflictActorAttributes.EntityId, conflictEntity.Id), 0, 1);

			if (conflictActorCollection.Any())
			{
				m_ActorExternalId = conflictActorCollection.First().ExternalId;
			}
		}

		private void AdjustClientExternalId(ConflictEntity conflictEntity)
		{
			var conflictClientCollection = new ConflictClientCollection(conflictEntity.Context);
			conflictClientCollection.SortDescriptor = new SortDescriptor();
			conflictClientCollection.SortDescriptor.Add(ConflictEntities.Client, ConflictClientAttributes.ExternalId, SortOrder.Descending);
			conflictClientCollection.Load(new Criterion(ConflictEntities.Client, ConflictClientAttributes.EntityId, conflictEntity.Id), 0, 1);

			if (conflictClientCollection.Any())
			{
				m_ClientExternalId = conflictClientCollection.First().ExternalId;
			}
		}

		private void AdjustMatterExternalId(ConflictEntity conflictEntity)
		{
			var conflictMatterCollection = new ConflictMatterCollection(conflictEntity.Context);
			conflictMatterCollection.SortDescriptor = new SortDescriptor();
			conflictMatterCollection.SortDescriptor.Add(ConflictEntities.Matter, ConflictMatterAttributes.ExternalId, SortOrder.Descending);
			conflictMatterCollection.Load(new Criterion(ConflictEntities.Matter, ConflictMatterAttributes.EntityId, conflictEntity.Id), 0, 1);

			if (conflictMatterCollection.Any())
			{
				m_MatterExternalId = conflictMatterCollection.First().ExternalId;
			}
		}

		private void AdjustRelationExternalId(ConflictEntity conflictEntity)
		{
			var conflictRelationCollection = new ConflictRelationCollection(conflictEntity.Context);
			conflictRelationCollection.SortDescriptor = new SortDescriptor();
			conflictRelationCollection.SortDescriptor.Add(ConflictEntities.Relation, ConflictRelationAttributes.ExternalId, SortOrder.Descending);
			conflictRelationCollection.Load(new Criterion(ConflictEntities.Relation, ConflictRelationAttributes.EntityId, conflictEntity.Id), 0, 1);

			if (conflictRelationCollection.Any())
			{
				m_RelationExternalId = conflictRelationCollection.First().ExternalId;
			}
		}

		private void AdjustMatterTypeExternalId(ConflictEntity conflictEntity)
		{
			var conflictMatterTypeCollection = new ConflictMatterTypeCollection(conflictEntity.Context);
			conflictMatterTypeCollection.SortDescriptor = new SortDescriptor();
			conflictMatterTypeCollection.SortDescriptor.Add(ConflictEntities.MatterType, ConflictMatterTypeAttributes.ExternalId, SortOrder.Descending);
			conflictMatterTypeCollection.Load(new Criterion(ConflictEntities.MatterType, ConflictMatterTypeAttributes.EntityId, conflictEntity.Id), 0, 1);

			if (conflictMatterTypeCollection.Any())
			{
				m_MatterTypeExternalId = conflictMatterTypeCollection.First().ExternalId;
			}
		}

		#region Private Properties

		private Logger Log
		{
			get
			{
				// The logger is created on first use and reused afterwards.
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("ConflictCSVImporter");
				}

				return m_logger;
			}
		}

		#endregion

		/// <summary>
		/// Snapshot of one row's columns, read by column name. Dates become null when blank or not
		/// in yyyy-MM-dd, and is_opposing_party becomes a bool with false as the default.
		/// </summary>
		private class ConflictCSVRow
		{
			public ConflictCSVRow(CsvRow row)
			{
				PersonUniqueId = row[c_PersonUniqueId];
				PersonType = row[c_PersonType];
				PersonName = row[c_PersonName];
				PersonAddress = row[c_PersonAddress];
				PersonOtherNames = row[c_PersonOtherNames];
				PersonStartDate = ParseDate(row[c_PersonStartDate]);
				MatterNumber = row[c_MatterNumber];
				MatterDescription = row[c_MatterDescription];
				MatterOpeningDate = ParseDate(row[c_MatterOpeningDate]);
				MatterClosingDate = ParseDate(row[c_MatterClosingDate]);
				MatterTypeFr = row[c_MatterTypeFr];
				MatterTypeEn = row[c_MatterTypeEn];
				ClientNumber = row[c_ClientNumber];
				ClientNumber = row[c_ClientNumber];
				RelationFr = row[c_RelationRoleFr];
				RelationEn = row[c_RelationRoleEn];
				IsOpposingParty = row[c_RelationIsOpposingParty].ToBool(false);
				RelatedToPersonUID = row[c_RelationRelatedToPersonUID];
			}

			#region Public Properties

			public string PersonUniqueId { get; set; }

			public string PersonType { get; set; }

			public string PersonName { get; set; }

			public string PersonAddress { get; set; }

			public string PersonOtherNames { get; set; }

			public DateTime? PersonStartDate { get; set; }

			public string MatterNumber { get; set; }

			public string MatterDescription { get; set; }

			public DateTime? MatterOpeningDate { get; set; }

			public DateTime? MatterClosingDate { get; set; }

			public string MatterTypeFr { get; set; }

			public string MatterTypeEn { get; set; }

			public string ClientNumber { get; set; }

			public string RelationFr { get; set; }

			public string RelationEn { get; set; }

			public bool IsOpposingParty { get; set; }

			public string RelatedToPersonUID { get; set; }

			#endregion

			/// <summary>
			/// Uses the same exact format as ValidateDate, so dates that passed validation parse
			/// here.
			/// </summary>
			private DateTime? ParseDate(string rawDate)
			{
				if (string.IsNullOrWhiteSpace(rawDate))
				{
					return null;
				}

				if (DateTime.TryParseExact(rawDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateTime))
				{
					return dateTime;
				}

				return null;
			}
		}
	}
}
