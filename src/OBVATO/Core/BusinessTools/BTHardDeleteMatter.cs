/*
 * Hard-deletes a matter and separately checks beforehand whether that is allowed. HardDeleteMatter
 * runs in one storage transaction. It removes corporate-share data, JALTETRO documents, planning,
 * chats, mandate logs, PPA and client-asset records, external publications and dependencies.
 * Activities and ledger transactions are kept, with their descriptive data blanked, and the matter
 * itself is turned into a deleted-matter placeholder. Steps that check their Status stop at the
 * first non-Ok value and return it. CanHardDeleteMatter does not call HardDeleteMatter; it gathers
 * every blocking reason into one message.
 */
using System;
using System.Linq;
using System.Text
    ;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core.Filter;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Business.Model;
using OBVATO.Core.Utils;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools.Collaboration;
using static OBVATO.Core.Storage.DbStorage;
using OBVATO.FileSharing.Client;
using OBVATO.Core.MetaData;

namespace OBVATO.Core.BusinessTools;
public class BTHardDeleteMatter
{
	
	#region Methods

	public static Status HardDeleteMatter(Matter matter)
	{
		var context = matter.Context;
		// Everything below runs as the delegate passed to context.Storage.Transaction. The Status
		// it returns, including any early failure, is what HardDeleteMatter returns.
		return context.Storage.Transaction(() =>
		{
			InfoBureau infoBureuDefault = BTInfoBureau.GetDefaultInfoBureau(context);
			// A missing default InfoBureau, actor or language at any point in the chain falls back
			// to "fr".
			string cultureCode = infoBureuDefault?.ActorRef?.Language?.Code ?? "fr";
			// The culture override lasts until the using block ends, so the ModelStrings texts
			// written into activities, the matter and ledger records are read while it is in
			// force.
			using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(context, cultureCode)))
			{
				Status status = Status.Ok;
				// A matter that already has the deleted-matter type is returned as Ok with nothing
				// touched, so calling again on the same matter changes nothing.
				if (matter.MatterTypeSystemId == (int)Classes.Ids.SystemMatterTypes.DeletedMatter)
				{
					return status;
				}

				//Pour les shared actor, on retire le lien avec le dossier
				if (matter.MatterTypeSystemId == (int)Ids.SystemMatterTypes.Corporation)
				{
					IndexedActorCollection iaCol = new IndexedActorCollection(context);
					iaCol.Load(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.MinuteBookId, matter.Id), 0, 0);
					if (iaCol.Any())
					{
						// Only the first loaded IndexedActor is unlinked, by resetting
						// MinuteBookId to 0, and its Save result becomes status.
						IndexedActor iActor = iaCol.FirstOrDefault() as IndexedActor;
						if (iActor != null)
						{
							iActor.MinuteBookId = 0;
							status = iActor.Save();
						}
					}
					//Donées des entiteés
					if (matter is CorporateBookMatter)
					{
						CorporateBookMatter cMatter = matter as CorporateBookMatter;
						// Share transactions are removed before share categories. Both are
						// selected by the corporation info's Id, not by the matter Id.
						var corpoInfo = BTMatter.GetCorporationInfo(cMatter);
						//Transactions des titres du Corporation IDS.CorporateEntities.ShareTransaction
						ShareTransactionCollection sTransColl = new ShareTransactionCollection(context);
						sTransColl.Load(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.CorporationId, corpoInfo.Id), 0, 0);
						sTransColl.Delete();

						//Titres du Corporation
						ShareCategoryCollection sCatColl = new ShareCategoryCollection(context);
						sCatColl.Load(new Criterion(CorporateEntities.ShareCategory, ShareCategoryAttributes.CorporationId, corpoInfo.Id), 0, 0);
						sCatColl.Delete();
					}

					// status here reflects only the IndexedActor save; if no IndexedActor was
					// found it is still Ok.
					if (status != Status.Ok)
						return status;
				}



