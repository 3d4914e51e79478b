/*
 * Provides the document-generator entry points for this module. These are the non-modal template
 * management window, a modal template picker, the permission and schema check that both call
 * first, and a prompt for the matter used in management mode. The management window and the chosen
 * matter are kept in shared state. The window is stored in the current context under
 * "ManageDocTemplateWnd", and the matter is held in a static field. The window's Closing handler
 * clears both, so the next session starts fresh. One static flag makes schema registration and
 * library import run only on the first permitted check.
 */
#pragma warning disable SYSLIB0014 // Type or member is obsolete
using OBVATO.Business.UI.ValriRio;
using OBVATO.SYRANOR;
using OBVATO.SYRANOR.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjectsUI.Report;
using OBVATO.Core.DataObjectsUI.Report.Queries;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.GoogleCalendar;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Core.UI.Report;
using OBVATO.Core.UI.Report.Columns;
using OBVATO.Core.Utils;
using OBVATO.ValriRio.Fields;
using OBVATO.ImportExport.Interop;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using OBVATO.Jaltetro.JuridocCatalog;

namespace OBVATO.Business.UI.ValriRio
{
    public static class JDocHelper
    {
        #region fields

        static bool isinitialized;
        private static Matter m_ManageMatter = null;

        #endregion

       

        #region Methods

        /// <summary>
        /// Affiche la fenêtre des modèles juridoc pour un utilistaion en mode gestion
        /// </summary>
        public static void ManageDocTemplates()
        {
            if (!CheckDocGeneratorContext())
            {
                return;
            }
            // vérifie si la fenêtre existante et la replace au premier plan
            JCCoreWindow window = Singleton<Contexts>.Instance.CurrentContext["ManageDocTemplateWnd"] as JCCoreWindow;
            // With no window cached in the context, a new one is built. Otherwise the existing one
            // is brought forward, so only one management window exists per context.
            if (window == null)
            {
                ContentBaseCollection collection = new ContentBaseCollection(null);
                collection.Load();
                // Filtre les modèles en séparant le témoins et les uniques (regroupement avec __)
                // Utilisation du standard
                LibraryHelper.FilterContentList(collection, true);
                JDocContentCollectionModel model = new JDocContentCollectionModel(collection, true);
                model.ModelUniqueTag = "GestionValriRio";
                // Vérifie la présence d'une mise à jour
                model.CheckForMaj();

                window = new JCEmptyWindow();
                window.Icon = Singleton<JCCoreResource>.Instance.Dictionary["IxdeVexImageSource"] as ImageSource;
                window.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ValriRioumentIcon"] as Style;

                // ShowNonModal returns right away, so the window is cached in the context on the
                // next line, while it is open.
                model.ContainerManager.ShowNonModal(window, model.Title, model.ControlView, model);
                Singleton<Contexts>.Instance.CurrentContext["ManageDocTemplateWnd"] = window;
                // On close, the window loses its owner, its context entry is cleared so the next
                // call builds a new window, and ManageMatter is reset so AskOrGetManageModelMatter
                // prompts again.
                window.Closing += (x, y) =>
                {
                    Window w = (x as Window);

                    //Gros hack pour region print
                    if (w != null)
                        w.Owner = null;

                    Singleton<Contexts>.Instance.CurrentContext["ManageDocTemplateWnd"] = null;
                    ManageMatter = null;
                };
            }
            else
            {
                // A minimized window is restored before Activate so it actually shows in front.
                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }
                window.Activate();
            }
            
        }

        /// <summary>
        /// Opens a modal picker limited to the given content types and returns the chosen item. It
        /// returns null when the access check fails, the dialog is cancelled or the selection is
        /// not a ContentBase.
        /// </summary>
        public static ContentBase GetDocTemplate(Context context, ContentType[] types)
        {
            ContentBase result = null;

            if (!CheckDocGeneratorContext(context))
            {
                return result;
            }
            JCCoreWindow window = Singleton<Contexts>.Instance.CurrentContext["ManageDocTemplateWnd"] as JCCoreWindow;
            List<ContentBase> listContent = ContentBaseCollection.GetContentOfTypes(context, types);
            LibraryHelper.FilterContentList(listContent, true);
            JDocContentCollectionModel model = new JDocContentCollectionModel(listContent, true);
            model.InitializeFind();
            // Selecting an item closes the modal dialog, which lets ShowModal return true.
            model.CloseOnSelect = true;
            model.ModelUniqueTag = "GestionValriRio";

            window = new JCEmptyWindow();
            window.Icon = Singleton<JCCoreResource>.Instance.Dictionary["IxdeVexImageSource"] as ImageSource;
            window.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ValriRioumentIcon"] as Style;

            if (model.ContainerManager.ShowModal(window, model.Title, model.ControlView, model))
            {
                result = model.SelectedItem as ContentBase;
            }
            return result;
        }

