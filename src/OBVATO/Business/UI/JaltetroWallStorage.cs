/*
 * Lists the documents of a matter that are stored as virtual wall links, and opens, deletes and
 * pastes them. AttachDocumentsCollection must run before pasting: it stores the caller's list and
 * lock, then loads the wall documents in a task and adds them under that lock. Paste expands
 * folders recursively into per-file entries and hands them to a wall operation. Through
 * OnPastedDocument, each secured document is added to the shared list on the UI thread unless its
 * Id is already present. Open downloads a document to a read-only temporary file and starts it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.Jaltetro.Common;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Helpers.ModulesContainers;

namespace OBVATO.Business.UI
{
	public class JaltetroWallStorage : IJaltetroStorage
	{
		/// <summary>
		/// The caller's collection, shared with the view; every write in this class happens under
		/// m_LockDocuments.
		/// </summary>
		private IList<JaltetroDocumentView> m_Documents;
		private object m_LockDocuments;

		public string Name { get; private set; }
		public BusinessObject Parent { get; private set; }

		public JaltetroWallStorage(string name, BusinessObject parent)
		{
			Name = name;
			Parent = parent;
		}

		public bool Open(JaltetroDocumentView model)
		{
			JaltetroDoc jaltetroDoc = model.Data;
			if (jaltetroDoc != null)
			{
				// For report.pdf, path is the temp folder joined with report and ext is .pdf; both
				// feed the resource format strings for the temp name.
				string path = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(model.FileName));
				string ext = Path.GetExtension(model.FileName);
				string tempFile = string.Format(BUIStrings.JaltetroFileConsult, path, ext);
				var i = 1;
				// An existing temp file is deleted so the download can write afresh. If deletion
				// throws, the numbered format is tried with i = 1, 2, and so on, until a name is
				// free or deletable.
				while (File.Exists(tempFile))
				{
					try
					{
						// Setting the attributes replaces them all, clearing the ReadOnly flag
						// left by an earlier download that would otherwise make File.Delete fail.
						File.SetAttributes(tempFile, FileAttributes.Temporary);
						File.Delete(tempFile);
					}
					catch
					{
						tempFile = string.Format(BUIStrings.JaltetroFileConsultX, path, ext, i);
						i++;
					}
				}
				JaltetroMatterFiles jaltetroMatterFiles = new JaltetroMatterFiles(Parent as Matter);
				if (jaltetroMatterFiles.DownloadFile(jaltetroDoc, tempFile))
				{
					// The launched copy is read-only; the loop above clears this flag before the
					// name is reused.
					File.SetAttributes(tempFile, FileAttributes.ReadOnly);
					Process.Start(tempFile);
					return true;
				}
			}
			return false;
		}

		public bool Delete(JaltetroDocumentView model)
		{
			JaltetroDoc jaltetroDoc = model.Data;
			if (jaltetroDoc != null)
			{
				JaltetroWallOperation jaltetroMatterFiles = new JaltetroWallOperation(Parent.Context);
				return jaltetroMatterFiles.Delete(jaltetroDoc);
			}
			return false;
		}

		/// <summary>
		/// Each entry pairs a source path on disk with its target view. Sources that are neither
		/// folders nor files are skipped, and true is returned whatever is processed.
		/// </summary>
		public bool Paste(List<Tuple<string, JaltetroDocumentView>> fileToPaste, bool isCut)
		{
			var fileToProcess = new List<Tuple<string, JaltetroDocumentView>>();
			foreach (var fileInfo in fileToPaste)
			{
				if (Directory.Exists(fileInfo.Item1))
				{
					// The folder's name moves into the target folder and the file name is emptied.
					// With Folder "A" and FileName "Docs", the contents land under "A\Docs".
					fileInfo.Item2.Folder = Path.Combine(fileInfo.Item2.Folder, fileInfo.Item2.FileName);
					fileInfo.Item2.FileName = "";
					fileToProcess.AddRange(PasteDirectoryToFiles(fileInfo));
				}
				else if (File.Exists(fileInfo.Item1))
					fileToProcess.Add(fileInfo);
			}
			if (fileToProcess.Count > 0)
			{
				JaltetroWallOperation jaltetroWallOperation = new JaltetroWallOperation(Parent.Context);
				// The three lists come from the same sequence, so index k in each describes the
				// same file.
				var fullfilePathes = fileToProcess.Select(x => x.Item1).ToList();
				var fileFolders = fileToProcess.Select(x => x.Item2.Folder).ToList();
				var fileNames = fileToProcess.Select(x => x.Item2.FileName).ToList();
				jaltetroWallOperation.SecureSelectedDocs(fullfilePathes, fileFolders,
					fileNames, Parent as Matter, isCut, OnPastedDocument);
			}
			return true;

		}

		/// <summary>
		/// Builds and adds the view on the UI thread under the shared lock, skipping a document
		/// whose Id is already in the list.
		/// </summary>
		private void OnPastedDocument(BusinessObject doc)
		{
			if (doc is JaltetroDoc)
			{
				JCUIDispatcher.ExecuteUI(() =>
				{
					JaltetroDocumentView documentView = CreateDocumentModel(doc as JaltetroDoc);
					lock (m_LockDocuments)
					{
						if (!m_Documents.Any(x => x.Data != null && x.Data.Id == doc.Id))
							m_Documents.Add(documentView);
					}
				});
			}
		}

		public Task AttachDocumentsCollection(Context context, IList<JaltetroDocumentView> documents, object collectionLock, EventHandler onDetachCollection)
		{
			m_Documents = documents;
			m_LockDocuments = collectionLock;

			// The load runs inside the returned task. Views are built into a local list first, so
			// the shared lock is held only for the final adds.
			return JCUIDispatcher.ExecuteTask(() =>
			{
				// Charger les docs sélectionné
				List<JaltetroDocumentView> lstDocumentView = new List<JaltetroDocumentView>();

				JaltetroDocCollection docs = new JaltetroDocCollection(Parent, StandardAttributes.None, false, Parent.Context);

				Criteria criteria = new Criteria();
				// Only records that are both virtual and of type WALL are loaded.
				criteria.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.IsVirtual, true, Criterion.Operators.Equal), Criteria.LogicalOperartors.And); // Lien lié au dossier
				criteria.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VirtualType, "WALL", Criterion.Operators.Equal), Criteria.LogicalOperartors.And); // Lien Wall
				docs.Load(criteria);

				foreach (var d in docs)
				{
					JaltetroDocumentView jaltetroDocView = CreateDocumentModel(d);
					lstDocumentView.Add(jaltetroDocView);
				}

				lock (m_LockDocuments)
				{
					foreach (var doc in lstDocumentView)
					{
						m_Documents.Add(doc);
					}
				}

				onDetachCollection += (x, y) =>
				{
					// La fenêtre est fermée, on détruit les objets en mémoires
					JCUIDispatcher.ExecuteUI(() =>
					{
						m_Documents = null;
						m_LockDocuments = null;
					});
				};
			});
		}

		/// <summary>
		/// Wall documents expose no metadata; callers always get null.
		/// </summary>
		public Dictionary<string, string> GetMetaData(JaltetroDocumentView doc)
		{
			return null;
		}

		public JaltetroDocumentView CreateDocumentModel(JaltetroDoc data)
		{
			// FileDate takes the modification date, else the creation date, else DateTime.MinValue
			// when both are null. Folder is empty when the document has no folder.
			JaltetroDocumentView document = new JaltetroWallDocumentView(data, this, Parent.Context)
			{
				Folder = data.Folder != null ? data.Folder.PathValue : string.Empty,
				FileName = data.Name,
				FileSize = data.Size,
				// Date : Partage de fichier : modif, non despo: Creation
				FileDate = data.FileModification ?? data.FileCreation ?? DateTime.MinValue,
				FileType = FileHelper.GetFileType(data.Name)
			};
			return document;
		}

		/// <summary>
		/// Walks a folder depth-first, handling subfolders before files; each subfolder's name is
		/// appended to the target folder and each file keeps its own name. For a source holding
		/// a.txt and sub\b.txt under target T, it yields b.txt in T\sub, then a.txt in T.
		/// </summary>
		protected List<Tuple<string, JaltetroDocumentView>> PasteDirectoryToFiles(Tuple<string, JaltetroDocumentView> source)
		{
			var docsToProcess = new List<Tuple<string, JaltetroDocumentView>>();
			foreach (var directory in Directory.EnumerateDirectories(source.Item1))
			{
				var itemDoc = new JaltetroDocumentView(null, this, Parent.Context);
				itemDoc.Folder = Path.Combine(source.Item2.Folder, Path.GetFileName(directory));
				docsToProcess.AddRange(PasteDirectoryToFiles(new Tuple<string, JaltetroDocumentView>(directory, itemDoc)));
			}

			foreach (var fullFileName in Directory.EnumerateFiles(source.Item1))
			{
				var fileView = new JaltetroDocumentView(null, this, Parent.Context);
				fileView.Folder = source.Item2.Folder;
				fileView.FileName = Path.GetFileName(fullFileName);
				docsToProcess.Add(new Tuple<string, JaltetroDocumentView>(fullFileName, fileView));
			}
			return docsToProcess;
		}
	}
}
