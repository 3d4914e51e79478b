/*
 * Static UI helpers that open modal dialogs to pick, edit or find actors, check permissions at
 * their entry points and show an error box instead of opening a dialog when access is denied.
 * SelectActor and SelectActors both go through DoSelectActors, which opens a JCMainActorsView
 * limited by the menu type. LookForSimilarActor has two overloads. One looks for records matching
 * an actor being built and lets the user pick one. The other searches by text and can skip the
 * dialog when exactly one match is found. CreateActorFromExistingLawyer chains a lawyer search, a
 * lookup by bar id, the similar-actor check and a company lookup through LookForSimilarCompanies,
 * and returns an existing or new PhysicalActor.
 */
using OBVATO.Core;
using OBVATO.Core.ActorWebAccess;
using OBVATO.Core.Benchmark;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Conflict;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.Corporate;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataContracts;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.LawyerInfoWebAccess;
using OBVATO.Core.Licensing;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Classification;
using OBVATO.Licensing;
using OBVATO.FileSharing;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Newtonsoft.Json.Linq;
using System.Net.Mail;
using OBVATO.SYRANOR;
using OBVATO.Core.Security;
using OBVATO.Core.SOQUIJ;
using OBVATO.Core.UI.ActorDirectory;
using OBVATO.Classes;
using OBVATO.Business.UI;
using OBVATO.Business.Model;

namespace OBVATO.Business.UI
{
    public static class ActorHelper
    {
        /// <summary>
        /// Single-selection form of DoSelectActors. It returns null when access is denied or the
        /// dialog is cancelled, because both cases leave an empty collection and FirstOrDefault
        /// yields null.
        /// </summary>
        public static Actor SelectActor(Context context, ActorMenuType menuType = ActorMenuType.All,  string selectedFilters=null, ICriteria additionalCriteria = null)
        {
            Actor selectedActor = null;

            ActorCollection actors = DoSelectActors(context, menuType, false, selectedFilters, additionalCriteria);
            
            // Guards against GetSelectedActors handing back null instead of a collection.
            if (actors != null)
            {
                selectedActor = actors.FirstOrDefault();
            }
            return selectedActor;
        }

        /// <summary>
        /// Multi-selection form. A denied access or a cancelled dialog gives the empty collection
        /// created in DoSelectActors, not null.
        /// </summary>
        public static ActorCollection SelectActors(Context context, ActorMenuType menuType = ActorMenuType.All, string selectedFilters = null, ICriteria additionalCriteria = null)
        {
            return DoSelectActors(context, menuType, true, selectedFilters, additionalCriteria);
        }


