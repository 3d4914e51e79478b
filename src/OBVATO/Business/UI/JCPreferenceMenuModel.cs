/*
 * Edits the user's preferences (date formats per language, document folder, time rounding and
 * number format) and writes them back through the context's core module. InitializePreference
 * loads every value from that module into fields. Setters mark the model dirty and raise change
 * notifications, and changes inside the nested amount model do the same through its
 * PropertyChanged handler. Save and Cancel are enabled only while the model is dirty: save pushes
 * all values to the core module and rebuilds the context culture, while cancel reloads everything
 * from the module. Leaving the view or closing the window while dirty asks the user to save,
 * discard or stay.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using System.Windows;
using OBVATO.Utilities;
using System.Windows.Input;
using System.Windows.Forms;
using OBVATO.Core.Utils;
using OBVATO.Core.ThirdParty;
using OBVATO.Core.JurisNumber;
using OBVATO.Business.Model;


namespace OBVATO.Business.UI
{
    public class JCPreferenceMenuModel : OBVATO.Core.UI.JCStandardMenuView
    {
        #region Variables Membres
        /// <summary>
        /// Null until the first read of IsModeConsultationOnly, which then caches the permission
        /// result for the life of this object.
        /// </summary>
        bool? m_IsModeConsultationOnly = null;
        /// <summary>
        /// Loaded from the core module; stays null if no core module was found.
        /// </summary>
        int? m_TimeRoundingFormat = null;
        /// <summary>
        /// Replaced on each InitializePreference; the old instance is unsubscribed first so it can
        /// no longer mark this model dirty.
        /// </summary>
        AmountPreferenceModel m_AmountPreferenceModel;
        #endregion
        public JCPreferenceMenuModel(OBVATO.Core.DataObjects.Context context, ContainerModel container)
            : base(BUIStrings.PreferencesMenuTitle, new JCIcon("SettingsIcon"), context, container, 0)
        {
            // Fields are loaded directly rather than through setters, so construction leaves
            // IsDirty false.
            InitializePreference();
        }

        public bool IsModeConsultationOnly
        {
            get
            {
                // ReferenceEquals on a boxed nullable is true only when it has no value, so the
                // permission is computed once.
                if (object.ReferenceEquals(m_IsModeConsultationOnly, null))
                {
                    // True when the context lacks write access to the main preferences feature;
                    // because the result is cached, later permission changes are not seen.
                    m_IsModeConsultationOnly = !Singleton<PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.MainPrefTab, BTFeaturePermission.Actions.Write, this.Context);
                }
                return m_IsModeConsultationOnly.Value;
            }
        }

        #region Property IsDirty
        bool m_IsDirty;
        public bool IsDirty
        {
            get { return m_IsDirty; }
            set
            {
                // Notifies only on a real change; ExecuteSaveCommand and the amount handler write
                // m_IsDirty directly instead.
                if (this.m_IsDirty != value)
                {
                    m_IsDirty = value;
                    NotifyPropertyChanged("IsDirty");
                }
            }
        }
        #endregion

        #region Property DateFormat
        /// <summary>
        /// Maps a language code to a date format; it is loaded from the core module and saved back
        /// whole.
        /// </summary>
        Dictionary<string, string> m_DateFormatDictionary;
        public string DateFormat
        {
            // Shows the format for the language currently selected in DateFormatLanguage, or an
            // empty string when that language has no entry.
            get
            {
                string format;
                if (m_DateFormatDictionary.TryGetValue(DateFormatLanguage, out format))
                    return format;
                else
                    return string.Empty;
            }
            set
            {
                // Setting a value equal to the current one, including an empty string for a
                // language with no entry, changes nothing and leaves IsDirty untouched.
                if (DateFormat != value)
                {
                    // Adds the key if it is absent, so editing the format of a language with no
                    // entry creates that entry.
                    m_DateFormatDictionary[DateFormatLanguage] = value;

                    this.IsDirty = true;

                    NotifyPropertyChanged("DateFormat");
                }
            }
        }
        #endregion

        #region Property DateFormatLanguage
        string m_DateFormatLanguage;
        public string DateFormatLanguage
        {
            get
            {
                return m_DateFormatLanguage;
            }
            set
            {
                // Changing the language does not mark the model dirty; it only switches which
                // dictionary entry DateFormat shows, which is why DateFormat is also notified.
                if (m_DateFormatLanguage != value)
                {
                    m_DateFormatLanguage = value;
                    NotifyPropertyChanged("DateFormatLanguage");
                    NotifyPropertyChanged("DateFormat");
                }
            }
        }
        List<string> m_AvailableLanguages;
        public List<string> AvailableLanguages
        {
            get
            {
                // Built once from the default supported languages, keeping only their codes;
                // ExecuteToggleLanguageCommand cycles through this list.
                if (m_AvailableLanguages == null)
                {
                    JCSupportedLanguages SupportedLanguages = new JCSupportedLanguages();
                    SupportedLanguages.AddDefaultLanguages();
                    m_AvailableLanguages = SupportedLanguages.Select(x => x.Code).ToList();
                }
                return m_AvailableLanguages;
            }
        }
        #endregion

        List<string> m_AvailableDateFormats;
        public List<string> AvailableDateFormats
        {
            get
            {
                // Stays null while no core module is available; once loaded, the list is cached.
                if (m_AvailableDateFormats == null && m_CoreModule != null)
                    m_AvailableDateFormats = m_CoreModule.GetAvailableDateFormats();

                return m_AvailableDateFormats;
            }
        }

        #region Property JCDocumentPath
        string m_JCDocumentPath;
        public string JCDocumentPath
        {
            get { return m_JCDocumentPath; }
            set
            {
                if (this.m_JCDocumentPath != value)
                {
                    m_JCDocumentPath = value;
                    this.IsDirty = true;
                    NotifyPropertyChanged("JCDocumentPath");
                }
            }
        }
        #endregion

        public List<int> AvailableTimeRounding
        {
            get
            {
                // Read from BTUserSettings on every access, not cached.
                return BTUserSettings.GetAvailableTimeRounding();
            }
        }
        #region Property TimeRoundingFormat
        
        public int? TimeRoundingFormat
        {
            get { return m_TimeRoundingFormat; }
            set
            {
                if (this.m_TimeRoundingFormat != value)
                {
                    m_TimeRoundingFormat = value;
                    this.IsDirty = true;
                    NotifyPropertyChanged("TimeRoundingFormat");
                }
            }
        }
        #endregion
        public AmountPreferenceModel AmountPreferenceModel
        {
            get
            {
                return m_AmountPreferenceModel;
            }
            set
            {
                // Assigning a new instance here neither marks the model dirty nor attaches the
                // dirty-tracking handler; only InitializePreference subscribes to the amount
                // model.
                if (!object.ReferenceEquals(this.m_AmountPreferenceModel, value))
                {
                    m_AmountPreferenceModel = value;
                    NotifyPropertyChanged("AmountPreferenceModel");
                }
            }
        }
        
        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement preferenceControl = new JCPreferenceControl();

            preferenceControl.DataContext = this;
            return preferenceControl;
        }

        /// <summary>
        /// Lorsque l'utilisateur demande à clôturer le menu courant
        /// </summary>
        protected override void OnContentChanging(object sender, CancelEventArgs e)
        {
            // Navigating away and closing the window both go through OnLeavingView, which may
            // cancel the event.
            OnLeavingView(e);
        }
        
        protected override void OnWindowClosing(object sender, CancelEventArgs e)
        {
            OnLeavingView(e);
        }

        /// <summary>
        /// Acts only when the model is dirty. Yes saves, and cancels the leave if the save returns
        /// false. No discards the edits by reloading from the core module and lets the leave go
        /// ahead. Any other answer keeps the user here.
        /// </summary>
        protected virtual void OnLeavingView(CancelEventArgs e)
        {
            if (this.IsDirty)
            {
                MessageBoxResult result = JCMsgBox.ShowYesNoCancel(UIStrings.TxtConfirmChanges);

                if (result == MessageBoxResult.Yes)
                {
                    //On sauvegarde les modifications et si la sauvegarde reussit on continue sinon on reste ici
                    if (!ExecuteSaveCommand(null))
                        e.Cancel = true;
                }
                else if (result == MessageBoxResult.No)
                {
                    ExecuteCancelCommand(null);
                    //S'il dit non on sauvegarde pas les modifications
                }
                else
                    e.Cancel = true;
            }
        }
        private void InitializePreference()
        {
            // Detaching before replacing the model stops a discarded amount model from setting
            // IsDirty.
            if (m_AmountPreferenceModel != null)
                m_AmountPreferenceModel.PropertyChanged -= m_AmountPreferenceModel_PropertyChanged;

            m_IsDirty = false;
            // Starts on the context's culture language in lowercase, matching the lowercase lookup
            // in ExecuteSaveCommand.
            m_DateFormatLanguage = Context.Culture.TwoLetterISOLanguageName.ToLower();
            // When no core module is found, nothing below runs, and the other preference fields
            // keep their previous values, or null on the first call.
            m_CoreModule = (CoreModule)CoreModule.GetCoreModule(Context);
            if (m_CoreModule != null)
            {
                // The amount model is built from the stored number format, and its changes feed
                // m_AmountPreferenceModel_PropertyChanged.
                m_AmountPreferenceModel = new AmountPreferenceModel(Context, m_CoreModule.GetNumberFormat());
                m_AmountPreferenceModel.PropertyChanged += m_AmountPreferenceModel_PropertyChanged;
                m_DateFormatDictionary = m_CoreModule.GetDateFormatDictionary();
                m_JCDocumentPath = m_CoreModule.GetJCDocumentPath();
                m_TimeRoundingFormat = m_CoreModule.GetTimeRoundingFormat();
            }
        }
        /*******************************************************************
         * Save command
         *******************************************************************/

        ICommand m_SaveCommand;
        public ICommand SaveCommand
        {
            get
            {
                // The can-execute predicate ties the command's enabled state to IsDirty.
                if (m_SaveCommand == null)
                    m_SaveCommand = new RelayCommand(x => ExecuteSaveCommand(x), x => IsDirty);

                return m_SaveCommand;
            }
        }

        /// <summary>
        /// Returns whether the save succeeded, which OnLeavingView uses to decide whether to cancel
        /// leaving.
        /// </summary>
        private bool ExecuteSaveCommand(object x)
        {
            string currentFormat = null;
            string currentLang = Context.Culture.TwoLetterISOLanguageName; ;
            // Only the format for the context's current language becomes the application date
            // format. For example, with culture fr-CA the "fr" entry is applied; if there is none,
            // the application setting is left unchanged.
            if (m_DateFormatDictionary.TryGetValue(currentLang.ToLower(), out currentFormat))
                Context.ApplicationSettings.DateFormat = currentFormat;
 

            // The formats of all languages are saved, including ones edited after switching
            // DateFormatLanguage.
            m_CoreModule.SetDateFormatDictionary(m_DateFormatDictionary);
            m_CoreModule.SetJCDocumentPath(this.JCDocumentPath);
            // TimeRoundingFormat must hold a value at this point because of the cast.
            m_CoreModule.SetTimeRoundingFormat((int)this.TimeRoundingFormat);
            m_CoreModule.SetNumberFormat(this.AmountPreferenceModel.FormatSettingsString());

            // The context culture is recreated for the current language and applied to the UI
            // after the new settings are stored.
            Context.Culture = ContextCultureInfoHelper.CreateCulture(Context, currentLang);
            ContextCultureInfoHelper.SetUICulture(Context.Culture);
            // Written directly; NotifyPropertyChanged(null) then signals that every property
            // changed, which refreshes all bindings, including IsDirty.
            m_IsDirty = false;
            NotifyPropertyChanged(null);
            return true;
        }

        /*******************************************************************
         * Cancel command
         *******************************************************************/

        ICommand m_CancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (m_CancelCommand == null)
                    m_CancelCommand = new RelayCommand(x => ExecuteCancelCommand(x), x => IsDirty);

                return m_CancelCommand;
            }
        }

        private void ExecuteCancelCommand(object x)
        {
            // Reloading from the core module discards unsaved edits, resets IsDirty to false and
            // creates a fresh amount model; the null notification then refreshes all bindings.
            InitializePreference();
            NotifyPropertyChanged(null);
        }
        /*******************************************************************
        * Répertoire JCDocuments
        *******************************************************************/
        ICommand m_AskJCDocumentPathCommand;
        public ICommand AskJCDocumentPathCommand
        {
            get
            {
                if (m_AskJCDocumentPathCommand == null)
                    m_AskJCDocumentPathCommand = new RelayCommand(x => ExecuteAskJCDocumentPathCommand());

                return m_AskJCDocumentPathCommand;
            }
        }

        private void ExecuteAskJCDocumentPathCommand()
        {
            // Affichage du browse folder
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.ShowNewFolderButton = true;
            // The dialog opens on the current path; the chosen folder goes through the
            // JCDocumentPath setter, so picking a different folder marks the model dirty.
            dlg.SelectedPath = JCDocumentPath;
            dlg.Description = "Selection du répertoire JCDocuments";
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                JCDocumentPath = dlg.SelectedPath;
            }
        }

        void m_AmountPreferenceModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A property change of any name in the amount model counts as an edit.
            m_IsDirty = true;
            this.NotifyPropertyChanged("IsDirty");
            this.NotifyPropertyChanged("AmountPreferenceModel");
        }
        /*******************************************************************
         * Toggle language command
         *******************************************************************/

        ICommand m_ToggleLanguageCommand;
        public System.Windows.Input.ICommand ToggleLanguageCommand
        {
            get
            {
                if (m_ToggleLanguageCommand == null)
                    m_ToggleLanguageCommand = new RelayCommand(x => ExecuteToggleLanguageCommand());

                return m_ToggleLanguageCommand;
            }
        }

        private void ExecuteToggleLanguageCommand()
        {
            // Cycles the date format language. With languages ["fr","en"] and "fr" current, index
            // 0 becomes (0+1)%2 = 1, giving "en", and from "en" it wraps back to "fr". A current
            // language not in the list jumps to the first one, and with one language or none
            // nothing happens.
            int languageCount = AvailableLanguages.Count;
            if (languageCount > 1)
            {
                int currentLangIndex = AvailableLanguages.IndexOf(DateFormatLanguage);
                if (currentLangIndex != -1)
                {
                    currentLangIndex = (currentLangIndex + 1) % languageCount;
                    DateFormatLanguage = AvailableLanguages[currentLangIndex];
                }
                else
                    this.DateFormatLanguage = AvailableLanguages[0];
            }
        }
        #region membre
        /// <summary>
        /// Obtained in InitializePreference; loading, saving and the available date formats all go
        /// through it.
        /// </summary>
        CoreModule m_CoreModule;
        #endregion
    }
}
