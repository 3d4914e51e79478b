/*
 * Builds, on each ShowDialog call, the tiles the user may use to pick or create an actor. It then
 * either runs the only tile at once or shows all the tiles in a modal dialog. Each tile's command
 * opens its own dialog, stores a saved result in CreatedObject (or a multi-selection in
 * CreatedObjects) and closes the container, which ends the modal menu. ShowDialog reads its return
 * value from those two properties afterwards. Tiles depend on feature permissions and on the menu
 * type given to the constructor, so one menu serves moral-only, physical-only, group-only or
 * unrestricted choices.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;
using System.Windows;
using OBVATO.Core;
using OBVATO.Core.Corporate;
using OBVATO.Classes;
using OBVATO.Core.SOQUIJ;
using OBVATO.Core.BusinessConnect;
using OBVATO.Reporting;
using OBVATO.Core.SOQUIJ.CRM;
using OBVATO.ValriRio;
using OBVATO.Reporting.UI;
using OBVATO.Core.Conflict;
using OBVATO.ESCCRAC.UI;
using System.IO;
using Microsoft.Win32;
using OBVATO.DataContracts;
using OBVATO.Core.Incorporation;
using OBVATO.ValriRio.Word;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Tile menu for choosing an existing actor or creating a moral actor, physical actor, group,
    /// lawyer-based actor or incorporation, with each tile shown only when permissions and the menu
    /// type allow it.
    /// </summary>
    public class JCCreateActorMenu : JCCreateMenu
    {
        /// <summary>
        /// Filters which creation tiles appear and is passed to the actor pickers, so an existing
        /// actor is chosen from the same kind.
        /// </summary>
        private ActorMenuType m_ActorMenuType;
        
        private bool m_ActorToIncorporateCreated = false;
        public bool ActorToIncorporateCreated
        {
            get { return m_ActorToIncorporateCreated; }
            set { m_ActorToIncorporateCreated = value; }
        }

        /// <summary>
        /// When false, the tile for an existing actor is left out; the flag is also passed to every
        /// JCEditActorModel this menu creates.
        /// </summary>
        private bool m_CloseOnExistingActorSelection;

        public JCCreateActorMenu(Context context, bool closeOnExistingActorSelection, ActorMenuType actorMenuType = ActorMenuType.All) 
            : base(context)
        {
            m_ActorMenuType = actorMenuType;
            m_CloseOnExistingActorSelection = closeOnExistingActorSelection;
            // The create button binds to DoCommand, so pressing it rebuilds and shows the menu;
            // the caller reads CreatedObject or CreatedObjects afterwards.
            this.DoCommand = new RelayCommand((x) => { this.ShowDialog(); });
            this.ContainerManager.CanCloseParentWindow = true;
        }
    
        /// <summary>
        /// Declared with new, so a call made through a JCCreateMenu reference runs the base
        /// ShowDialog instead of this one.
        /// </summary>
        public new bool ShowDialog() 
        {
            // Clears the previous result so the return value reflects only this run.
            this.CreatedObject = null;
            this.CreatedObjects = null;
            // Tiles are cleared so that repeated calls do not stack duplicate tiles.
            this.TilesViewItems.Clear();

            // Without display rights on actors no tile is built and the call returns false.
            if (!Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.PeopleCRUDFeature, BTFeaturePermission.Actions.Read, this.Context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return false;
            }

            // The tile for picking an existing actor is offered only when choosing one should
            // close the menu.
            if (m_CloseOnExistingActorSelection)
            {
                JCTileItemModel actorExistant = new JCTileItemModel();
                actorExistant.TileControl = new JCGestionActorTileControl();
                actorExistant.DoCommand = new RelayCommand((rc) =>
                {
                    // Single-select fills CreatedObject and multi-select fills CreatedObjects;
                    // either one counts as success in the return value.
                    if (!this.MultiSelect)
                    {
                        // Both pickers receive the menu type, so the choice is limited to the same
                        // kind of actor.
                        this.CreatedObject = ActorHelper.SelectActor(this.Context, m_ActorMenuType, null, null);
                    }
                    else
                    {
                        this.CreatedObjects = ActorHelper.SelectActors(this.Context, m_ActorMenuType, null, null);
                    }
                    // The menu closes even when the picker was cancelled; both results then stay
                    // null and ShowDialog returns false.
                    ContainerManager.CloseContainer(true);
                }
                );
                this.TilesViewItems.Add(actorExistant);
            }

            // The moral tile needs read rights on moral actors and a menu type of All or
            // MoralActor.
            if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MoralPeopleFeature, BTFeaturePermission.Actions.Read, Context))
            {
                if (m_ActorMenuType == ActorMenuType.All || m_ActorMenuType == ActorMenuType.MoralActor)
                {
                    JCTileItemModel newMoralActor = new JCTileItemModel();
                    newMoralActor.TileControl = new JCMoralActorTileControl();
                    newMoralActor.DoCommand = new RelayCommand((rc) =>
                    {
                        MoralActor moralActor = new MoralActor(this.Context, ActorType.Moral);
                        // Clears change tracking on the new actor so its initial state does not
                        // count as an edit.
                        moralActor.Tracker.Clear();
                        JCEditActorModel editActorModel = new JCEditActorModel(moralActor, m_CloseOnExistingActorSelection, null, true);
                        // When the editor is cancelled the container is not closed, so the menu
                        // stays open for another choice.
                        if(editActorModel.ShowDialog())
                        {
                            // Only a saved actor is returned; if the dialog closes on a still-new
                            // actor, the menu closes with no result.
                            if (editActorModel.Data != null && !editActorModel.Data.IsNew)
                            {
                                CreatedObject = editActorModel.Data;
                            }
                            ContainerManager.CloseContainer(true);
                        }
                        // CreatedObject already holds the actor reference, so clearing Data on the
                        // edit model does not affect the result.
                        editActorModel.Data = null;
                    });
                    this.TilesViewItems.Add(newMoralActor);
                }
            }

            if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.PhysicalPeopleFeature, BTFeaturePermission.Actions.Read, Context))
            {
                if (m_ActorMenuType == ActorMenuType.All || m_ActorMenuType == ActorMenuType.PhysicalActor)
                {
                    JCTileItemModel newPhysicalActor = new JCTileItemModel();
                    newPhysicalActor.TileControl = new JCPhysicalActorTileControl();
                    newPhysicalActor.DoCommand = new RelayCommand((rc) =>
                    {
                        // Unlike the moral and group tiles, this new actor's tracker is not
                        // cleared before editing.
                        JCEditActorModel editActorModel = new JCEditActorModel(new OBVATO.Core.DataObjects.PhysicalActor(this.Context), m_CloseOnExistingActorSelection, null, true);
                        if( editActorModel.ShowDialog())
                        {
                            if(editActorModel.Data != null && !editActorModel.Data.IsNew)
                            {
                                CreatedObject = editActorModel.Data;
                            }
                            ContainerManager.CloseContainer(true);
                        }
                        editActorModel.Data = null;
                        // Refreshes the created physical actor so it shows its persisted state.
                        if (CreatedObject != null)
                        {
                            (CreatedObject as OBVATO.Core.DataObjects.Actor).Refresh();
                        }
                    });
                    this.TilesViewItems.Add(newPhysicalActor);

                    // The lawyer tile checks a create right with a raw id instead of an
                    // ObjectRightTypes value.
                    if (Singleton<PermissionManager>.Instance.HasAccess(-901, BTFeaturePermission.Actions.Write, this.Context))
                    {
                        JCTileItemModel physicalActorLawyer = new JCTileItemModel();
                        physicalActorLawyer.TileControl = new JCExistingLawyerTileControl();
                        physicalActorLawyer.DoCommand = new RelayCommand((rc) =>
                        {
                            JCEditActorModel actorModel = new JCEditActorModel(new OBVATO.Core.DataObjects.PhysicalActor(this.Context), m_CloseOnExistingActorSelection, null, true);
                            actorModel.RefreshOnAttach = false;
                            string existingLawyerNumber;
                            // A null return means no lawyer was chosen; nothing is set and the
                            // menu stays open.
                            OBVATO.Core.DataObjects.PhysicalActor existingLawyer = ActorHelper.CreateActorFromExistingLawyer(this.Context, out existingLawyerNumber);
                            if (existingLawyer != null)
                            {
                                actorModel.DisableLookForActorCommand = true;
                                actorModel.Data = existingLawyer;
                                // A lawyer actor with no pending changes is accepted without
                                // showing the editor; a dirty one must be saved in the dialog
                                // first.
                                bool loadData = existingLawyer.IsDirty;
                                if (loadData)
                                {
                                    if (actorModel.ShowDialog() && !actorModel.Data.IsDirty)
                                    {
                                        loadData = false;
                                    }
                                }
                                // If the dialog was cancelled or left changes unsaved, the menu
                                // stays open.
                                if (!loadData)
                                {
                                    // A lawyer actor that is clean but still new is not returned,
                                    // yet the menu closes anyway.
                                    if (actorModel.Data != null && !actorModel.Data.IsNew)
                                    {
                                        CreatedObject = actorModel.Data;
                                    }
                                    ContainerManager.CloseContainer(true);
                                }
                                actorModel.Data = null;
                            }
                        });
                        this.TilesViewItems.Add(physicalActorLawyer);
                    }
                }
             }
            
            // A group is a MoralActor created with ActorType.Group and edited through the same
            // editor as a moral actor.
            if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.GroupPeopleFeature, BTFeaturePermission.Actions.Read, Context))
            {
                if (m_ActorMenuType == ActorMenuType.All || m_ActorMenuType == ActorMenuType.Group)
                {
                    JCTileItemModel newGroup = new JCTileItemModel();
                    newGroup.TileControl = new JCGroupActorTileControl();
                    newGroup.DoCommand = new RelayCommand((rc) =>
                    {
                        MoralActor moralActor = new MoralActor(this.Context, ActorType.Group);
                        moralActor.Tracker.Clear();
                        JCEditActorModel editActorModel = new JCEditActorModel(moralActor, m_CloseOnExistingActorSelection, null, true);
                        if (editActorModel.ShowDialog())
                        {
                            if (editActorModel.Data != null && !editActorModel.Data.IsNew)
                            {
                                CreatedObject = editActorModel.Data;
                            }
                            ContainerManager.CloseContainer(true);
                        }
                        editActorModel.Data = null;
                    });
                    this.TilesViewItems.Add(newGroup);
                }
            }

            // The incorporation tile needs write rights on incorporation and a menu type of All or
            // MoralActor.
            if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.CorpoIncorporationFeature, BTFeaturePermission.Actions.Write, this.Context))
            {
                if (m_ActorMenuType == ActorMenuType.All || m_ActorMenuType == ActorMenuType.MoralActor)
                {
                    SetIncorporationMenu();
                }
            }

           if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.CorpoSearchFeature, BTFeaturePermission.Actions.Write, this.Context))
            {
                // Business search is offered only for a menu limited to moral actors, not for All.
                if (m_ActorMenuType == ActorMenuType.MoralActor)
                {
                    SetRechercheEntrepriseMenu();
                }
            }

            // With exactly one tile, its command runs at once instead of showing a menu with one
            // choice.
            if (this.TilesViewItems.Count == 1)
            {
                (this.TilesViewItems[0] as IJCTileItem).DoCommand.Execute(null);
            }
            else
            {
                // The dialog sizes itself to its tiles. The value ShowModal returns is not used;
                // the result comes from CreatedObject and CreatedObjects.
                this.ContainerManager.ShowModal(new JCDialog() { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ActorsIcon"] as Style, SizeToContent = System.Windows.SizeToContent.WidthAndHeight }, UIStrings.ActorNew, this.ControlView, this);
            }

            // True when a single object or a multi-selection was produced.
            return this.CreatedObject != null || CreatedObjects != null;
        }

        protected override FrameworkElement GetCreateButtonControl()
        {
            FrameworkElement buttonControl = new JCButton();
            buttonControl.ToolTip = UIStrings.ToolTipCreateActor;
            // The path resolves against the button's DataContext, so the button works only where
            // that context exposes DoCommand.
            buttonControl.SetBinding(System.Windows.Controls.Button.CommandProperty, new System.Windows.Data.Binding("DoCommand"));
            buttonControl.Style = JCCoreControl.ResourceDictionary["AddButton"] as Style;
            return buttonControl;
        }

        protected override FrameworkElement GetDefaultControl()
        {
            OBVATO.Core.UI.JCTemplateTilesControl control = new OBVATO.Core.UI.JCTemplateTilesControl();
            control.DataContext = this;
            return control;
        }

        private void SetRechercheEntrepriseMenu()
        {
            JCTileItemModel newMoralActor = new JCTileItemModel();
            newMoralActor.TileControl = new OBVATO.ESCCRAC.UI.JCEntrepriseSearchTileControl();
            newMoralActor.DoCommand = new RelayCommand((rc) =>
            {
                // The value ShowDialog returns is not used; success is judged only by whether the
                // search produced a saved moral actor.
                JCEntrepriseSearchModel model = new JCEntrepriseSearchModel(null, null);
                model.ShowDialog();
                if (model.CreatedMoralActor != null && !model.CreatedMoralActor.IsNew)
                {
                    CreatedObject = model.CreatedMoralActor;
                }
                // The menu closes whether or not an actor was created; with none, ShowDialog
                // returns false.
                ContainerManager.CloseContainer(true);
            });
            this.TilesViewItems.Add(newMoralActor);
        }

        private void SetIncorporationMenu()
        {        
            // The incorporation tile is added only when at least one jurisdiction is available.
            if (BTIncorporation.GetIncorporationAvalaibleJuridiction(Context).Count > 0)
            {
                JCIncoTileItemModel incorporation = JCIncorporationHelper.SetIncorporationMenu(ContainerManager, Context);
                this.TilesViewItems.Add(incorporation);
            }
        }
    }
}