				// Suppression des JALTETRO générique du dossier (pas de l'activite)
				JaltetroDocCollection jaltetroCol = new JaltetroDocCollection(context);
				// The two criteria together select JALTETRO documents whose ObjectClassId and
				// ObjectId point at the matter itself. The same pattern is repeated below for each
				// activity and each chat.
				Criteria jaltetroCrit = new Criteria();
				jaltetroCrit.Add(new Criterion(JaltetroEntity.Document, JaltetroDocAttributes.ObjectClassId, matter.ClassId));
				jaltetroCrit.Add(new Criterion(JaltetroEntity.Document, JaltetroDocAttributes.ObjectId, matter.Id));
				jaltetroCol.Load(jaltetroCrit, 0, 0);
				foreach (JaltetroDoc jaltetro in jaltetroCol)
				{
					BTJaltetro.DeleteJALTETRODoc(jaltetro);
				}

				//ACTIVITE
				ActivityCollection activityColl = new ActivityCollection(context);
				Criteria activityCrit = new Criteria();
				activityCrit.Add(new Criterion(EventEntity.Activity, ActivityAttributes.MatterId, matter.Id));
				activityColl.Load(activityCrit, 0, 0);
				// Activities are not deleted. Once their own JALTETRO documents are gone, each one
				// is kept with its description replaced and its notes emptied.
				foreach (Activity activity in activityColl)
				{
					//Suppression des JALTETRO generique de l'activité
					JaltetroDocCollection jaltetroActCol = new JaltetroDocCollection(context);
					Criteria jaltetroActCrit = new Criteria();
					jaltetroActCrit.Add(new Criterion(JaltetroEntity.Document, JaltetroDocAttributes.ObjectClassId, activity.ClassId));
					jaltetroActCrit.Add(new Criterion(JaltetroEntity.Document, JaltetroDocAttributes.ObjectId, activity.Id));
					jaltetroActCol.Load(jaltetroActCrit, 0, 0);
					foreach (JaltetroDoc jaltetro in jaltetroActCol)
					{
						BTJaltetro.DeleteJALTETRODoc(jaltetro);
					}

					activity.Description = ModelStrings.MatterDeletedDescription;
					activity.Notes.Clear();

					activity.Classifications.DisableObligatoryRule = true;
					status = activity.Save();
					if (status != Status.Ok)
						return status;
				}

				//PLANIFICATION
				PlanningCollection planningCol = new PlanningCollection(context);
				planningCol.Load(new Criterion(EventEntity.Planning, PlanningAttributes.MatterId, matter.Id), 0, 0);
				foreach (Planning planning in planningCol)
				{
					status = planning.Delete();
					if (status != Status.Ok)
						return status;
				}

				//MESSAGE INTERNE
				ChatCollection chatCol = new ChatCollection(context);
				chatCol.Load(new Criterion(BusinessEntity.Chat, ChatAttributes.MatterId, matter.Id), 0, 0);
				// For each chat, its per-user settings are deleted first, then its JALTETRO
				// documents, and the chat itself last.
				foreach (Chat chat in chatCol)
				{
					ChatUserSettingCollection chatUtilitaireCol = new ChatUserSettingCollection(context);
					chatUtilitaireCol.Load(new Criterion(BusinessEntity.ChatUserSetting, ChatUserSettingAttributes.ChatId, chat.Id), 0, 0);
					foreach (ChatUserSetting chatUtilitaire in chatUtilitaireCol)
					{
						status = chatUtilitaire.Delete();
						if (status != Status.Ok)
							return status;
					}

					//Suppression des JALTETRO générique du message interne
					JaltetroDocCollection jaltetroChatCol = new JaltetroDocCollection(context);
					Criteria jaltetroChatCrit = new Criteria();
					jaltetroChatCrit.Add(new Criterion(JaltetroEntity.Document, JaltetroDocAttributes.ObjectClassId, chat.ClassId));
					jaltetroChatCrit.Add(new Criterion(JaltetroEntity.Document, JaltetroDocAttributes.ObjectId, chat.Id));
					jaltetroChatCol.Load(jaltetroChatCrit, 0, 0);
					foreach (JaltetroDoc jaltetro in jaltetroChatCol)
					{
						BTJaltetro.DeleteJALTETRODoc(jaltetro);
					}

					status = chat.Delete();
					if (status != Status.Ok)
						return status;
				}

