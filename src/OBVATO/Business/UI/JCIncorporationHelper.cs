/*
 * Opens an incorporation wizard chosen by jurisdiction abbreviation. "QC" leads to the Quebec
 * wizard backed by the JCCRAC service, and any other non-empty value leads to the Ontario wizard
 * backed by RENBEDOR. ShowIncorporation does this for request data it is given.
 * SetIncorporationMenu builds a tile whose command creates the request from the tile's
 * jurisdiction when invoked, closes the container and then shows the wizard.
 */
using OBVATO.SYRANOR;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Incorporation;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Core.UI;
using OBVATO.ESCCRAC.UI;

namespace OBVATO.Business.UI
{
    public static class JCIncorporationHelper
    {
        public static void ShowIncorporation(IncorporationData CorpoRequest, Context context, JCContainerManager containerManager)
        {
            if (CorpoRequest == null)
                return;

            // An empty jurisdiction takes the SYRANOR branch, but only "QC" opens a wizard. With an
            // empty jurisdiction the service is fetched and nothing is shown.
            if (string.IsNullOrEmpty(CorpoRequest.JuridictionAbbrev) || CorpoRequest.JuridictionAbbrev == "QC")
            {
                JCCRAC syranorService = null;
                syranorService = JCCRACServiceHelper.getService(context, containerManager);

                // quebec
                if (CorpoRequest.JuridictionAbbrev == "QC")
                {
                    // This Quebec wizard is built without a container, unlike the one created by
                    // the tile command.
                    JCCRACQuebecIncoWizardModel oModel = new JCCRACQuebecIncoWizardModel(CorpoRequest, syranorService, context);
                    oModel.Show();
                    return;
                }
            }
            else
            {
                // Any jurisdiction other than empty or "QC" uses the Ontario RENBEDOR wizard. If the
                // service cannot be initialized, nothing happens.
                RENBEDOR.RENBEDOR renbedorService = JCESCServiceHelper.InitializeService(context, containerManager);
                if (renbedorService == null)
                    return;

                JCESCOntarioIncoWizardModel oModel2 = new JCESCOntarioIncoWizardModel(CorpoRequest, renbedorService, context);
                oModel2.Show();
            }
        }

        /// <summary>
        /// Set the incorporation menu
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        public static JCIncoTileItemModel SetIncorporationMenu(JCContainerManager container, Context context, bool saveBeforeShow = false, int? actorId = null, int? matterId = null)
        {
            var newIncoMoralActorTile = new JCIncoTileItemModel(context);
            // The body runs only when the tile's command fires, so the request is built from
            // whichever Juridiction the tile holds at that moment. TileOpened is set first, even
            // when a null service later ends the command.
            newIncoMoralActorTile.ExecuteIncoCommand = new RelayCommand(rc =>
            {
                newIncoMoralActorTile.TileOpened = true;
                IncorporationData corpoRequest = BTIncorporation.CreateIncorporation(newIncoMoralActorTile.Juridiction?.Abbreviation, context, actorId, matterId);

                JCCRAC syranorService = null;
                RENBEDOR.RENBEDOR renbedorService = null;
                // Empty or "QC" jurisdictions need the JCCRAC service, and the command stops
                // without a message if it is null.
                if (string.IsNullOrEmpty(corpoRequest.JuridictionAbbrev) || corpoRequest.JuridictionAbbrev == "QC")
                {
                    syranorService = JCCRACServiceHelper.getService(context, container);
                    if (syranorService == null)
                        return;

                    // quebec
                    if (corpoRequest.JuridictionAbbrev == "QC")
                    {
                        JCCRACQuebecIncoWizardModel oModel = new JCCRACQuebecIncoWizardModel(corpoRequest, syranorService, context, container);
                        // The container is closed with true before the wizard is shown, although
                        // the wizard still receives the container reference.
                        container.CloseContainer(true);
                        oModel.Show();
                        return;
                    }

                    // We need to save before opening the SYRANOR if GA Data has been edited.
                    if (saveBeforeShow && corpoRequest.Save() != Status.Ok)
                    {
                        JCMsgBox.ShowError("Unable to create incorporation", "");
                        return;
                    }
                }
                else
                {
                    renbedorService = JCESCServiceHelper.InitializeService(context, container);
                    if (renbedorService == null)
                        return;

                    JCESCOntarioIncoWizardModel oModel = new JCESCOntarioIncoWizardModel(corpoRequest, renbedorService, context, container);
                    container.CloseContainer(true);
                    oModel.Show();
                    return;
                }
            });
            // The tile is returned with its command wired but not run; nothing inside the lambda
            // runs until the command fires.
            return newIncoMoralActorTile;
        }
    }
}
