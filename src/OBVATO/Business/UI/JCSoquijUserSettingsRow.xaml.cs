/*
 * Keeps a settings row's password box and its SoquijUserSettingsModel in sync by hand. On load the
 * row copies the model's password into the box and subscribes to the model's changes. On unload it
 * writes the box back to the model and unsubscribes. Losing focus also writes the box back, and a
 * "Model" or unnamed property change reloads the box.
 */
using OBVATO.Business.Model;
using OBVATO.Utilities;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Business.UI
{
    public partial class JCSoquijUserSettingsRow
    {
        public JCSoquijUserSettingsRow()
        {
            InitializeComponent();

            Loaded += JCSoquijUserSettingsRow_Loaded;
            Unloaded += JCSoquijUserSettingsRow_Unloaded;
        }

        private void JCSoquijUserSettingsRow_Loaded(object sender, RoutedEventArgs e)
        {
            var model = DataContext as SoquijUserSettingsModel;
            if (model != null)
            {
                soquijPassword.Password = model.SoquijPassword;
                // This subscription is removed in the Unloaded handler, so a row that loads more
                // than once does not add the handler again.
                model.PropertyChanged += SoquijUserSettings_PropertyChanged;
            }
        }

        private void JCSoquijUserSettingsRow_Unloaded(object sender, RoutedEventArgs e)
        {
            var model = DataContext as SoquijUserSettingsModel;
            if (model != null)
            {
                // The typed password is saved before detaching, so a value the LostFocus handler
                // has not written yet is kept.
                model.SoquijPassword = soquijPassword.Password;
                model.PropertyChanged -= SoquijUserSettings_PropertyChanged;
            }
        }

        private void SoquijUserSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null property name means every property changed, so it reloads the box just as
            // "Model" does.
            if (e.PropertyName == "Model" || e.PropertyName is null)
            {
                var model = DataContext as SoquijUserSettingsModel;
                if (model != null)
                {
                    soquijPassword.Password = model.SoquijPassword;
                }
            }
        }

        private void soquijPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            var model = DataContext as SoquijUserSettingsModel;
            if (model != null)
            {
                model.SoquijPassword = soquijPassword.Password;
            }
        }
    }
}
