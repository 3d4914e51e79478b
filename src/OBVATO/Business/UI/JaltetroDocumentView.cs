using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// One document of a JALTETRO storage as the document lists show it: its file (folder, name,
	/// type, date and size, as the storage reads them), the storage it sits in and, once the
	/// document is registered, its stored record (Data). The first folder and name given are the
	/// baseline: a document whose name, folder or storage differs from it is dirty until saved.
	/// </summary>
	public class JaltetroDocumentView : JCBusinessObjectModel<JaltetroDoc>
	{
		private IJaltetroStorage m_JaltetroStorage;
		private string m_FileName;
		private string m_Folder;
		private string m_FileType;
		private DateTime? m_FileDate;
		private long m_FileSize;
		private MsgMetaDataModel m_MetaDataModel;
		private bool m_MetaDataRead;

		protected string m_OriginalFileName;
		protected string m_OriginalFolder;
		protected IJaltetroStorage m_OriginalJaltetroStorage;

		public JaltetroDocumentView(JaltetroDoc data, IJaltetroStorage store, Context context)
			: base(context, data, false)
		{
			m_JaltetroStorage = store;
			m_OriginalJaltetroStorage = store;
		}

		#region File

		/// <summary>
		/// The storage the document sits in; another storage moves it there when saved.
		/// </summary>
		public IJaltetroStorage JaltetroStorage
		{
			get { return m_JaltetroStorage; }
			set
			{
				if (m_JaltetroStorage != value)
				{
					m_JaltetroStorage = value;
					NotifyPropertyChanged("JaltetroStorage");
					UpdateIsDirty();
				}
			}
		}

		/// <summary>
		/// The file's name with its extension.
		/// </summary>
		public string FileName
		{
			get { return m_FileName; }
			set
			{
				if (m_OriginalFileName == null)
					m_OriginalFileName = value;
				if (m_FileName != value)
				{
					m_FileName = value;
					NotifyPropertyChanged("FileName");
					UpdateIsDirty();
				}
			}
		}

		/// <summary>
		/// The folder relative to the storage's base, empty for a file at the base.
		/// </summary>
		public string Folder
		{
			get { return m_Folder; }
			set
			{
				if (m_OriginalFolder == null)
					m_OriginalFolder = value;
				if (m_Folder != value)
				{
					m_Folder = value;
					NotifyPropertyChanged("Folder");
					UpdateIsDirty();
				}
			}
		}

		public string FileType
		{
			get { return m_FileType; }
			set
			{
				if (m_FileType != value)
				{
					m_FileType = value;
					NotifyPropertyChanged("FileType");
				}
			}
		}

		public DateTime? FileDate
		{
			get { return m_FileDate; }
			set
			{
				if (m_FileDate != value)
				{
					m_FileDate = value;
					NotifyPropertyChanged("FileDate");
				}
			}
		}

		public long FileSize
		{
			get { return m_FileSize; }
			set
			{
				if (m_FileSize != value)
				{
					m_FileSize = value;
					NotifyPropertyChanged("FileSize");
				}
			}
		}

		#endregion

		#region Metadata

		/// <summary>
		/// The message properties of the file (sender, recipients, date...) that the storage reads,
		/// read once; set to null, they are read again on the next access.
		/// </summary>
		public MsgMetaDataModel MetaDataModel
		{
			get
			{
				if (!m_MetaDataRead && JaltetroStorage != null)
				{
					m_MetaDataRead = true;
					Dictionary<string, string> metaData = JaltetroStorage.GetMetaData(this);
					if (metaData != null && metaData.Count > 0)
					{
						m_MetaDataModel = new MsgMetaDataModel();
						m_MetaDataModel.SetMetaData(metaData);
					}
				}
				return m_MetaDataModel;
			}
			set
			{
				m_MetaDataModel = value;
				m_MetaDataRead = value != null;
				NotifyPropertyChanged("MetaDataModel");
				NotifyPropertyChanged("MetaDataIsAvailable");
			}
		}

		public bool MetaDataIsAvailable
		{
			get { return MetaDataModel != null; }
		}

		#endregion

		#region Dirty state

		/// <summary>
		/// Dirty when the record has changes, or when the name, folder or storage differs from the
		/// baseline.
		/// </summary>
		public override bool IsDirty
		{
			get
			{
				return base.IsDirty
					|| m_FileName != m_OriginalFileName
					|| m_Folder != m_OriginalFolder
					|| m_JaltetroStorage != m_OriginalJaltetroStorage;
			}
		}

		/// <summary>
		/// Tells the bindings that IsDirty may have changed.
		/// </summary>
		public void UpdateIsDirty()
		{
			NotifyPropertyChanged("IsDirty");
		}

		/// <summary>
		/// Sets the dirty state by hand: false makes the current record, name, folder and storage the
		/// baseline (a change made by the program, not by the user); true marks the record as changed.
		/// </summary>
		public void ForceIsDirty(bool isDirty)
		{
			if (Data != null)
				Data.IsDirty = isDirty;
			if (!isDirty)
			{
				m_OriginalFileName = m_FileName;
				m_OriginalFolder = m_Folder;
				m_OriginalJaltetroStorage = m_JaltetroStorage;
			}
			UpdateIsDirty();
		}

		#endregion

		#region Data

		/// <summary>
		/// Creates the record of a document not yet registered: its name, and the object that owns
		/// the storage. The storages complete it (key, kind of storage).
		/// </summary>
		public virtual void CreateDefaultData()
		{
			JaltetroDoc doc = new JaltetroDoc(Context);
			doc.Name = FileName;
			if (JaltetroStorage != null && JaltetroStorage.Parent != null)
			{
				doc.ObjectClassId = JaltetroStorage.Parent.ClassId;
				doc.ObjectId = JaltetroStorage.Parent.Id;
			}
			Data = doc;
		}

		/// <summary>
		/// Saves the record, created first when the document had none.
		/// </summary>
		protected override bool ExecuteSave(object parameter)
		{
			if (Data == null)
				CreateDefaultData();
			bool saved = base.ExecuteSave(parameter);
			UpdateIsDirty();
			return saved;
		}

		protected override bool CanExecuteSave(object parameter)
		{
			return IsDirty;
		}

		#endregion

		public override string ToString()
		{
			return FileName ?? string.Empty;
		}
	}
}
