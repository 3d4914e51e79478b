/*
 * Creates, checks and seeds the application's PostgreSQL database, and also holds small helpers
 * for changing object class ids, grouping error messages and ordering business objects.
 * CreateEmptyDB resolves an instance's configuration path, CreateEmptyDBFromConfigPath loads that
 * configuration, and CreateDB does the work through an admin login on the maintenance "postgres"
 * database. The InititaliseEmptyDB overloads each build a Context and pass it to the Context
 * overload, which seeds the first office record. Creation and seeding both clear the shared
 * ConnectionPool singleton. Failures come back as a false result with a message in the error out
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Utils;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.BusinessTools
{
	public static class BTMisc
	{
		/// <summary>
		/// The path is checked before the configuration is loaded, so an empty path and a missing
		/// file each get their own message; its connection values are then passed to CreateDB with
		/// the default UTF8 encoding and no backup.
		/// </summary>
		public static bool CreateEmptyDBFromConfigPath(string configPath, out string error)
		{
			error = "";
			if (String.IsNullOrEmpty(configPath))
			{
				error = "configPath can't be null or empty"; return false;
			}
			if (!File.Exists(configPath))
			{
				error = string.Format("Configuration file not found '{0}'", configPath); return false;
			}
			ApplicationConfig config = ApplicationConfig.CreateInstance(configPath);
			return CreateDB(config.DatabaseName, config.Host, config.Port, config.DbUserName, config.DbPassword, out error);
		}
		/// <summary>
		/// Steps run in order: admin login on "postgres", existence check, CREATE DATABASE, then a
		/// second login on the new database for the optional restore, Initialize and base schema
		/// registration. The first step that fails sets error and returns false, and any
		/// exception's message becomes the error.
		/// </summary>
		public static bool CreateDB(string dbName, string host, int port, string user, string password, out string error, string encoding = "UTF8", string backupPath = "")
		{
			error = "";
			var internalLogin = new User("", user, password.ToSecureString());
			internalLogin.IsInternal = true;
			// The shared pool is cleared first, and both descriptors below set
			// ConnectionPoolDisabled.
			Singleton<ConnectionPool>.Instance.ClearAll();
			var storage = new PostgresDbStorage(new PostgresDb("postgres", true), new PostgresConnectionDescriptor(host, port) { ConnectionPoolDisabled = true });
			PostgresDbStorage databaseStorage = null;
			try
			{
				if (storage.Login(internalLogin)) //database access as admin
				{
					storage.Open(true);
					// An existing database counts as a failure and is not reused; calling twice
					// with the same name fails the second time.
					if (storage.IsDatabaseExist(dbName))
					{
						error = String.Format("the database {0} already exists.", dbName);
						return false;
					}
					Dictionary<string, string> dbOptions = new Dictionary<string, string>();
					dbOptions.Add("ENCODING", encoding);
					// PostgreSQL allows an encoding that differs from the template's only when
					// copying template0, so "UTF8" uses template1 and any other value, such as
					// "LATIN1", uses template0.
					dbOptions.Add("TEMPLATE", encoding.Equals("UTF8") ? "template1" : "template0");
					dbOptions.Add("OWNER", "postgres");
					var status = storage.CreateDatabase(dbName, dbOptions);
					if (status != Status.OK)
					{
						error = "An error occured while creating the empty database."; return false;
					}

					// The admin connection is closed before the new database is opened; the
					// finally block closes it as well if an earlier return left it open.
					storage.Close();

					databaseStorage = new PostgresDbStorage(new PostgresDb(dbName, true), new PostgresConnectionDescriptor(host, port) { ConnectionPoolDisabled = true });
					if (!databaseStorage.Login(internalLogin))
					{
						error = "Invalid database credentials."; return false;
					}
					// A restore runs only when backupPath is non-empty, and it runs before
					// Initialize and schema registration.
					if (!String.IsNullOrEmpty(backupPath) && !databaseStorage.Restore(backupPath))
					{
						error = "Could not restore backup."; return false;
					}



					// Initialize and RegisterSchema failures report the same message.
					if (!databaseStorage.Initialize(null, true))
					{
						error = "Could not create BaseSchema.";
						return false;
					}
					status = databaseStorage.RegisterSchema(new BaseSchema_1_0());
					if (status != Status.OK)
					{
						error = "Could not create BaseSchema.";
						return false;
					}
				}
				else
				{
					error = "Invalid postgres credentials.";
					return false;
				}
			}
			catch (Exception e)
			{ error = e.Message; return false; }
			finally
			{
				// The finally block runs on every early return and on exceptions, and closes
				// whichever storage is still open.
				if (storage.IsOpen())
				{
					storage.Close();
				}
				if (databaseStorage != null && databaseStorage.IsOpen())
				{
					databaseStorage.Close();
				}
			}
			return true;
		}

		public static bool CreateEmptyDB(string instance, out string error)
		{
			error = "";
			string configPath = JCPathHelper.GetConfigFromInstance(instance);
			return CreateEmptyDBFromConfigPath(configPath, out error);
		}

		/// <summary>
		/// Builds the Context from the instance's configuration with a JCDb factory, then applies
		/// the Context overload.
		/// </summary>
		public static bool InititaliseEmptyDB(string instance, out string error, IJCProgress progress, string dbKind, bool createInfoBurreau = true)
		{
			Context context = ContextHelper.CreateContextFromInstance(instance, null, (x) => new JCDb(x, true), progress, true);
			error = "";
			return InititaliseEmptyDB(context, out error, progress, dbKind, createInfoBurreau);
		}

		public static bool InititaliseEmptyDB(string dbName, string host, int port, string user, string password, out string error, IJCProgress progress, string dbKind, bool createInfoBurreau = true)
		{
			Context context = ContextHelper.CreateContext(user, password.ToSecureString(), null, host, port, new JCDb(dbName, true), progress, true);
			error = "";
			return InititaliseEmptyDB(context, out error, progress, dbKind, createInfoBurreau);
		}

		/// <summary>
		/// Sets the application version and data kind on the core module; then, when
		/// createInfoBurreau is true and no actor other than courthouses exists, it saves a moral
		/// actor named "Bureau" with a headquarters address and an InfoBureau "HQ". Sequence
		/// definitions and number expressions are then pointed at that InfoBureau. The else-if
		/// chain keeps only the first failure message, and success means error is still empty.
		/// </summary>
		public static bool InititaliseEmptyDB(Context context, out string error, IJCProgress progress, string dbKind, bool createInfoBurreau = true)
		{
			error = "";
			if (context != null)
			{
				CoreModule coreModule = CoreModule.GetCoreModule(context);
				var v = JCVersionHelper.GetExeVersion();
				// The version is only written when the executable version could be read.
				if (coreModule != null && v != default(Version))
				{
					coreModule.SetAppVersion(v);
				}
				// If the data kind cannot be set, no actor or office record is created.
				if (!coreModule.SetDataKind(dbKind))
				{
					error = "Impossible de spécifier le type d'entité.";
				}
				else if (createInfoBurreau)
				{
					var actors = new ActorCollection(context);
					// Only actors whose type is not Courthouse are counted, so courthouse actors
					// alone do not block seeding.
					actors.Load(new Criterion(BusinessEntity.Actor, ActorAttributes.Type, ActorType.Courthouse, Criterion.Operators.NotEqual));
					if (actors.Count == 0)
					{
						var actor = new MoralActor(context, ActorType.Moral);
						actor.Language = new JCLanguage(context.Culture.TwoLetterISOLanguageName);
						actor.Name = "Bureau";
						actor.NameEn = "Office";

						Address repAddress = new NorthAmericanAddress(actor, context);
						((NorthAmericanAddress)repAddress).CivicAddress = "1234 Office street";
						((NorthAmericanAddress)repAddress).City = "Québec";
						((NorthAmericanAddress)repAddress).DivisionId = 9;
						((NorthAmericanAddress)repAddress).CountryId = 38;
						repAddress.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("moral_address_type", MoralActorAddressSystemIds.Headquarters, context, true);
						actor.Addresses.Add(repAddress);
						Status status = actor.Save();
						if (status != Status.OK)
						{
							error = "Impossible de créer la personne 'Bureau'";
						}
						else
						{
							InfoBureau info = new InfoBureau(context);
							info.ActorRef = actor;
							info.AddressRef = repAddress;
							info.Identifiant = "HQ";
							info.CurrencyId = 7;
							status = info.Save();
							if (status != Status.OK)
							{
								error = "Impossible de créer l'info bureau";
							}
							else if (BTSequenceDef.SetInfoBureauOnAll(info) != Status.OK)
							{
								error = "Incaoable d'associer les séquence de numéros avec le bureau info";
							}
							else if (BTNumberExpression.SetInfoBureauOnAll(info) != Status.OK)
							{
								error = "Incaoable d'associer les expressions de numéros avec le bureau info";
							}
						}
					}
					else
					{
						// Any other existing actor makes seeding fail, even though the data kind
						// was already set above.
						error = "La base de donnée contient deja des acteurs";
					}
				}
			}
			else
			{
				error = "Impossible d'initialiser le context";
			}
			// The pool and cache are cleared on every path, success or failure, before the result
			// is taken from error.
			Singleton<ConnectionPool>.Instance.ClearAll();
			Singleton<JCCache>.Instance.ClearAll();
			return String.IsNullOrEmpty(error);
		}

		/// <summary>
		/// Change the classId of an objectId (caution: This method may caused instability in the database)
		/// </summary>
		/// <param name="context"></param>
		/// <param name="oldClassId"></param>
		/// <param name="newClassId"></param>
		/// <param name="objectId"></param>
		/// <returns>Status: OK = Change can be applied, otherwise Status.ERROR</returns>
		public static Status UpdateObjectClassId(Context context, int oldClassId, int newClassId, int objectId)
		{
			return ObjectClassIdUpdaters.Update(context, oldClassId, newClassId, objectId);
		}

		/// <summary>
		/// Change the classId and the new objectId of an object (This method may caused instability in the database)
		/// </summary>
		/// <param name="context"></param>
		/// <param name="oldClassId"></param>
		/// <param name="newClassId"></param>
		/// <param name="objectId"></param>
		/// <param name="newObjectId"></param>
		/// <returns>Status: OK = Change can be applied, otherwise Status.ERROR</returns>
		public static Status UpdateObjectClassIdAndId(Context context, int oldClassId, int newClassId, int objectId, int newObjectId)
		{
			return ObjectClassIdUpdaters.Update(context, oldClassId, newClassId, objectId, newObjectId);
		}

		/// <summary>
		/// Delete visits, accesses, tags, etc... of an object
		/// </summary>
		/// <param name="context"></param>
		/// <param name="classId"></param>
		/// <param name="objectId"></param>
		/// <returns>Status: OK = Change can be apply, otherwise Status.ERROR</returns>
		public static Status DeleteObjectRefbyClassId(Context context, int classId, int objectId)
		{
			return ObjectClassIdUpdaters.Delete(context, classId, objectId);
		}

		/// <summary>
		/// An empty or missing path gives false, the same result as a database that does not exist.
		/// </summary>
		public static bool IsDBExists(string configPath)
		{
			if (String.IsNullOrEmpty(configPath))
			{
				return false;
			}
			if (!File.Exists(configPath))
			{
				return false;
			}
			ApplicationConfig config = ApplicationConfig.CreateInstance(configPath);
			return IsDBExists(config);
		}

		/// <summary>
		/// True only when the admin login on "postgres" succeeds and the configured database name
		/// exists; a failed login or any exception also gives false, and the connection is closed
		/// in finally.
		/// </summary>
		public static bool IsDBExists(ApplicationConfig config)
		{
			if (config == null)
			{
				return false;
			}
			var internalLogin = new User("", config.DbUserName, config.DbPassword.ToSecureString()) { IsInternal = true };
			var storage = new PostgresDbStorage(new PostgresDb("postgres", true), new PostgresConnectionDescriptor(config.Host, config.Port) { ConnectionPoolDisabled = true });

			try
			{
				if (storage.Login(internalLogin)) //database access as admin
				{
					storage.Open(true);
					if (!storage.IsDatabaseExist(config.DatabaseName))
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			catch (Exception)
			{ return false; }
			finally
			{
				if (storage.IsOpen())
				{
					storage.Close();
				}
			}
			return true;
		}

		/// <summary>
		/// Counts duplicates and writes one line per distinct entry, each starting with separator
		/// and followed by its count in parentheses when it appears more than once; an empty list
		/// gives an empty string.
		/// </summary>
		public static string FormatErrorMsg(List<string> invalidJaltetroDocs, string separator, int errorLevel = 0)
		{
			string errorMsgTreatment = string.Empty;

			Dictionary<string, int> invalidJaltetroDocsGrouped = new Dictionary<string, int>();

			foreach (string jaltetroDocNr in invalidJaltetroDocs)
			{
				int nrOfOccurence;
				if (invalidJaltetroDocsGrouped.TryGetValue(jaltetroDocNr, out nrOfOccurence))
				{
					invalidJaltetroDocsGrouped[jaltetroDocNr] = nrOfOccurence + 1;
				}
				else
				{
					invalidJaltetroDocsGrouped.Add(jaltetroDocNr, 1);
				}
			}

			if (invalidJaltetroDocsGrouped.Count > 0)
			{
				// Example: ["A", "B", "A"] with separator "- " gives "- A (2)", a newline, then "-
				// B".
				errorMsgTreatment = separator + String.Join(Environment.NewLine + separator, invalidJaltetroDocsGrouped.Select(x => x.Value > 1 ? string.Format("{0} ({1})", x.Key, x.Value) : x.Key));


			}

			return errorMsgTreatment;
		}

		/// <summary>
		/// Items are returned unchanged when the sequence is empty or any item is not
		/// IRankableObject; otherwise they are sorted by Rank, or by Id when orderByDefaultRank is
		/// true. The sequence is enumerated more than once.
		/// </summary>
		public static IEnumerable<BusinessObject> GetBOOrderedItems(IEnumerable<BusinessObject> items, bool orderByDefaultRank = false)
		{
			if (items.Any(x => !(x is IRankableObject))
				|| !items.Any())
			{
				return items;
			}
			if (!orderByDefaultRank)
			{
				return items.OrderBy(x => (x as IRankableObject).Rank);
			}
			return items.OrderBy(x => x.Id);
		}
	}
}
