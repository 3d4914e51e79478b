/*
 * Shows conflict-of-interest information in one of two ways and reports problems through error
 * message boxes. DisplayConflict chooses the route from the module's registration key. An empty
 * key opens a local dialog over the module's context. A non-empty key opens a remote report dialog
 * through the web API client. ValidateConflictRegistrationKey asks the API whether a key is
 * accepted. After a remote display the caller's client variable is set to null, so it must be
 * supplied again before the next remote call.
 */
using System;

using System.Windows;

using OBVATO.WebApi.Client;

using AlvoBex.Client;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Conflict;
using OBVATO.Core.UI;




namespace OBVATO.Business.UI
{
    public static class ConflictOfInterestHelper
    {

        /// <summary>
        /// Returns true only when a client exists and CheckRegistrationKey accepts the key; both a
        /// null client and a rejected key return false after an error box.
        /// </summary>
        public static bool ValidateConflictRegistrationKey(WebAPIClient api, string registrationKey)
        {
            bool validated = false;
            if(api != null)
            {
                validated = ATConflict.CheckRegistrationKey(api, registrationKey);

                if(!validated)
                    JCMsgBox.ShowError(ConflictStrings.ErrorConflictIsInactive, BUIStrings.ConflictOfInterest);
            }
            else
            {
                JCMsgBox.ShowError(BUIStrings.ErrorConflictRemoteApiUrlNotSet, BUIStrings.ConflictOfInterest);
                return validated;
            }

            return validated;
        }
        public static void DisplayConflict(ConflictModule.ConflictModule module, ref WebAPIClient api)
        {
            // The key alone picks the route: a null or empty key goes local even when api is set,
            // and a key with a null api only shows the URL-not-set error.
            if(String.IsNullOrEmpty(module.ConflictRegistrationKey))
                DisplayConflictLocal(module.Context);
            else if(api != null)
                DisplayConflictRemote(module, ref api);
            else
                JCMsgBox.ShowError(BUIStrings.ErrorConflictRemoteApiUrlNotSet, BUIStrings.ConflictOfInterest);
        }

        static void DisplayConflictLocal(Context context)
        {
            JCLocalConflictOfInterestCollectionView dialog = new JCLocalConflictOfInterestCollectionView(context, null);
            // The InitializeAsync result is not awaited, so ShowDialog is called right after it.
            dialog.InitializeAsync();
            dialog.ShowDialog();
        }

        static void DisplayConflictRemote(ConflictModule.ConflictModule module, ref WebAPIClient api)
        {

            // If either argument is null, nothing is shown and no message appears.
            if(api != null && module != null)
            {
                var form = new ConflictListForm();
               

                var dialog = new WebConflictReportView(api, module.ConflictRegistrationKey, form, null);
                dialog.InitializeAsync(null);
                dialog.ShowDialog();
                // Because api is passed by ref, this clears the caller's variable, and a later
                // DisplayConflict with it shows the URL-not-set error.
                api = null;
            }
            
        }

    }
}
