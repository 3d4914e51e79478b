using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
	/// <summary>
	/// Base of the models that validate what the user enters: the rules are registered in
	/// InitializeValidationManager, IsValid runs them all, and the messages are read per property
	/// (IDataErrorInfo, with the _ERROR_/_WARNING_ prefix the controls show) or all together
	/// (GetErrorMsg).
	/// </summary>
	public abstract partial class ValidableObjectModel : JCBaseModel, IValidationManager, IDataErrorInfo
	{
		private ValidationManager m_ValidationManager;
		private bool m_IsValidating;

		protected ValidableObjectModel()
		{
			ValidateErrors = true;
		}

		public ValidationManager ValidationManager
		{
			get
			{
				if (m_ValidationManager == null)
				{
					m_ValidationManager = new ValidationManager();
					InitializeValidationManager();
				}
				return m_ValidationManager;
			}
		}

		/// <summary>
		/// Registers the validation rules of the model; a derived model adds its own.
		/// </summary>
		protected virtual void InitializeValidationManager()
		{
		}

		/// <summary>
		/// True while IsValid runs the rules.
		/// </summary>
		public bool IsValidating
		{
			get { return m_IsValidating; }
		}

		/// <summary>
		/// Whether a change revalidates the model (a list revalidates its changed items).
		/// </summary>
		public bool ValidateErrors { get; set; }

		/// <summary>
		/// Runs every rule; the messages are then read through GetErrorMsg or IDataErrorInfo.
		/// Warnings alone do not make the model invalid: the screen shows them before saving.
		/// </summary>
		public virtual bool IsValid()
		{
			bool isValid;
			m_IsValidating = true;
			try
			{
				isValid = ValidationManager.Validate(true) || !ValidationManager.HasErrors;
			}
			finally
			{
				m_IsValidating = false;
			}
			NotifyPropertyChanged("Error");
			return isValid;
		}

		/// <summary>
		/// Adds the messages of the given level (0 errors, 1 warnings) to the list; a derived model
		/// adds those of the objects it holds.
		/// </summary>
		protected virtual void FillErrorMsg(List<string> errors, int errorLevel = 0)
		{
			errors.AddRange(ValidationManager.GetMessages(errorLevel));
		}

		/// <summary>
		/// The messages of the given level, without empty ones.
		/// </summary>
		public List<string> GetErrorList(int errorLevel = 0)
		{
			var errors = new List<string>();
			FillErrorMsg(errors, errorLevel);
			return errors.Where(x => !string.IsNullOrEmpty(x)).ToList();
		}

		/// <summary>
		/// The messages of the given level, one a line after a bullet, or joined by the given
		/// separator; empty when there is none.
		/// </summary>
		public virtual string GetErrorMsg(int errorLevel = 0, string specifiedSeparator = null)
		{
			var errors = GetErrorList(errorLevel);
			if (errors.Count == 0)
				return string.Empty;
			if (specifiedSeparator != null)
				return string.Join(specifiedSeparator, errors);
			const string bullet = "  • ";
			return bullet + string.Join(Environment.NewLine + bullet, errors);
		}

		#region IDataErrorInfo

		public string Error
		{
			get { return GetErrorMsg(); }
		}

		/// <summary>
		/// Validates the property and gives its message, prefixed by its level; null when valid.
		/// </summary>
		public string this[string columnName]
		{
			get
			{
				ValidationManager.Validate(columnName);
				return ValidationManager.GetMessage(columnName);
			}
		}

		#endregion
	}
}
