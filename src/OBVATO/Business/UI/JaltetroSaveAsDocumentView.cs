using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// A document about to be saved into a JALTETRO storage: its name (with the extension chosen
	/// among Extensions), the folder and storage the user picks in the save dialog, and its new
	/// record (Data), which the caller saves once the file is written at PhysicalName.
	/// </summary>
	public class JaltetroSaveAsDocumentView : JaltetroDocumentView
	{
		private List<FileExtensionFilter> m_Extensions;
		private FileExtensionFilter m_SelectedExtension;
		private IList<JaltetroDocumentView> m_Documents;
		private string m_LinkToType;

		/// <param name="physicalKey">The name of the file, possibly with its folder relative to the storage ("A\b.pdf").</param>
		/// <param name="parent">The object whose storage is proposed first (a matter), or null.</param>
		public JaltetroSaveAsDocumentView(string physicalKey, Context context, BusinessObject parent)
			: base(null, null, context)
		{
			Parent = parent;
			string key = physicalKey ?? string.Empty;
			Folder = Path.GetDirectoryName(key) ?? string.Empty;
			FileName = Path.GetFileName(key);
			CreateDefaultData();
			if (parent != null)
			{
				Data.ObjectClassId = parent.ClassId;
				Data.ObjectId = parent.Id;
			}
			Data.PhysicalKey = key;
			Data.IsVirtual = false;
			Data.VirtualType = "PHYSICAL";
		}

		/// <summary>
		/// The object whose storage the dialog proposes first.
		/// </summary>
		public BusinessObject Parent { get; private set; }

		/// <summary>
		/// The physical storage chosen for the file.
		/// </summary>
		public JaltetroPhysicalStorage Storage
		{
			get { return JaltetroStorage as JaltetroPhysicalStorage; }
			set
			{
				JaltetroStorage = value;
				if (value != null && value.Parent != null)
				{
					Data.ObjectClassId = value.Mapping != null ? value.Mapping.ClassId : value.Parent.ClassId;
					Data.ObjectId = value.Mapping != null ? value.Mapping.Id : value.Parent.Id;
				}
				NotifyPropertyChanged("Storage");
				NotifyPropertyChanged("PhysicalName");
			}
		}

		/// <summary>
		/// The kind of object the document is linked to, as shown to the user ("Dossier").
		/// </summary>
		public string LinkToType
		{
			get { return m_LinkToType; }
			set
			{
				if (m_LinkToType != value)
				{
					m_LinkToType = value;
					NotifyPropertyChanged("LinkToType");
				}
			}
		}

		/// <summary>
		/// The documents already in the place chosen, so the dialog can tell of a name already taken.
		/// </summary>
		public IList<JaltetroDocumentView> Documents
		{
			get { return m_Documents; }
			set
			{
				if (m_Documents != value)
				{
					m_Documents = value;
					NotifyPropertyChanged("Documents");
				}
			}
		}

		/// <summary>
		/// The full path of the file in the chosen storage; the bare file name while no storage is chosen.
		/// </summary>
		public string PhysicalName
		{
			get
			{
				if (Storage != null)
					return Storage.GetFullFileName(this);
				return FileName;
			}
		}

		public List<FileExtensionFilter> Extensions
		{
			get
			{
				if (m_Extensions == null)
					m_Extensions = new List<FileExtensionFilter>();
				return m_Extensions;
			}
		}

		public bool DisplayExtensions
		{
			get { return Extensions.Count > 0; }
		}

		/// <summary>
		/// The file type chosen; choosing one gives the file name its default extension.
		/// </summary>
		public FileExtensionFilter SelectedExtension
		{
			get { return m_SelectedExtension; }
			set
			{
				if (m_SelectedExtension != value)
				{
					m_SelectedExtension = value;
					NotifyPropertyChanged("SelectedExtension");
					if (m_SelectedExtension != null && !string.IsNullOrEmpty(FileName) && !string.IsNullOrEmpty(m_SelectedExtension.DefaultExtension))
					{
						FileName = Path.ChangeExtension(FileName, m_SelectedExtension.DefaultExtension);
					}
				}
			}
		}

		/// <summary>
		/// Chooses the filter of the name's extension, or the first filter when none matches.
		/// </summary>
		public void SelectDefaultExtension()
		{
			string ext = Path.GetExtension(FileName ?? string.Empty);
			FileExtensionFilter extension = Extensions.FirstOrDefault(x => x.Extensions.Any(y => ext.Equals(y, StringComparison.OrdinalIgnoreCase)));
			if (extension == null)
				extension = Extensions.FirstOrDefault();
			SelectedExtension = extension;
		}

	}
}