				//JURIS MANDAT
				// Vérifier si juris_mandat installé
				if (context.Storage.IsSchemaCreated("juris_mandat", "1.2"))
				{
					// When storage reports no juris_mandat schema at version 1.2, this step is
					// skipped and status stays as the previous step left it.
					AttributionLogCollection mandatJCCol = new AttributionLogCollection(context);
					mandatJCCol.Load(new Criterion(JurisMandatEntity.AttributionLog, AttributionLogAttributes.MatterId, matter.Id), 0, 0);
					foreach (var mandatJC in mandatJCCol)
					{
						status = mandatJC.Delete();
						if (status != Status.Ok)
							return status;
					}
				}

				//Données de PPA
				PPAInfoCollection ppaInfosColl = new PPAInfoCollection(context);
				ppaInfosColl.Load(new Criterion(LedgerEntity.PPAInfo, PPAInfoAttributes.MatterId, matter.Id), 0, 0);
				foreach (var ppaInfo in ppaInfosColl)
				{
					status = ppaInfo.Delete();
					if (status != Status.Ok)
						return status;
				}

				//ClientAsset
				ClientAssetCollection clientAssetColl = new ClientAssetCollection(context);
				clientAssetColl.Load(new Criterion(LedgerEntity.ClientAsset, ClientAssetAttributes.MatterId, matter.Id), 0, 0);
				foreach (var clientAsset in clientAssetColl)
				{
					status = clientAsset.Delete();
					if (status != Status.Ok)
						return status;
				}

				//Supprimmer les publication externe
				status = FileSharingWebHelper.DeleteMatter(matter);
				if (status != Status.Ok)
					return status;

				//Supprimmer les dépendances du dossier
				if (matter.Dependencies != null)
				{
					// When Dependencies is null this loop is skipped; otherwise each ILazy target
					// is deleted in turn.
					foreach (ILazy target in matter.Dependencies)
					{
						status = target.Delete();
						if (status != Status.Ok)
							return status;
					}
				}

				//Creer un objet temporaire,on efface jurisMandatId pour eviter les problemes de casting
				matter = Singleton<MatterCreator>.Instance.Create(matter.Id, context);
				//le type ne peut pas cree automatiquement le dossier de bon type
				//1) si on update le matter on a une erreur disant qu'un parent est requis (a cause du matterType)
				//2) si on update le mattertype avant le save du matter, on a aussi le message d'erreur
				var defaultType = BTClassification.GetClassificationItemBySystemId((int)Ids.SystemMatterTypes.DeletedMatter, Classes.ClassificationSystemIds.MatterTypes, context);
				// The matter type is switched to the deleted-matter classification item before the
				// field changes and the Save below.
				status = BTMatter.ChangeMatterType(matter, context, defaultType, false);

				// The matter is detached from its mandate, its parent and its previous instance
				// and relabelled. Intervenors is marked dirty so that Save treats the intervenor
				// list as changed.
				matter.JurisMandatId = string.Empty;
				matter.ParentId = 0;
				matter.PreviousInstanceId = null;
				matter.Description = ModelStrings.MatterDeletedDescription;
				matter.Classifications.DisableObligatoryRule = true;
				matter.Intervenors.IsDirty = true;
				status = matter.Save();
				if (status != Status.Ok)
					return status;

