using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AlvoBex.Client;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Edits one plural form (the masculine, feminine, singular and plural forms of a word) kept on
	/// the server: loaded by id, or new; saved through the API.
	/// </summary>
	public class WebPluralFormEditView : WebCoreView
	{
		private int m_IsLoadingCount;
		private bool m_IsDirty;
		private PluralFormViewModel m_Data;
		private ICommand m_SaveCommand;
		private ICommand m_CancelCommand;

		public WebPluralFormEditView(AlvoBexClient api)
			: base(api, null)
		{
		}

		/// <summary>
		/// Raised once the form is saved on the server.
		/// </summary>
		public event EventHandler OnDataSaved;

		/// <summary>
		/// Reads the form from the server; id 0 (a form not yet stored) reads nothing.
		/// </summary>
		public void LoadData(int id)
		{
			if (id != 0)
			{
				PluralFormViewModel data = null;
				StartLoading();
				var t = Task.Factory.StartNew(() =>
				{
					data = ATDocGenerator.GetPluralForm(API as AlvoBexClient, id);
				});
				JCUIDispatcher.ContinueWithUI(t, () =>
				{
					Data = data;
					IsDirty = false;
					EndLoading();
				}, false);
			}
		}

		/// <summary>
		/// A new form starts dirty, so it can be saved before any edit.
		/// </summary>
		public void NewData(PluralFormViewModel data)
		{
			Data = data;
			IsDirty = true;
		}

		public int Id
		{
			get { return Data == null ? 0 : Data.Id; }
		}

		public string MasculineSingular
		{
			get { return Data == null ? string.Empty : Data.MasculineSingular; }
			set { if (Data != null && Data.MasculineSingular != value) { Data.MasculineSingular = value; IsDirty = true; NotifyPropertyChanged("MasculineSingular"); } }
		}

		public string FeminineSingular
		{
			get { return Data == null ? string.Empty : Data.FeminineSingular; }
			set { if (Data != null && Data.FeminineSingular != value) { Data.FeminineSingular = value; IsDirty = true; NotifyPropertyChanged("FeminineSingular"); } }
		}

		public string MasculinePlural
		{
			get { return Data == null ? string.Empty : Data.MasculinePlural; }
			set { if (Data != null && Data.MasculinePlural != value) { Data.MasculinePlural = value; IsDirty = true; NotifyPropertyChanged("MasculinePlural"); } }
		}

		public string FemininePlural
		{
			get { return Data == null ? string.Empty : Data.FemininePlural; }
			set { if (Data != null && Data.FemininePlural != value) { Data.FemininePlural = value; IsDirty = true; NotifyPropertyChanged("FemininePlural"); } }
		}

		public bool IsLoading
		{
			get { return m_IsLoadingCount != 0; }
		}

		public bool IsDirty
		{
			get { return m_IsDirty; }
			protected set
			{
				if (m_IsDirty != value)
				{
					m_IsDirty = value;
					NotifyPropertyChanged("IsDirty");
				}
			}
		}

		public ICommand SaveCommand
		{
			get
			{
				if (m_SaveCommand == null)
					m_SaveCommand = new RelayCommand(x => SaveData(), x => Data != null && IsDirty && !IsLoading);
				return m_SaveCommand;
			}
		}

		/// <summary>
		/// Gives up the changes: a stored form is read again, a new one is emptied.
		/// </summary>
		public ICommand CancelCommand
		{
			get
			{
				if (m_CancelCommand == null)
				{
					m_CancelCommand = new RelayCommand(x =>
					{
						if (Id != 0)
							LoadData(Id);
						else
							NewData(new PluralFormViewModel());
					}, x => Data != null && IsDirty && !IsLoading);
				}
				return m_CancelCommand;
			}
		}

		protected override FrameworkElement GetDefaultControl()
		{
			FrameworkElement control = new WebPluralFormEditControl();
			control.DataContext = this;
			return control;
		}

		protected PluralFormViewModel Data
		{
			get { return m_Data; }
			private set
			{
				if (m_Data != value)
				{
					m_Data = value;
					NotifyPropertyChanged(null);
				}
			}
		}

		/// <summary>
		/// Sends the form to the server; the answer becomes the data and OnDataSaved is raised.
		/// </summary>
		protected void SaveData()
		{
			PluralFormViewModel form = Data;
			PluralFormViewModel saved = null;
			StartLoading();
			var t = Task.Factory.StartNew(() =>
			{
				try
				{
					saved = ATDocGenerator.SavePluralForm(API as AlvoBexClient, form.Id, form);
				}
				catch (Exception ex)
				{
					JCMsgBox.ShowError(ex.Message, UIStrings.ErrorCaption);
				}
			});
			JCUIDispatcher.ContinueWithUI(t, () =>
			{
				if (saved != null)
				{
					Data = saved;
					IsDirty = false;
					OnDataSaved?.Invoke(this, EventArgs.Empty);
				}
				EndLoading();
			}, false);
		}

		protected void StartLoading()
		{
			JCUIDispatcher.ExecuteUI(() =>
			{
				m_IsLoadingCount += 1;
				NotifyPropertyChanged("IsLoading");
			});
		}

		protected void EndLoading()
		{
			JCUIDispatcher.ExecuteUI(() =>
			{
				m_IsLoadingCount -= 1;
				NotifyPropertyChanged("IsLoading");
				CommandManager.InvalidateRequerySuggested();
			});
		}
	}
}
