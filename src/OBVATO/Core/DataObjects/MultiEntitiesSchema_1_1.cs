/*
 * Migration step of the multi_entities schema that follows MultiEntitiesSchema_1_0. Migrate runs
 * with a context built over the migration storage. It first creates an info bureau record, saving
 * an actor, its head-office address and then the bureau that refers to both. It then gives the
 * restricted-users role to user logins that have no role link. A failing status stops the step,
 * and exceptions are logged and turned into Status.Bug.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
	public sealed class MultiEntitiesSchema_1_1 : Schema
	{
		/// <summary>
		/// Hides the base constant and carries the same name that is given to the base constructor.
		/// </summary>
		public new const string c_name = "multi_entities";
		
        private Logger                  m_logger;

		public MultiEntitiesSchema_1_1():base("multi_entities")
		{
			AddParent("MultiEntitiesSchema_1_0");
		}
		
		protected override Status Migrate(DbStorage storage, IJCProgress progress)
		{
			Status result = Status.Ok;
			
			using (MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(Log, nameof(Migrate)))
			{
				try
				{
					// Objects saved below go through this context, so it must use the migration
					// storage.
					Context context = new Context();
					context.Storage = storage;

					// mise dans le contexte du contexte manquant
					context.CurrentUserCode = "jcupdate";

					// A null bureau means one of its three saves failed and was logged.
					var bureau = CreateInfoBureau(context);
					if (bureau == null)
						return Status.Bug;

					result = AssignRestrictedRole(context);
				}
				catch (Exception ex)
				{
					methodLogger.Error(ex.Message);
					result = Status.Bug;
				}
			}
			return result;
		}

		internal override DASchema GetDataAccessInstance(DbStorage storage)
		{
			return new DAMultiEntitiesSchema_1_1(storage);
		}

		private InfoBureau CreateInfoBureau(Context context)
		{
			InfoBureau bureau = null;

			using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, nameof(CreateInfoBureau)))
			{
				// The actor is saved first because the address is created with it as owner and the
				// bureau refers to it.
				var moralActor = new MoralActor(context, ActorType.Moral)
				{
					Name = "Bluefield Legal inc.",
					Language = new JCLanguage("fr")
				};

				Status status = moralActor.Save();
				if (status != Status.Ok)
				{
					logger.Error("Unable save an actor for Bluefield Legal!");
					return null;
				}

				var address = new NorthAmericanAddress(moralActor, context)
				{
					CivicAddress = "100, rue Exemple, Bureau 1",
					City = "Québec",
					Country = CountryCollection.Get(context).FirstOrDefault(x => x.Abbreviation.Equals("CA", StringComparison.InvariantCultureIgnoreCase)),
				};
				// Division and country come from lookups by abbreviation; the bureau also takes
				// its currency from that country.
				address.Division = address.Country.Divisions.FirstOrDefault(x => x.Abbreviation.Equals("QC", StringComparison.InvariantCultureIgnoreCase));
				address.PostalCode = new JCPostalCode("A1A 1A1", address.Country.Abbreviation);
				address.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(address.ListTypeName, MoralActorAddressSystemIds.Headquarters, context, true);
				address.Rank = 1;

				status = address.Save();
				if (status != Status.Ok)
				{
					logger.Error("Unable save the address of Bluefield Legal!");
					return null;
				}

				bureau = new InfoBureau(context);
				bureau.ActorRef = moralActor;
				bureau.CurrencyRef = address.Country.DefaultCurrency;
				bureau.Identifiant = "WEB";
				bureau.AddressRef = address;

				status = bureau.Save();
				if (status != Status.Ok)
				{
					logger.Error("Unable create the info bureau!");
					return null;
				}
			}
			return bureau;
		}

		private Status CreateDefaultEmployee(InfoBureau infoBurreau, Context context)
		{
			Status result = Status.Ok;
			return result;
		}

		private Status AssignRestrictedRole(Context context)
		{
			Status result = Status.Ok;

			using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, nameof(AssignRestrictedRole)))
			{
				UserLoginCollection users = new UserLoginCollection(context);
				result = users.Load();
				if (result != Status.Ok)
				{
					logger.Error("Unable to get user login collection!");
					return result;
				}

				// With no users there is nothing to assign, and Ok is returned.
				if (users.Count == 0)
					return result;

				// The role is looked up once. Users that already have any role link are left as
				// they are, and the first failing AddUser ends the loop with its status.
				Role role = BusinessTools.BTRole.GetBySystemId(RoleSystemId.RestrictedUsers, context);
				foreach(var user in users)
				{
					if (!user.RoleLinks.Any())
					{
						result = BusinessTools.BTRole.AddUser(role, user.Id, context);
						if (result != Status.Ok)
						{
							logger.Error("Unable to set restricted role on user id {0}!", user.Id);
							return result;
						}
					}
				}
			}
			return result;
		}

		private Logger Log
		{
			get
			{
				// The logger is created on first use and then reused.
				if (m_logger == null)
					m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.MultiEntitiesSchema_1_1");
				return m_logger;
			}
		}
	}
}