				// The current mode is captured so the finally block can restore it whether the
				// loop finishes, returns early or throws.
				ContextMode ctxMode = context.Mode;
				try
				{
					context.Mode = ContextMode.Batch;
					//TRANSACTION DEPOT ET RECU
					SubLedgerTransactionCollection trxCol = new SubLedgerTransactionCollection(context);
					trxCol.Load(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId, matter.Id), 0, 0);
					// Deposit and receipt transactions are kept but blanked. The actor, invoice,
					// check and receipt links are cleared, payors are removed from the transaction
					// and from each applied detail, and the description is replaced.
					foreach (SubLedgerTransaction trx in trxCol)
					{
						trx.ActorId = null;
						trx.Description = ModelStrings.MatterDeletedDescription;
						trx.Invoice = null!;
						trx.Check = null;
						trx.Receipt = null!;
						//Effacer les données meta
						trx.Payors.Clear();
						foreach (AppliedDetail appdetail in trx.AppliedDetails)
						{
							// Each applied detail is pointed back at trx before its payors are
							// cleared.
							appdetail.SourceRef = trx;
							appdetail.Payors.Clear();
						}
						//Effacer la description dans le GLTrx
						if (trx.GLTransactionRef != null)
						{
							trx.GLTransactionRef.Description = ModelStrings.MatterDeletedDescription;
							status = trx.GLTransactionRef.Save();
							if (status != Status.Ok)
								return status;
						}
						status = trx.Save();
						if (status != Status.Ok)
							return status;
					}
				}
				finally
				{
					context.Mode = ctxMode; // Restaurer l'état précédent
				}

				// Reaching this point means every checked step returned Ok, so status is Ok.
				return status;
			}
		}, true, true);
	}

	/// <summary>
	/// Returns true when the matter may be hard-deleted. Otherwise it returns false, and whyMsg
	/// holds a header line followed by one line per failed check.
	/// </summary>
	public static bool CanHardDeleteMatter(Matter matter, out string whyMsg)
	{
		var stringBuilder = new System.Text.StringBuilder();
		bool canDelete = true;
		whyMsg = "";
		if (matter == null)
		{
			// A null matter yields false with whyMsg left empty, unlike the other failures.
			return false; // Si pas tanné
		}


		//Vérifier les droits
		var permIdMatterType = BTMatter.GetMatterTypePermissionId(matter.MatterTypeRef);
		// The two permission checks are chained with else if, so the matter-type permission is
		// only tested when the first passes, and at most one rights message is added.
		if (!Singleton<PermissionManager>.Instance.HasAccess(-717, 4, matter.Context)) //Perm Perm supprimer dossier
		{
			stringBuilder.AppendLine(CoreStrings.MatterDeleteInvalidRights);
			canDelete = false;
		}
		else if (!Singleton<PermissionManager>.Instance.HasAccess(permIdMatterType, 4, matter.Context)) // Perm Delete du type du dossier
		{
			stringBuilder.AppendLine(CoreStrings.MatterDeleteInvalidRights);
			canDelete = false;
		}

		// A matter without an End value cannot be hard-deleted.
		if (!matter.End.HasValue)
		{
			stringBuilder.AppendLine(CoreStrings.MatterHardDeleteNotClosed);
			canDelete = false;
		}

		// Les dépôts instrinsèques doivent êre dans le bank account
		// Les restes des clients doivent être égaux à zéro.
		// Les dépôts qui ont des succès doivent être traites sur UTB, sinon bloquant
		var ctxUnrestricted = Singleton<PermissionManager>.Instance.GetUnrestrictedContext(matter.Context);
		// The call returns a flag together with the transaction ids involved. The ids are joined
		// with ", " into the message; for example, ids 12 and 40 give "12, 40".
		var (available, transIds) = BTSubLedgerTransaction.MatterContainsAvailableDepositChecks(matter.Id, ctxUnrestricted);

		if (available)
		{
			string transIdsJoined = string.Join(", ", transIds);
			stringBuilder.AppendLine(string.Format(CoreStrings.MatterDeleteContainsAvailableDepositChecks, transIdsJoined));
			canDelete = false;
		}

		if (BTMatter.HasActiveClientAssets(matter.Id, ctxUnrestricted))
		{
			stringBuilder.AppendLine(CoreStrings.MatterDeleteContainsActiveClientAssets);
			canDelete = false;
		}

		if (BTMatter.HasExternalMandat(matter, ctxUnrestricted))
		{
			stringBuilder.AppendLine(CoreStrings.MatterDeleteContainsExternalMandat);
			canDelete = false;
		}

		if (BTMatter.HasSubMatters(matter, ctxUnrestricted))
		{
			stringBuilder.AppendLine(CoreStrings.MatterDeleteContainsSubMatter);
			canDelete = false;
		}

		if (BTMatter.HasPreviousInstance(matter, ctxUnrestricted))
		{
			stringBuilder.AppendLine(CoreStrings.MatterDeleteContainsOtherInstance);
			canDelete = false;
		}

		// Every check runs even after one fails, so whyMsg lists every reason. For example, an
		// open matter with sub-matters returns false, and whyMsg holds the header, a newline, the
		// not-closed line and the sub-matter line.
		if (!canDelete)
		{
			whyMsg = CoreStrings.MatterDeleteCannotDelete + Environment.NewLine + stringBuilder.ToString();
		}

		return canDelete;
	}

	#endregion
}
