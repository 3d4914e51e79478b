/*
 * Edits a report template. It exposes the typed template model, a view over its classification
 * links, a fixed list of report view system ids with their labels, and commands that add or remove
 * custom parameters and clone the template. GetDefaultControl binds a ReportTemplateEditControl to
 * this view, so the XAML reaches all of these through it. DetachModel drops the cached template
 * and link view so they are rebuilt for the next model. AttachModel raises a change notification
 * for every property so that bindings read them again. Cloning saves a new template through its
 * own Save call and then tells the user to refresh the list.
 */
using OBVATO.Business.Model;
using OBVATO.Business.UI.ValriRio;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessConnect;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Security;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    public class ReportTemplateView : BusinessObjectEditView, IJCToolbarMenu
    {
        /// <summary>
        /// Pairs of view system id and display label. The list is built once on first read and then
        /// reused.
        /// </summary>
        private List<Tuple<int, string>> m_AvailableViewSystemIds;
        private ReportTemplateModel m_Template;
        private ClassificationItemLinkCollectionView m_ClassificationItemLinks;
        private RelayCommand m_AddItemCommand;
        private RelayCommand m_RemoveItemCommand;
        private RelayCommand m_CloneItemCommand;
        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;

        public ReportTemplateView(ReportTemplateModel model, Context context = null, JCContainerManager containerManager = null) : base(model, context, containerManager) { }

        public List<Tuple<int,string>> AvailableViewSystemIds
        {
            get
            {
                if (m_AvailableViewSystemIds == null)
                {
                    m_AvailableViewSystemIds = new List<Tuple<int,string>>();

                    // Entries are added in display order, not numeric order: 11 follows 1, and 10
                    // comes before 8. Bindings show the list in this order.
                    m_AvailableViewSystemIds.Add(new Tuple<int,string>(0, ReportViewSystemId.GetLabel(0)));
                    m_AvailableViewSystemIds.Add(new Tuple<int,string>(1, ReportViewSystemId.GetLabel(1)));
                    m_AvailableViewSystemIds.Add(new Tuple<int,string>(11, ReportViewSystemId.GetLabel(11)));
                    m_AvailableViewSystemIds.Add(new Tuple<int,string>(2, ReportViewSystemId.GetLabel(2)));
                    m_AvailableViewSystemIds.Add(new Tuple<int,string>(3, ReportViewSystemId.GetLabel(3)));
                    m_AvailableViewSystemIds.Add(new Tuple<int, string>(4, ReportViewSystemId.GetLabel(4)));
                    m_AvailableViewSystemIds.Add(new Tuple<int, string>(5, ReportViewSystemId.GetLabel(5)));
                    m_AvailableViewSystemIds.Add(new Tuple<int, string>(6, ReportViewSystemId.GetLabel(6)));
                    m_AvailableViewSystemIds.Add(new Tuple<int, string>(7, ReportViewSystemId.GetLabel(7)));
                    m_AvailableViewSystemIds.Add(new Tuple<int, string>(10, ReportViewSystemId.GetLabel(10)));
                    m_AvailableViewSystemIds.Add(new Tuple<int, string>(8, ReportViewSystemId.GetLabel(8)));
                    m_AvailableViewSystemIds.Add(new Tuple<int, string>(9, ReportViewSystemId.GetLabel(9)));
                    m_AvailableViewSystemIds.Add(new Tuple<int, string>(12, ReportViewSystemId.GetLabel(12)));
                    m_AvailableViewSystemIds.Add(new Tuple<int, string>(13, ReportViewSystemId.GetLabel(13)));
                }
                return m_AvailableViewSystemIds;
            }
        }

        // protected -----------------------------------------------------------
        protected override void AttachModel()
        {
            base.AttachModel();
            // A null property name, when raised through PropertyChanged, tells WPF bindings that
            // every property may have changed. All bound values are then read again from the newly
            // attached model.
            this.NotifyPropertyChanged(null);
        }

        protected override void DetachModel()
        {
            base.DetachModel();
            // The link view is detached from the old collection and dropped, so the next
            // ClassificationItemLinks read builds one for the new model. m_Template is cleared for
            // the same reason, because Template only casts again while its field is null.
            if (m_ClassificationItemLinks != null)
            {
                m_ClassificationItemLinks.DetachCollection();
                m_ClassificationItemLinks = null;
            }
            m_Template = null;
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement result = new ReportTemplateEditControl();
            result.DataContext = this;
            return result;
        }

        public ReportTemplateModel Template
        {
            get
            {
                if (m_Template == null)
                {
                    m_Template = this.Model as ReportTemplateModel;
                }
                return m_Template;
            }
        }

        public ClassificationItemLinkCollectionView ClassificationItemLinks
        {
            get
            { 
                // Returns null while no ReportTemplateModel is attached. If the template's
                // Classifications instance has been replaced, the existing view is pointed at the
                // new collection rather than rebuilt.
                if (this.Template != null)
                {
                    if (m_ClassificationItemLinks == null)
                    {
                        m_ClassificationItemLinks = new ClassificationItemLinkCollectionView((this.Template.Classifications), Context, null);
                    }
                    else if (m_ClassificationItemLinks.Collection != this.Template.Classifications)
                    {
                        m_ClassificationItemLinks.Collection = this.Template.Classifications;
                    }
                }
                return m_ClassificationItemLinks;
            }
        }

        #region // gestion des paramètres
        /// AddItemCommand --------------------------------------------------------
        public ICommand AddItemCommand
        {
            get
            {
                if (m_AddItemCommand == null)
                {
                    m_AddItemCommand = new RelayCommand(
                        x => this.ExecuteAddItem(x));
                }
                return m_AddItemCommand;
            }
        }
        /// <summary>
        /// Add au list de l'items de chaine de caractere 
        /// </summary>
        private void ExecuteAddItem(object parameter)
        {
            // Appends an empty parameter item. The command parameter is ignored.
            this.Template.Params.Add(new CustomParamsItemsModel());
        }

        ///# RemoveItemCommand ---------------------------------------------------------
        public ICommand RemoveItemCommand
        {
            get
            {
                if (m_RemoveItemCommand == null)
                {
                    m_RemoveItemCommand = new RelayCommand(
                        x => this.ExecuteRemoveItem(x));
                }
                return m_RemoveItemCommand;
            }
        }

        /// <summary>
        /// Retir un item de la list de chaine de caractere 
        /// </summary>
        private void ExecuteRemoveItem(object parameter)
        {
            // Only a CustomParamsItemsModel parameter is removed. Null or any other type does
            // nothing, since the is-test already rules out null.
            if (parameter != null && parameter is CustomParamsItemsModel)
            {
                this.Template.Params.Remove(parameter as CustomParamsItemsModel);
            }
        }

        /// <summary>
        /// Clone un rapport dans la base de donnée pour faire des changements dessus.
        /// </summary>
        private void ExecuteCloneItem(object parameter)
        {
            // The copy is built in steps. All attributes except the id are copied, then the
            // classifications are copied separately, then the name is replaced.
            ReportTemplate newTemplate = new ReportTemplate(Context);

            // Ne copie pas l'ID
            newTemplate.CopyFrom(Template.Data, false, StandardAttributes.Id);
            // copie des catégories
            newTemplate.Classifications.CopyFrom((Template.Data as ReportTemplate).Classifications);
            // The name becomes a new localisable string under the report_template_name key, built
            // from the current name's values, instead of the copied name value.
            newTemplate.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("report_template_name", Template.Name.Values, Context);

            // The feedback message is shown only when Save returns Success; any other status gives
            // no feedback. The new template is not added to any list here, which is why the user
            // is asked to refresh.
            if (newTemplate.Save() == Status.Success)
            {
                JCMsgBox.ShowInfo("Rapport dupliqué. Veuillez rafraichir la liste", "");
            }
        }

        /// CloneItemCommand ---------------------------------------------------------
        public ICommand CloneItemCommand
        {
            get
            {
                if (m_CloneItemCommand == null)
                {
                    // Created on first read and reused, like the add and remove commands. The
                    // command parameter is passed through, but cloning does not use it.
                    m_CloneItemCommand = new RelayCommand(
                        x => this.ExecuteCloneItem(x));
                }
                return m_CloneItemCommand;
            }
        }
        #endregion

        #region IJCToolbarMenu Members
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (m_LeftToolbarItems == null)
                {
                    // The left toolbar is left empty. It is created lazily so that bindings always
                    // get a non-null collection.
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }
                return m_LeftToolbarItems;
            }
        }

        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    // Save is added first and delete second, which sets their order on the
                    // toolbar. The list is built only once.
                    m_RightToolbarItems.Add(this.GetSaveToolbarItemModel());
                    m_RightToolbarItems.Add(this.GetDeleteToolbarItemModel());
                }
                return m_RightToolbarItems;
            }
        }
        #endregion
    }
}
