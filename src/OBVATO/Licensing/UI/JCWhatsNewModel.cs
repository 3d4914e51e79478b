using System;
using System.Diagnostics;
using System.Windows;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Licensing.UI
{
    /// <summary>
    /// Offers, once per program version, to open the page telling what is new. Version is the
    /// program version to tell about, or empty when it was already offered and the user asked not
    /// to be asked again (settings LICWhatsNewVersion and LICWhatsNewChecked).
    /// </summary>
    public class JCWhatsNewModel
    {
        private readonly Context m_Context;

        public JCWhatsNewModel(Context context)
        {
            m_Context = context;
            Version = string.Empty;

            Version exeVersion = JCVersionHelper.GetExeVersion();
            LicensingModule module = LicensingModule.GetLicensingModule(context);
            if (exeVersion != null && module != null)
            {
                string current = exeVersion.ToString(2);
                string shownVersion = module.Settings.GetSetting(LicensingSettings1_1.c_LicensingWhatsNewVersion).Value.CastTo<string>();
                bool doNotShow = module.Settings.GetSetting(LicensingSettings1_1.c_LicensingWhatsNewChecked).Value.CastTo<bool>();
                if (!(current == shownVersion && doNotShow))
                {
                    Version = current;
                }
            }
        }

        public string Version { get; private set; }

        public bool DoNotShowAnymore { get; set; }

        /// <summary>
        /// The page of this version: WhatsNewJEWebURL with {0} = version and {1} = client number.
        /// </summary>
        public string Url
        {
            get
            {
                LicensingModule module = LicensingModule.GetLicensingModule(m_Context);
                if (module == null || string.IsNullOrEmpty(module.WhatsNewJEWebURL))
                    return string.Empty;
                return string.Format(module.WhatsNewJEWebURL, Version, Uri.EscapeDataString(module.RegClientNo ?? string.Empty));
            }
        }

        /// <summary>
        /// Asks whether to open the page (with "do not ask again"), and opens it on yes.
        /// </summary>
        public bool ShowDialog()
        {
            bool? doNotAskAgain = DoNotShowAnymore;
            MessageBoxResult answer = JCMsgBox.ShowYesNo(ref doNotAskAgain, LicensingStrings.Ctrl_WhatsNewQuestion,
                MessageBoxYesNoAction.Continue, LicensingStrings.Ctrl_WhatsNewTitle, LicensingStrings.Ctrl_WhatsNewDoNoAskAgain);
            DoNotShowAnymore = doNotAskAgain == true;

            string url = Url;
            if (answer == MessageBoxResult.Yes && !string.IsNullOrEmpty(url))
            {
                Process.Start(url);
                return true;
            }
            return false;
        }
    }
}
