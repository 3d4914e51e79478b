/*
 * Shows modal dialogs for matters and reports the outcome. One path saves a document view into a
 * matter, and the other lets the user pick existing documents and returns their full paths. Each
 * public entry point forwards to a protected Internal_ method. That method builds the collection
 * view, wraps it in a JCEmptyWindow titled with the configured instance name in brackets, and runs
 * ShowModal on the view's container manager. GetExistingOrNewFileModel builds the document view
 * that the save path consumes; when the path resolves to a matter, it copies user-editable data
 * from the matching stored record.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using OBVATO.Jaltetro.Common;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities.Helpers.ModulesContainers;

namespace OBVATO.Business.UI
{
	public class JCJaltetroFileHelper
	{
		#region AskNewFile_* methods

		/// <summary>
		/// Permet de sauvegarder dans des dossiers multiples
		/// </summary>
		/// <param name="file"></param>
		public static bool AskNewFile_Matter(JaltetroSaveAsDocumentView file)
		{
			// A matter id of 0 means no matter is opened in advance, because the internal method
			// only preselects for ids above zero.
			return Internal_AskNewFile_Matter(file, 0);
		}

		/// <summary>
		/// Sauvegarde un document dans le dossier donné
		/// </summary>
		/// <param name="file"></param>
		/// <param name="matterId"></param>
		public static bool AskNewFile_Matter(JaltetroSaveAsDocumentView file, int matterId)
		{
			return Internal_AskNewFile_Matter(file, matterId);
		}

		/// <summary>
		/// Sauvegarde un document dans le dossier en choisit dans la liste des dossiers des emails donnés
		/// </summary>
		/// <param name="file"></param>
		/// <param name="emails"></param>
		public static bool AskNewFile_Matter(JaltetroSaveAsDocumentView file, params string[] emails)
		{
			return Internal_AskNewFile_Matter(file, 0, emails);
		}

		protected static bool Internal_AskNewFile_Matter(JaltetroSaveAsDocumentView file, int matterId, params string[] emails)
		{
			bool result = false;
			// The document is marked as linked to a matter before the view that takes it is
			// created.
			file.LinkToType = "Dossier";

			JaltetroSaveAsMatterCollectionView attachfileCollView = new JaltetroSaveAsMatterCollectionView(null, file, null, false, matterId, emails);
			attachfileCollView.Initialize();

			// The instance name comes from the configuration file. A non-empty name such as Prod
			// becomes the title prefix "[Prod] ", otherwise the title is the plain save-as string.
			string nameInstance = JCPathHelper.GetInstanceFromConfig(file.Context.Configuration.FileName);
			if (!string.IsNullOrEmpty(nameInstance))
			{
				nameInstance = string.Format("[{0}] ", nameInstance);
			}
			JCEmptyWindow container = new JCEmptyWindow
			{
				JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["GedIcon"] as Style
			};
			container.Title = nameInstance + BUIStrings.SaveAsTitle;

			attachfileCollView.ContainerManager.ContainerModel.Container = container;
			attachfileCollView.ContainerManager.SetContent(attachfileCollView.ControlView);
			if (matterId > 0) // Permet de sélectionner directement le dossier au moment de l'ouverture
				   attachfileCollView.OpenItemCommand.Execute(null);
			// Only a true result from ShowModal counts as a save; any other close leaves result
			// false.
			if (attachfileCollView.ContainerManager.ShowModal(container, container.Title, null, attachfileCollView))
			{
				result = true;
			}

			// These lines run whether or not the dialog was confirmed, releasing the bindings and
			// document lists of both views. Data is left on file because callers such as the
			// report save-as callback still save it and read its physical name afterwards.
			file.ControlView.DataContext = null;
			file.Documents = null;

			attachfileCollView.ControlView.DataContext = null;
			attachfileCollView.Collection = null;

			return result;
		}
		#endregion

		#region AskExistingFiles_* methods

		/// <summary>
		/// Renvoi le chemin complet du document sélectionné
		/// </summary>
		/// <param name="context"></param>
		/// <param name="matterId">Dossier sélectionnée à l'ouverture</param>
		/// <param name="emails">Emails à chercher</param>
		/// <returns></returns>
		public static string AskOneExistingFile_Matter(Context context, ref int matterId, params string[] emails)
		{
			// Always asks for a single selection and returns the first path. It returns null when
			// the list is empty, which happens on missing rights, cancel, or when no selected file
			// exists on disk.
			var resultFiles = Internal_AskExistingFiles_Matter(context, false, ref matterId, emails);
			if (resultFiles != null && resultFiles.Any())
			{
				return resultFiles.First();
			}

			return null;
		}

		/// <summary>
		/// Builds the save-as document view for a path. A rooted path that resolves to a matter
		/// gets a view tied to that matter, prefilled from the matching stored document if there is
		/// one. A rooted path that resolves to nothing is cut to its file name, and any other input
		/// is used as the name of a view with no matter.
		/// </summary>
		public static JaltetroSaveAsDocumentView GetExistingOrNewFileModel(string existingFile, Context context)
		{
			JaltetroSaveAsDocumentView fileView = null;
			if (Path.IsPathRooted(existingFile))
			{
				var builder = new JCJaltetroPathBuilder(context);
				var matter = builder.GetBusinessObjectFromPath(existingFile) as Matter;
				if (matter != null)
				{
					var path = builder.GetBusinessObjectPath(matter);
					// The storage is named after the last folder of the matter path; a path ending
					// in \Clients\Acme gives the name Acme.
					var jaltetroStorage = new JaltetroPhysicalStorage(new DirectoryInfo(path).Name, matter, path);
					var doc = jaltetroStorage.CreateDocumentModel(null, existingFile);
					// Default data supplies the physical key, virtual flag and type, and object
					// ids that the view and the lookup below rely on.
					doc.CreateDefaultData();
					fileView = new JaltetroSaveAsDocumentView(doc.Data.PhysicalKey, context, matter);
					fileView.Data.ObjectClassId = doc.Data.ObjectClassId;
					fileView.Data.ObjectId = doc.Data.ObjectId;

					var docBd = new JaltetroDoc(context);
					var crit = new Criteria();
					// The stored record is matched on physical key ignoring case, plus virtual
					// flag, virtual type, object id and object class. A document with the same key
					// under another object is therefore not picked up.
					crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.PhysicalKey, doc.Data.PhysicalKey, Criterion.Operators.EqualNoCase));
					crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.IsVirtual, doc.Data.IsVirtual, Criterion.Operators.Equal));
					crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VirtualType, doc.Data.VirtualType, Criterion.Operators.Equal));
					crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectId, doc.Data.ObjectId, Criterion.Operators.Equal));
					crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectClassId, doc.Data.ObjectClassId, Criterion.Operators.Equal));
					if (docBd.Load(crit) == Status.Ok) // On copie les éléments modifiable dans la fiche
					{
						fileView.Data.UserDefinedDate = docBd.UserDefinedDate;
						// Classifications are re-linked through new ClassificationItemLink objects
						// and notes are copied into new Note objects, so the view never shares the
						// loaded record's children.
						foreach (ClassificationItemLink item in docBd.Classifications)
						{
							fileView.Data.Classifications.Add(new ClassificationItemLink(context) { ClassificationItem = item.ClassificationItem });
						}
						foreach (var note in docBd.Notes)
						{
							Note newNote = new Note(context);
							newNote.CopyFrom(note, false, StandardAttributes.Id);
							fileView.Data.Notes.Add(newNote);
						}
					}
				}
				else
				{
					// Without a matter only the file name is kept, so the fallback view below does
					// not carry the full path.
					existingFile = Path.GetFileName(existingFile);
				}
			}
			if (fileView == null)
			{
				fileView = new JaltetroSaveAsDocumentView(existingFile, context, null);
			}
			return fileView;
		}

		/// <summary>
		/// Renvoi les chemins complets des documents sélectionnés
		/// </summary>
		/// <param name="context"></param>
		/// <param name="matterId">Dossier sélectionnée à l'ouverture</param>
		/// <param name="emails">Emails à chercher</param>
		/// <returns></returns>
		public static List<string> AskExistingFiles_Matter(Context context, bool many, ref int matterId, params string[] emails)
		{
			return Internal_AskExistingFiles_Matter(context, many, ref matterId, emails);
		}

		protected static List<string> Internal_AskExistingFiles_Matter(Context context, bool many, ref int matterId, params string[] emails)
		{
			// This list is returned empty on every early exit and on cancel.
			List<string> result = new List<string>();

			//Vérifier les droits requis
			if (!Singleton<PermissionManager>.Instance.HasAccess(-1201, 1, context) || //Dossiers
			!Singleton<PermissionManager>.Instance.HasAccess(-717, 1, context))   //Archive GED
			{
				// Both permission checks must pass; failing either shows the error and returns
				// before any dialog is built.
				JCMsgBox.ShowError(UIStrings.InvalidReadRights, "");
				return result;
			}

			JaltetroOpenMatterCollectionView matterView = new JaltetroOpenMatterCollectionView(null, context, many, "", null, matterId, emails);
			matterView.InitializeAsync();
			matterView.ContainerManager.SetContent(matterView.ControlView);
			// docId keeps the incoming value because matterId is a ref parameter that is
			// overwritten after a confirmed dialog.
			var docId = matterId;

			string nameInstance = JCPathHelper.GetInstanceFromConfig(context.Configuration.FileName);
			if (!string.IsNullOrEmpty(nameInstance))
			{
				nameInstance = string.Format("[{0}] ", nameInstance);
			}
			JCEmptyWindow container = new JCEmptyWindow
			{
				JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["GedIcon"] as Style
			};
			container.Title = nameInstance + BUIStrings.TxtOpen;
			matterView.ContainerManager.ContainerModel.Container = container;

			#region Précharger la vue si une dossier est donné
			if (docId != 0)
			{
				// If the matter cannot be created, the view simply opens with nothing preselected.
				var matter = Singleton<MatterCreator>.Instance.Create(docId, context);
				if (matter != null)
				{
					matterView.SelectedMatter = matter;
					matterView.DoOpenItem();
				}
			}
			#endregion

			if (matterView.ContainerManager.ShowModal(container, container.Title, null, matterView))
			{
				// Each selected document is resolved to a full path through its physical storage;
				// paths that do not exist on disk are dropped without notice.
				List<JaltetroDocumentView> openedDocs = matterView.SelectedDocuments();
				var fileName = "";
				foreach (var openedDoc in openedDocs)
				{
					fileName = (openedDoc.JaltetroStorage as JaltetroPhysicalStorage).GetFullFileName(openedDoc);
					if (File.Exists(fileName))
					{
						result.Add(fileName);
					}
				}
				// The chosen matter is written back through the ref parameter so the caller learns
				// which matter was used.
				matterId = matterView.SelectedMatter.Id;
			}

			return result;
		}
		#endregion
	}
}