        /// <summary>
        /// Vérifie que les registres de schéma pour la génération de documents est initialisés
        /// </summary>
        /// <param name="context">Le context concerné</param>
        public static bool CheckDocGeneratorContext(Context context = null)
        {
            // Without an argument, the check applies to the current context.
            if (context == null)
                context = Singleton<Contexts>.Instance.CurrentContext;
            // Vérifie les droits d'accès au module de génération de documents
            if (!Singleton<PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.GeneralProductionValriRio, BTFeaturePermission.Actions.Read, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return false;
            }

            // isinitialized is static and shared by all contexts. The indexed schema and the
            // library import run only when the checked context is the current one and the base
            // schema registered with _Ok.
            if (!isinitialized)
            {
                // Enregistre le schema de stockage dans la cache de la base de données 
                if (context.Storage.RegisterSchema(new OBVATO.Core.DocGenerator.DataObjects.DocGeneratorSchema_1_7()) == Status._Ok)
                {
                    // Si la pile est de niveau principal alors on exécute les opération d'enregistrement
                    
                    if( Singleton<Contexts>.Instance.CurrentContext == context)
                    {
                        // Enregistre les tables d'indexation des données de documents pour la recherche en valririo.
                        context.Storage.RegisterSchema(new OBVATO.Core.DocGenerator.DataObjects.DocGeneratorIndexedSchema_1_1());
                        ImportDocGeneratorLibrary();
                    }
                }
            }
            // The flag is set after any call that passes the permission check, whatever the
            // registration status. Later calls for any context therefore skip registration
            // entirely.
            isinitialized = true;
            
            return true;
        }

        /// <summary>
        /// Imports every .zip library found in the model folder of the current context's server
        /// path. Each file that imports with _Ok is deleted. A failed delete is ignored and leaves
        /// the file in place.
        /// </summary>
        private static void ImportDocGeneratorLibrary()
        {
           
                string strPath = OBVATO.Core.Utils.JCPathHelper.GetJcSrvPathFromContext(Singleton<Contexts>.Instance.CurrentContext, OBVATO.Core.Utils.JCPathHelper.c_Modele);
                if (!string.IsNullOrEmpty(strPath) && Directory.Exists(strPath))
                {
                    // ToList takes a snapshot of the file names before any of them are deleted
                    // inside the loop.
                    foreach (string file in Directory.EnumerateFiles(strPath, "*.zip").ToList())
                    {
                        if (JDocLibraryManager.ImportLibrary(file, false) == Status._Ok)
                        {
                            try
                            {
                                File.Delete(file);
                            }
                            catch
                            {

                            }
                        }
                    }
                }
            
        }
        /// <summary>
        /// Returns the cached ManageMatter, or asks the user to pick one through MatterReportView
        /// and caches the choice. Cancelling returns null and leaves the cache empty. The
        /// permission checked here is the matter-management read right.
        /// </summary>
        public static Matter AskOrGetManageModelMatter(Context context)
        {
            // This access check is that of the matter picker (managing matters), not DocGenerator's.
            if (!Singleton<PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.MatterManageMattersFeature, BTFeaturePermission.Actions.Read, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return null;
            }
            if (ManageMatter == null)
            {
                MatterReportView dialog = new MatterReportView(null, true,context);
                dialog.Initialize();
                if (dialog.ShowDialog() == true)
                {
                    ManageMatter = dialog.GetSelectedMatter();
                }
                else
                {
                    return null;
                }
            }
            return ManageMatter;
        }
        /// <summary>
        /// Static, so a single matter is shared by all callers until the management window closes
        /// and clears it.
        /// </summary>
        public static Matter ManageMatter { get { return m_ManageMatter; } set { m_ManageMatter = value; } }
        #endregion
    }


}
