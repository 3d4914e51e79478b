/*
 * Builds a detailed actor report as a list view. The constructor declares one column for each
 * actor field and for each related collection (company or employee, addresses, phones, emails,
 * ids, classifications, notes, contacts, properties and functions), each paired with a key string
 * such as "ActorId". LoadReport opens a progress model. Its start action runs DoLoadReport on a
 * background task and ends the progress when that task finishes, and its cancel action signals a
 * token that both actions share. DoLoadReport fills Collection from BTActorReportGenerator and
 * shows any failure in a message box.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// UI de la liste
	/// </summary>
	public class JCActorDetailedReportModel : JCCollectionView
	{
		/// <summary>
		/// Stays null until Log first reads it and creates the logger.
		/// </summary>
		private Logger m_logger = null;

		/// <summary>
		/// constructeur de base
		/// </summary>
		/// <param name="context">Contexte de données</param>
		public JCActorDetailedReportModel(Context context)
			: base(null, context, null, false)
		{
			ModelUniqueTag = "JCActorDetailedReportModel";

			#region ColonneActorFields
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.StringListIStringId, "ActorId"));
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ActorName, "Name"));
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtTypeGeneral, "ActorType"));
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ActorGender, "Genre"));

			// The header joins two labels with " /\n", so it shows on two lines. A single date
			// column carries both the physical-actor date (birth or death) and the moral-actor
			// date (constitution or end).
			ColumnDefinitions.Add(new JCDateColumnDefinition(UIStrings.ActorBirthDate + " /\n" + UIStrings.MoralActorConstitutionDate, "DateDebut", Context));
			ColumnDefinitions.Add(new JCDateColumnDefinition(UIStrings.ActorDeceasedDate + " /\n" + UIStrings.MoralActorEndDate, "DateFin", Context));
			#endregion

			//COMPANIE/EMPLOYE
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.Company + " " + UIStrings.StringListIStringId + " /\n" + UIStrings.Employees + " " + UIStrings.StringListIStringId, "CompanyEmployeeId"));
			// Same two-line header pattern as the date columns: one column holds the company for
			// one kind of actor and the employees for the other.
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.Company + " " + UIStrings.ActorName + " /\n" + UIStrings.Employees + " " + UIStrings.ActorName, "CompanyEmployeeName"));

			//ADRESSES
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.AddressType + " " + UIStrings.AddressAddress, "AddressType"));
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.AddressAddress, "Address"));

			//PHONES
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.PhoneType + " " + UIStrings.PhoneTitle, "PhoneType"));
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.PhoneTitle, "Phone"));

			//EMAILS
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.EmailType + " " + UIStrings.EmailTitle, "EmailType"));
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.EmailTitle, "Email"));

			//IDS
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.IdsTitle + " " + UIStrings.IdNumberDesc, "IdType"));
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.IdsTitle + " " + UIStrings.IdNumberValue, "Id"));

			//CLASSIFICATIONS
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ClassificationsTitle + " Definitions", "ClassDef"));
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ClassificationsTitle + " Items", "ClassItem"));

			//NOTES
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.NotesTitle, "NoteText"));
			ColumnDefinitions.Add(new JCDateColumnDefinition(UIStrings.NotesTitle + " " + UIStrings.NoteDate, "NoteDate", Context));

			//CONTACTS
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ContactsTitle + " " + UIStrings.StringListIStringId, "ContactId"));
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ContactsTitle + " " + UIStrings.ActorName, "ContactName"));
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ContactsTitle + " " + UIStrings.ContactRole, "ContactLink"));

			//PROPERTIES
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.PropertiesTitle + " (Group)", "PropertyGroup"));
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.PropertiesTitle + " (Item)", "PropertyItem"));
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.PropertiesTitle + " (Value)", "PropertyValue"));

			//FONCTIONS
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.FunctionMenuTitle + " " + UIStrings.StringListIStringId, "FonctionsId"));
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.FunctionMenuTitle + " " + UIStrings.ActorName, "FonctionsNom"));
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.FunctionMenuTitle + " " + UIStrings.AdministratorsRole, "FonctionsRole"));
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.FunctionPosition, "FonctionsPosition"));
		}

		/// <summary>
		/// Retourne l'Id d'un IList pour grandfetch
		/// </summary>
		/// <param name="item">Item à retourner</param>
		/// <returns>retourne l'Id de l'item</returns>
		protected override object GetId(object item)
		{
			// Each item must be an Actor. Any other object makes the cast throw
			// InvalidCastException.
			return ((Actor)item).Id;
		}

		/// <summary>
		/// Fonction de rapport des acteurs
		/// </summary>
		/// <returns>true si le rapport est terminé</returns>
		public bool LoadReport(IEnumerable<Actor> actors = null)
		{
			// This source is captured by both lambdas below. That lets the cancel action reach the
			// token passed to the running generation. A null actors argument is passed through
			// unchanged to the generator.
			CancellationTokenSource cancelReport = new CancellationTokenSource();
			JCProgressModel m_Progress = new JCProgressModel(new OBVATO.Core.Types.JCProgress());
			m_Progress.Title = UIStrings.ActorDetailedReportTitle;
			m_Progress.Progress.Description = UIStrings.Initialization;
			m_Progress.OnStartAction = () =>
			{
				// The report is generated off the calling thread.
				Task.Factory.StartNew(() =>
				{
					DoLoadReport(actors, m_Progress.Progress, cancelReport.Token);
				})
				.ContinueWith(x =>
				{
					// ContinueWith runs after the task whether it completed or faulted. The
					// progress is therefore ended even if the generator fails.
					m_Progress.End();
				});
			};
			m_Progress.OnCancelAction = () =>
			{
				Task.Factory.StartNew(() =>
				{
					// Cancel only sets the shared token. The generator must observe the token for
					// the work to stop.
					cancelReport.Cancel();
				});
			};
			// Returns whatever Start reports; the documentation comment describes this as true
			// when the report is finished.
			return m_Progress.Start();
		}

		/// <summary>
		/// Action de generation de rapport des acteurs
		/// </summary>
		protected virtual void DoLoadReport(IEnumerable<Actor> actors, OBVATO.Core.Types.JCProgress progress, CancellationToken cancelToken)
		{
			try
			{
				// Collection is replaced only when the generator returns. If it throws, the
				// previous contents stay in place and only the exception message is shown.
				Collection = BTActorReportGenerator.GetJCActorDetailedReport(Context, actors, progress, cancelToken);
			}
			catch (Exception ex)
			{
				JCMsgBox.ShowError(ex.Message);
			}
		}

		private Logger Log
		{
			get
			{
				// Created on first access and reused for every later read.
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("JCActorDetailedReportModel");
				}

				return m_logger;
			}
		}
	}
}