        /// <summary>
        /// Rights are checked twice. The general people right is checked before loading, and the
        /// type-specific right afterwards, because the actor's type is only known once Create has
        /// returned it.
        /// </summary>
        public static void EditActor(int actorId, Context context)
        {
            // Verify rights
            if (!Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.PeopleCRUDFeature, 1, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return;
            }

            Actor actor = Singleton<ActorCreator>.Instance.Create(actorId, context);

            // When Create returns null, the method returns without showing anything.
            if (actor != null)
            {
                // Verify rights
                if (((actor.Type == ActorType.Physical) && !Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.PhysicalPeopleFeature, 1, context)) ||
                    ((actor.Type == ActorType.Moral) && !Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MoralPeopleFeature, 1, context)) ||
                    ((actor.Type == ActorType.Employee) && !Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.AdminGestionEmployeeFeature, 1, context)))
                {
                    JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                    return;
                }
                var view = new JCEditActorModel(actor, false, null, true);
                view.ShowDialog();
                view.Data = null;
            }
        }

        /// <summary>
        /// Wraps the client business object from BTActor.GetClientBO, together with the actor, in a
        /// ClientModel and shows it modally. Nothing is shown when the actor cannot be created.
        /// </summary>
        public static void EditClient(int actorId, Context context)
        {
            Actor actor = ActorCreator.Instance.Create(actorId, context);

            if (actor != null)
            {
                var view = new ClientEditView(new ClientModel(BTActor.GetClientBO(actor), actor), context, null);
                view.ShowDialog();
                view.Model = null;
            }
        }

        /// <summary>
        /// Same flow as EditClient, using the supplier business object and SupplierEditView.
        /// </summary>
        public static void EditSupplier(int actorId, Context context)
        {
            Actor actor = ActorCreator.Instance.Create(actorId, context);

            if (actor != null)
            {
                var view = new SupplierEditView(new SupplierModel(BTActor.GetSupplierBO(actor), actor), context, null);
                view.ShowDialog();
                view.Model = null;
            }
        }

        /// <summary>
        /// Duplicate-detection overload. The dialog only opens when at least one indexed actor
        /// matches the criteria built from the actor and corporation. It returns the chosen
        /// existing actor, or null when access is denied, nothing matches or the dialog is
        /// cancelled.
        /// </summary>
        public static Actor LookForSimilarActor(Context context, Actor actor, CorporationInfo corpo, string windowTitle = null)
        {
            if (!Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.PeopleCRUDFeature, 1, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return null;
            }

            Criteria criteria = BTActor.BuildSimilarActorCriteria(context, actor, corpo);

            if (BTActor.CountActors(context, null, null, criteria) > 0)
            {
                JCIndexedActorCollectionView actorView = new JCIndexedActorCollectionView(criteria, context, new JCContainerManager(), true, ActorMenuType.All) { FilterWindowIsOpen = false} ;
                StringBuilder filterString = new StringBuilder();
                // Builds the initial filter text from the actor's properties whose BoolValue is
                // true, with one line per category. For example, two true properties described
                // "Client" and "Supplier" in category "Role" produce the line
                // "Role:Client;Supplier".
                foreach (var group in ((BusinessObject)actor).Properties.Where(x => (x.BoolValue.HasValue) && ((bool)x.BoolValue)).GroupBy(x => x.Definition.Category.Value))
                {
                    filterString.AppendLine(group.Key + ":" + String.Join(";", group.Select(x=>x.Definition.Description.Value)));
                }
                actorView.SelectedFilters = filterString.ToString();
                // The view is built with the filter pane closed and reopened only after
                // SelectedFilters is set.
                actorView.FilterWindowIsOpen = true;
                actorView.InitializeAsync();
                // Both toolbars are replaced. The right side keeps only an accept button bound to
                // OpenItemCommand, and the left side keeps only a reset-filters button.
                actorView.RightToolbarItems.Clear();

				actorView.RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ToolbarOkIconButton"] as Style, actorView.OpenItemCommand, UIStrings.TxtAcceptSelect));
                actorView.LeftToolbarItems.Clear();

                actorView.LeftToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["RefreshButton"] as Style, actorView.ClearFiltersCommand, UIStrings.ResetFilters));

                // A true result from ShowModal means the user accepted. The title falls back to
                // UIStrings.SimilarActors when windowTitle is null.
                if (actorView.ContainerManager.ShowModal(new JCEmptyWindow(), windowTitle??UIStrings.SimilarActors, actorView.ControlView, actorView))
                {
                    return actorView.GetSelectedActor();
                }
            }

            return null;
        }

        /// <summary>
        /// Text-search overload. It limits results to actors whose End attribute is null and, when
        /// actorType is given, to that type. When returnSingleResult is true it first tries to
        /// resolve without a dialog, and a single match in either search returns the full actor
        /// directly. In every other case the selection dialog opens.
        /// </summary>
        public static Actor LookForSimilarActor(Context context, string searchText,ActorType? actorType=null,string selectedFilters=null, bool returnSingleResult=true)
        {
            Actor selectedActor = null;

            if (!Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.PeopleCRUDFeature, 1, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return null;
            }

            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.End, null, Criterion.Operators.IsNull, null), Criteria.LogicalOperartors.And);
            if (actorType.HasValue)
            {
                criteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.ActorType, actorType.Value, Criterion.Operators.EqualTo, null), Criteria.LogicalOperartors.And);
            }

            if (returnSingleResult)
            {
                SortDescriptor sortDescriptor = new SortDescriptor();
                sortDescriptor.Add(IndexedDataEntity.Actor, StandardAttributes.Name, SortOrder.ASC);
                // A null or empty searchText sends no search terms, so the sorted search relies
                // only on the criteria.
                var actors = BTActor.SearchActors(context,sortDescriptor, String.IsNullOrEmpty(searchText)?null:new string[]{ searchText},null, criteria, null);
                if (actors.Count == 1)
                {
                    return ActorCreator.Instance.Create(actors[0].Id, context);
                }
                else if(!String.IsNullOrEmpty(searchText)) //Search EN value
                {
                    var actors2 = new IndexedActorCollection(context);
                    actors2.SortDescriptor.Add(IndexedDataEntity.Actor, StandardAttributes.Name, SortOrder.ASC);
                    // This second load uses only the Name Contains criterion, not the End or
                    // actor-type criteria built above. It runs only when the first search did not
                    // return exactly one actor.
                    actors2.Load(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, searchText, Criterion.Operators.Contains));
                    if (actors2.Count == 1)
                    {
                        return ActorCreator.Instance.Create(actors2[0].Id, context);
                    }
                }
            }

            // Dialog fallback for single selection, prefilled with searchText and selectedFilters.
            // It has no container manager and is shown through ShowDialog.
            JCIndexedActorCollectionView actorView = new JCIndexedActorCollectionView(criteria, context, null, true, ActorMenuType.All);
            actorView.AllowSelectionMultiple = false; 
            actorView.Filter = searchText;
            actorView.SelectedFilters = selectedFilters;
            actorView.InitializeAsync();

            if (actorView.ShowDialog())
            {
                selectedActor = actorView.GetSelectedActor();
            }
            // The collection is detached whether or not the user accepted a selection.
            actorView.DetachCollection();

           return selectedActor;
        }

        /// <summary>
        /// This method requires the JECS licence and the physical people right. It shows two modal
        /// dialogs in turn, first the search criteria and then the results list. Cancelling either
        /// one, or selecting nothing, returns null.
        /// </summary>
        public static PhysicalActor CreateActorFromExistingLawyer(Context context, out string barreauId)
        {
            barreauId = null;

            if (!LicensingRights.IsAllowed("JECS", false, context).Successful)
            {
                JCMsgBox.ShowWarning(LicensingStrings.ServiceDisabledMsg);
                return null;
            }

            // Verify rights
            if (!Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.PhysicalPeopleFeature, 1, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return null;
            }

            Lawyer selectedLawyer = null;
            var actorModel = new JCExistingLawyersCollectionModel(new ObservableCollection<Lawyer>());
            var searchView = new JCExistingLawyersSearchModel(actorModel);

            if (searchView.ContainerManager.ShowModal(new JCEmptyWindow() { SizeToContent = SizeToContent.Height, JCIconPath= Singleton<JCCoreResource>.Instance.Dictionary["SearchIcon"] as Style},UIStrings.SearchForLawyer, searchView.ControlView, searchView))
            {
                if (actorModel.ContainerManager.ShowModal(new JCEmptyWindow() { Width = 1000}, UIStrings.SearchForLawyer, actorModel.ControlView, actorModel))
                {
                    selectedLawyer = actorModel.SelectedItem as Lawyer;
                }
            }

            if (selectedLawyer != null)
            {
                // Looks up an existing physical actor whose bar id equals the selected lawyer's
                // Id.
                PhysicalActor actor = OBVATO.Core.BusinessTools.BTActor.GetActorFromBarreauId(context, selectedLawyer.Id);

                if (actor != null)
                {
                    JCMsgBox.ShowInfo(UIStrings.TxtExistingActor);
                    LookForSimilarCompanies(actor, selectedLawyer.CompagnyName);

                    // When CompareActorInfoWithLawyer returns true, the user is asked whether to
                    // copy the lawyer's information. Answering No calls actor.IsValid() instead.
                    if(BTActor.CompareActorInfoWithLawyer(selectedLawyer, actor))
                    {
                        if(JCMsgBox.ShowYesNo(UIStrings.TxtLawyerDiffExistingActor, MessageBoxYesNoAction.YesNo, "", MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            BTActor.UpdateActorInfoFromLawyer(selectedLawyer, actor,null);
                        }
                        else
                        {
                            actor.IsValid();
                        }
                    }
                    return actor;
                }
                else
                {
                    // No actor has that bar id, so a new PhysicalActor is filled from the lawyer
                    // and checked against similar records. If the user picks a match, that
                    // existing actor replaces the new one.
                    var newActor = new PhysicalActor(context);
                    BTActor.InitializeActorFromLawyer(selectedLawyer, newActor);
                    PhysicalActor updatedActor = LookForSimilarActor(context, newActor,null) as PhysicalActor;
                    if(updatedActor!=null)
                    {
                        newActor = updatedActor;
                    }

                    // IsNew is false only when an existing actor was picked above. This branch
                    // mirrors the bar-id branch, except that answering No makes no IsValid call.
                    if(newActor.IsNew==false)
                    {
                        actor = newActor;
                        LookForSimilarCompanies(actor, selectedLawyer.CompagnyName);

                        if (BTActor.CompareActorInfoWithLawyer(selectedLawyer, actor) && JCMsgBox.ShowYesNo(UIStrings.TxtLawyerDiffExistingActor, MessageBoxYesNoAction.YesNo, "", MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            BTActor.UpdateActorInfoFromLawyer(selectedLawyer, actor,null);                        
                        }
                        return actor;
                    }

                    // For a genuinely new actor, the company lookup runs, the lawyer's data is
                    // copied without asking, and IsValid is called.
                    LookForSimilarCompanies(newActor, selectedLawyer.CompagnyName);
                    BTActor.UpdateActorInfoFromLawyer(selectedLawyer, newActor, null);
                    newActor.IsValid();

                    return newActor;
                }
            }
            return null;
        }

        /// <summary>
        /// Acts only when the actor has no Company and a company name is given. It searches for
        /// similar moral actors using the name for both Name and NameEn, and the Company stays
        /// unchanged if nothing is chosen.
        /// </summary>
        private static void LookForSimilarCompanies(PhysicalActor actor, String companyName)
        {
            if (actor.Company == null && !String.IsNullOrEmpty(companyName))
            {
                MoralActor company = LookForSimilarActor(actor.Context, new MoralActor(actor.Context, ActorType.Moral) { Name = companyName, NameEn = companyName }, null, UIStrings.SimilarCompanies) as MoralActor;

                if (company != null)
                {
                    actor.Company = company;
                }
            }
        }

        /// <summary>
        /// Returns an empty collection, not null, when access is denied. MoralActor maps to
        /// MoralActors, PhysicalActor maps to PhysicalActors, and any other menu type maps to All.
        /// </summary>
        private static ActorCollection DoSelectActors(Context context, ActorMenuType menuType = ActorMenuType.All, bool multiSelection = true, string selectedFilters = null, ICriteria additionalCriteria = null)
        {
            ActorCollection items = new ActorCollection(context);

            // Verify rights
            if (!Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.PeopleCRUDFeature, 1, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return items;
            }

            AllowedActorTypes allowedType = AllowedActorTypes.All;

            if (menuType == ActorMenuType.MoralActor)
            {
                allowedType = AllowedActorTypes.MoralActors;
            }
            else if (menuType == ActorMenuType.PhysicalActor)
            {
                allowedType = AllowedActorTypes.PhysicalActors;
            }

            var defaultViewTypes = new List<ActorViewType>();
            defaultViewTypes.Add(ActorViewType.Actors);

            // The Employees view is offered unless only moral actors are allowed. For example,
            // PhysicalActor yields [Actors, Employees], while MoralActor yields [Actors].
            if (allowedType != AllowedActorTypes.MoralActors)
            {
                defaultViewTypes.Add(ActorViewType.Employees);
            }

            var actorView = new JCMainActorsView(allowedType, defaultViewTypes.ToArray(), context, null, true, multiSelection);

            actorView.ActorAdditionalCriteria = additionalCriteria; 

            actorView.SelectedFilters = selectedFilters;

            if (actorView.ShowDialog())
            {
                // The empty collection is replaced only on acceptance, so a cancelled dialog
                // returns it unchanged.
                items = actorView.GetSelectedActors(); 
            }
            return items;
        }
    }
}
