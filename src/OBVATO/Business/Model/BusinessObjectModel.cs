using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.Model
{
	/// <summary>
	/// Base of the models that edit one business object (Data): it follows the object's changes
	/// (OnDataPropertyChanged), validates its own rules and those of the object, and loads, saves
	/// and deletes it. Derived models give typed properties over Data and reset what they cached
	/// from it in DetachData.
	/// </summary>
	public abstract class BusinessObjectModel : ValidableObjectModel
	{
		private BusinessObject m_Data;
		private bool m_NotFound;

		protected BusinessObjectModel(BusinessObject data)
		{
			Data = data;
		}

		/// <summary>
		/// The business object edited; another object is attached in place of the current one.
		/// </summary>
		public BusinessObject Data
		{
			get { return m_Data; }
			set
			{
				if (m_Data != value)
				{
					if (m_Data != null)
						DetachData();
					m_Data = value;
					if (m_Data != null)
						AttachData();
					NotifyPropertyChanged("Data");
				}
			}
		}

		/// <summary>
		/// The object edited, as the given type.
		/// </summary>
		public BusinessObject GetData()
		{
			return m_Data;
		}

		public int Id
		{
			get { return m_Data != null ? m_Data.Id : 0; }
		}

		public bool IsNew
		{
			get { return m_Data == null || m_Data.IsNew; }
		}

		public int ClassId
		{
			get { return m_Data != null ? m_Data.ClassId : 0; }
		}

		public Context Context
		{
			get { return m_Data != null ? m_Data.Context : null; }
		}

		/// <summary>
		/// Whether the object has changes not saved.
		/// </summary>
		public virtual bool IsDirty
		{
			get { return m_Data != null && m_Data.IsDirty; }
		}

		/// <summary>
		/// Whether the object is gone: flagged for deletion, or no longer found in storage by the
		/// last Load (another window deleted it).
		/// </summary>
		public bool IsDeleted
		{
			get { return m_Data != null && (m_Data.IsDeleted || m_NotFound); }
		}

		/// <summary>
		/// Who created and last changed the object, and when (the status bar of the edit window).
		/// </summary>
		public virtual string TrackingInfo
		{
			get
			{
				string text = string.Empty;
				if (m_Data == null || m_Data.IsNew || Context == null)
					return text;

				if (m_Data.CreatedOn != null)
				{
					string strDateTime = m_Data.CreatedOn.Value.ToString(Context.ApplicationSettings.DateTimeFormat, Context.Culture);
					text = string.Format(UIStrings.TxtCreatedBy, m_Data.CreatedBy, strDateTime);
				}
				// The change is shown only when it is not the creation itself.
				if (m_Data.ModifiedOn != null && (m_Data.CreatedOn == null || m_Data.CreatedOn.Value != m_Data.ModifiedOn.Value))
				{
					string strDateTime = m_Data.ModifiedOn.Value.ToString(Context.ApplicationSettings.DateTimeFormat, Context.Culture);
					text += (string.IsNullOrEmpty(text) ? string.Empty : " - ") + string.Format(UIStrings.TxtModifiedBy, m_Data.ModifiedBy, strDateTime);
				}
				return text;
			}
		}

		#region Data

		/// <summary>
		/// The object became the model's: its changes are followed.
		/// </summary>
		protected virtual void AttachData()
		{
			m_Data.PropertyChanged += Data_PropertyChanged;
		}

		/// <summary>
		/// The object is no longer the model's: its changes are no longer followed.
		/// </summary>
		protected virtual void DetachData()
		{
			m_Data.PropertyChanged -= Data_PropertyChanged;
		}

		private void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnDataPropertyChanged(e.PropertyName);
		}

		/// <summary>
		/// A property of the object changed: the model's property of the same name and its dirty
		/// state are notified.
		/// </summary>
		public virtual void OnDataPropertyChanged(string propertyName)
		{
			NotifyPropertyChanged(propertyName);
			if (propertyName != "IsDirty")
				NotifyPropertyChanged("IsDirty");
		}

		/// <summary>
		/// Loads the objects related to Data that the model shows, after Data is loaded.
		/// </summary>
		protected virtual void PreloadData()
		{
		}

		#endregion

		#region Validation

		/// <summary>
		/// The model's rules and those of the object; every rule runs, so every message is known.
		/// </summary>
		public override bool IsValid()
		{
			bool isValid = base.IsValid();
			if (m_Data != null && !m_Data.IsValid())
				isValid = false;
			return isValid;
		}

		protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
		{
			base.FillErrorMsg(errors, errorLevel);
			if (m_Data != null)
				errors.AddRange(m_Data.ValidationManager.GetMessages(errorLevel));
		}

		#endregion

		#region Storage

		/// <summary>
		/// Reloads the object from storage, then the related objects the model shows.
		/// </summary>
		public virtual Status Load()
		{
			if (m_Data == null)
				return Status.InvalidObject;
			Status status = m_Data.Load();
			m_NotFound = status == Status.NotFound;
			if (status == Status.Success)
			{
				PreloadData();
				NotifyPropertyChanged(null);
			}
			return status;
		}

		/// <summary>
		/// Saves the object when it is valid; InvalidObject when it is not.
		/// </summary>
		public virtual Status Save()
		{
			if (m_Data == null || !IsValid())
				return Status.InvalidObject;
			Status status = m_Data.Save();
			NotifyPropertyChanged("IsDirty");
			NotifyPropertyChanged("TrackingInfo");
			return status;
		}

		/// <summary>
		/// Whether the object can be deleted: a new object is only dropped.
		/// </summary>
		protected virtual bool CanDelete()
		{
			return m_Data != null && !m_Data.IsNew;
		}

		/// <summary>
		/// Deletes the object from storage; ObjectInUse when it cannot be deleted.
		/// </summary>
		public virtual Status Delete()
		{
			if (!CanDelete())
				return Status.ObjectInUse;
			return m_Data.Delete();
		}

		#endregion
	}
}
