/*
 * Builds a per-person report. It takes the actors named in ActorIds, or every actor when none are
 * given, and loads them page by page, sorted by name. For each actor it gathers every link to
 * other records into one list of implications. These links are corporate roles (with share
 * holdings for shareholders), intervenor and relation roles on matters, contacts, employer,
 * accountant, bank and incorporator records. Matter-bound links depend on GetMatter, which applies
 * the context's allowed-matter criteria. Progress is sized to the actor count and advanced once
 * per actor.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.ValriRio.Fields;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using System.Linq;
using System.Threading;
using System.Collections.Generic;

namespace OBVATO.Reporting.Builder
{
	/// <summary>
	/// Report builder whose data is one RpActorImplication per actor, each holding a flat list of
	/// RpMatterImplication rows flagged by kind.
	/// </summary>
	public class ActorImplicationReport : BaseReport, IReportBuilder
	{
		public ActorImplicationReport(Context context) : base(context)
		{
			Title = "Fiche d'une personne";
			SubTitle = "";
		}

		public override int GetReportSystemId()
		{
			return OBVATO.Classes.ReportSystemIds.ActorImplication;
		}

		public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
		{
			if (null != progress)
			{
				progress.Reset(JCReportingStrings.TxtGeneratingReport);
				// The progress label uses the template's name when a template with a name is
				// attached, otherwise the report title.
				progress.IncrementValue(null, null != TemplateRef && null != TemplateRef.Name ? TemplateRef.Name.Value : Title);
			}

			var resultData = new List<RpActorImplication>();

			SubTitle = BTRpData.GetStatsRestrictionsSubTitle(Context);

			// A null criterion means no restriction, so an empty or null ActorIds selects all
			// actors; GetCount builds the same criterion so both agree.
			var criterion = (null != ActorIds && 0 < ActorIds.Length) ? new Criterion(BusinessEntity.Actor, StandardAttributes.Id, ActorIds, Criterion.Operators.In) : null;
			var actors = new ActorCollection(Context);
			// This count sets both the progress maximum and the total that Paginate splits into
			// pages.
			var count = actors.QueryCount(criterion);

			if (null != progress)
			{
				progress.Maximum = count;
				progress.Value = 0;
			}
			// Each page gets a fresh collection sorted by name, so every offset/limit load uses
			// the same order.
			var data = EnumerableHelper.Paginate(count, (offset, limit) =>
			{
				actors = new ActorCollection(Context);
				actors.SortDescriptor.Add(BusinessEntity.Actor, StandardAttributes.Name);
				actors.Load(criterion, offset, limit);

				// Addresses, classifications, emails, phones and properties are fetched once per
				// page for all its actors before the page is handed to the loop.
				actors.FetchAddresses();
				actors.FetchClassifications();
				actors.FetchEmails();
				actors.FetchPhones();
				actors.FetchProperties();

				return actors;
			});

			foreach (var actor in data)
			{
				var actorRpData = new RpActorImplication(actor);

				var listCorpoActors = new CorpoActorCollection(Context);
				// Loads every corporate role this actor holds, one implication per role.
				listCorpoActors.Load(new Criterion(CorporateEntities.CorpoActor, CorpoActorAttributes.ActorId, actor.Id), 0, 0);

				foreach (CorpoActor corpoActor in listCorpoActors)
				{
					var implication = new RpMatterImplication() { IsCorpoRole = true };

					if (null != corpoActor.TitleRef)
					{
						implication.Title = corpoActor.TitleRef.ToString();
						implication.TitleSystemId = corpoActor.TitleRef.SystemId;

						// The function is kept only when it belongs to the chosen title, i.e. its
						// ParentId equals the title's Id; otherwise Function stays unset.
						if (null != corpoActor.FunctionRef && corpoActor.FunctionRef.ParentId == corpoActor.TitleRef.Id)
							implication.Function = corpoActor.FunctionRef.ToString();
					}

					implication.Start = corpoActor.Start;
					implication.End = corpoActor.End;
					if (null != corpoActor.Corporate && null != corpoActor.Corporate.Actor)
					{
						implication.RelatedTo = corpoActor.Corporate.Actor.DisplayName;
						// When the matter is missing or not allowed, GetMatter returns null; the
						// role is still listed, just without Matter, unlike intervenor and
						// relation rows, which are dropped.
						var matter = GetMatter(corpoActor.Corporate.Actor.MinuteBookId);
						if (null != matter)
						{
							implication.Matter = RpMatterInfos.CreateWithCache(matter);
						}
					}

					// Only shareholder roles get share details.
					if (implication.IsCorpoShareholder)
					{
						var shGenerator = new ShareholderReportGenerator(corpoActor.Corporate);
						// Share totals are computed for the whole corporation, then narrowed to
						// rows whose shareholder is this actor.
						var shPerCatPerSh = shGenerator.GetSharesPerCategoryPerShareholder();

						foreach (var shInfo in shPerCatPerSh.Results.Where(x => x.Shareholder.ActorId == actor.Id))
						{
							foreach (var categ in shInfo.SharesPerCategory)
							{
								var shares = new RpImplicationShares();
								shares.CategName = categ.Category.Name;
								shares.CategFullName = categ.Category.FullName;

								shares.Quantity = categ.Quantity;

								// Only this role's accounts in the current category are used to
								// look up credit transactions.
								var accounts = corpoActor.Accounts.Where(x => x.CategoryId == categ.Category.Id);
								if (accounts.Any())
								{
									var transactions = new ShareTransactionCollection(Context);
									var criteria = new Criteria();
									criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId, accounts.Select(x => x.Id).ToArray(), Criterion.Operators.In));
									transactions.Load(criteria, 0, 0);

									// Picks the latest transaction with an issued, non-canceled
									// certificate; for equal dates the higher Id wins, e.g. ids 10
									// and 12 on the same day give 12.
									var lastIssuedTransaction = transactions.Where(x => null != x.CertificateIssued && !x.CertificateIssued.IsCanceled)
										.OrderByDescending(x => x.Date).ThenByDescending(x => x.Id).FirstOrDefault();

									if (null != lastIssuedTransaction)
									{
										shares.LastCertificate = lastIssuedTransaction.CertificateIssued.Number;
									}
								}

								implication.Shares.Add(shares);
							}
						}
					}

					actorRpData.Implications.Add(implication);
				}

				// Intervenors
				var interventionActors = new IntervenorCollection(Context);
				// Each intervenor record yields one implication per classification it carries.
				interventionActors.Load(new Criterion(MatterEntity.Intervenor, IntervenorAttributes.ActorId, actor.Id), 0, 0);

				foreach (var itv in interventionActors)
				{
					foreach (var item in itv.Classifications)
					{
						// Rows are skipped when the matter is not found or is outside the allowed
						// matters.
						var matter = GetMatter(itv.MatterId);
						if (null != matter)
						{
							var implication = new RpMatterImplication() { IsIntervenor = true };
							implication.Title = item.ClassificationItem.Value.ToString();
							implication.Function = "";
							implication.Matter = RpMatterInfos.CreateWithCache(itv.MatterId, Context);
							// Whether the role counts as reference person depends on both the
							// classification item and the matter's type.
							implication.IsReferencePerson = BTIntervenor.IsIntervenorReferencePersonRole(item.ClassificationItem, itv.Matter.MatterTypeSystemId);
							actorRpData.Implications.Add(implication);
						}
					}
				}

				// Relations
				var relations = new IntervenorRelationCollection(Context);
				// Relations where this actor is the related party; RelatedTo names the intervenor
				// on the other side.
				relations.Load(new Criterion(MatterEntity.IntervenorRelation, IntervenorRelationAttributes.RelatedToId, actor.Id), 0, 0);

				foreach (var rel in relations)
				{
					foreach (var item in rel.Classifications)
					{
						var matter = GetMatter(rel.Intervenor.MatterId);
						if (null != matter)
						{
							var implication = new RpMatterImplication() { IsRelation = true };
							implication.Title = item.ClassificationItem.Value.ToString();
							implication.Function = "";
							implication.RelatedTo = rel.Intervenor.Actor.DisplayName;
							implication.Matter = RpMatterInfos.CreateWithCache(rel.Intervenor.MatterId, Context);
							actorRpData.Implications.Add(implication);
						}
					}
				}

				// Contact
				var contacts = new ContactCollection(Context);
				// Contacts carry no matter, so no allowed-matter check applies; a missing role
				// gives an empty title.
				contacts.Load(new Criterion(BusinessEntity.Contact, ContactAttributes.ActorId, actor.Id), 0, 0);

				foreach (var contact in contacts)
				{
					var implication = new RpMatterImplication() { IsContact = true };
					implication.Title = (null != contact.Role ? contact.Role.Value : "");
					implication.Function = "";
					implication.RelatedTo = contact.ContactOf.DisplayName;
					implication.Start = contact.Start;
					implication.End = contact.End;
					actorRpData.Implications.Add(implication);
				}

				// For a person, a linked company is listed as employer.
				if (actor is PhysicalActor)
				{
					var moralActor = ((PhysicalActor)actor).CastTo<PhysicalActor>().Company;
					if (null != moralActor)
					{
						var implication = new RpMatterImplication() { IsOther = true };
						implication.Title = CoreStrings.EmployeeClassTypeName;
						implication.Function = "";
						implication.RelatedTo = moralActor.DisplayName;
						actorRpData.Implications.Add(implication);
					}
				}

				// Accountants
				var accountants = new AccountantCollection(Context);
				// Actor acting as an accountant firm: one row per corporation it serves, titled by
				// the accountant role.
				accountants.Load(new Criterion(CorporateEntities.Accountant, AccountantAttributes.AccountantFirmId, actor.Id), 0, 0);

				foreach (var item in accountants)
				{
					var implication = new RpMatterImplication() { IsOther = true };
					implication.Title = item.Role.GetLabel();
					implication.Function = "";
					implication.RelatedTo = item.Corporation.Actor.DisplayName;
					actorRpData.Implications.Add(implication);
				}

				accountants = new AccountantCollection(Context);
				// Actor acting as a corporation: rows name its accountant firm, which may be null.
				accountants.Load(new Criterion(CorporateEntities.Accountant, AccountantAttributes.CorporationId, actor.Id), 0, 0);

				foreach (var item in accountants)
				{
					var implication = new RpMatterImplication() { IsOther = true };
					implication.Title = CoreStrings.AccountantFirmTag;
					implication.Function = "";
					implication.RelatedTo = item.AccountantFirm?.DisplayName;
					actorRpData.Implications.Add(implication);
				}

				// Banks
				var listBanks = new BankInfoCollection(Context);
				// Actor acting as a bank: one row per corporation holding bank info with it.
				listBanks.Load(new Criterion(CorporateEntities.BankInfo, BankInfoAttributes.BankId, actor.Id), 0, 0);

				foreach (var item in listBanks)
				{
					var implication = new RpMatterImplication() { IsOther = true };
					implication.Title = WordFieldDesc.CRP_FinancialCntName;
					implication.Function = "";
					implication.RelatedTo = item.Corporation.Actor.DisplayName;
					actorRpData.Implications.Add(implication);
				}

				listBanks = new BankInfoCollection(Context);
				// Actor acting as a corporation: rows name its bank, which may be null.
				listBanks.Load(new Criterion(CorporateEntities.BankInfo, BankInfoAttributes.CorporationId, actor.Id), 0, 0);

				foreach (var item in listBanks)
				{
					var implication = new RpMatterImplication() { IsOther = true };
					implication.Title = CoreStrings.BankTag;
					implication.Function = "";
					implication.RelatedTo = item.Bank?.DisplayName;
					actorRpData.Implications.Add(implication);
				}

				// Incorporator
				var incorporators = new IncorporatorCollection(Context);
				incorporators.Load(new Criterion(CorporateEntities.Incorporator, IncorporatorAttributes.ActorId, actor.Id), 0, 0);

				foreach (var item in incorporators)
				{
					var implication = new RpMatterImplication() { IsOther = true };
					implication.Title = CoreStrings.CorporateIncorporator;
					implication.Function = "";
					implication.RelatedTo = item.Corporate.Actor.DisplayName;
					actorRpData.Implications.Add(implication);
				}

				resultData.Add(actorRpData);

				if (null != progress)
				{
					++progress.Value;
				}

				// Cancellation is checked after the current actor is added, so a cancelled run
				// returns the actors finished so far rather than throwing.
				if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
				{
					break;
				}
			}

			return resultData;
		}

		/// <summary>
		/// Counts the same actor set FetchData reports on.
		/// </summary>
		public override long GetCount()
		{
			var criterion = (null != ActorIds && 0 < ActorIds.Length) ? new Criterion(BusinessEntity.Actor, StandardAttributes.Id, ActorIds, Criterion.Operators.In) : null;
			var actors = new ActorCollection(Context);
			return actors.QueryCount(criterion);
		}

		public override string DataName { get { return "Card"; } }

		/// <summary>
		/// Combines the id with the context's allowed-matter criteria, so a matter that exists but
		/// is not allowed yields null just like a missing one.
		/// </summary>
		private Matter GetMatter(int id)
		{
			var listMatters = new MatterCollection(Context);
			var criteria = new Criteria();
			criteria.Add(new Criterion(MatterEntity.Matter, StandardAttributes.Id, id));
			criteria.Add(BTMatter.GetAllowedMatterIdsCriteria(MatterEntity.Matter, StandardAttributes.Id, Context));
			listMatters.Load(criteria, 0, 0);

			return listMatters.FirstOrDefault();
		}
	}
}
