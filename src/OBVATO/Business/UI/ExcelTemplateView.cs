using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.ValriRio.Excel;
using OBVATO.Utilities;
using Microsoft.Office.Interop.Excel;

// ReSharper disable once CheckNamespace
namespace OBVATO.Business.UI
{
    
    /// <summary>
    /// Represent the edit view for a <see cref="ExcelTemplateModel"/>
    /// </summary>
    public class ExcelTemplateView : BusinessObjectEditView
    {
        private ClassificationItemLinkCollectionView m_Classifications;
        private ExcelTemplateModel m_Template;
        private ICommand m_EditTemplateCommand;
        private OBVATO.Utilities.Logging.Logger m_logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExcelTemplateView"/> class.
        /// </summary>
        public ExcelTemplateView(ExcelTemplateModel template, Context context = null, JCContainerManager containerManager = null)
            : base(template, context, containerManager)
        {
            ModelUniqueTag = "ExcelTemplateView";
        }

        /// <summary>
        /// When the user saved data in the View
        /// </summary>
        public event EventHandler OnDataSaved;

        /// <summary>
        /// Gets the classifications view.
        /// </summary>
        /// <value>
        /// The classifications view.
        /// </value>
        public ClassificationItemLinkCollectionView Classifications
        {
            get
            {
                if (m_Classifications == null)
                {
                    m_Classifications = new ClassificationItemLinkCollectionView(Template.Classifications, Context, ContainerManager);
                }
                return m_Classifications;
            }
        }

        /// <summary>
        /// Gets the edit template command.
        /// </summary>
        /// <value>
        /// The edit template command.
        /// </value>
        public ICommand EditTemplateCommand
        {
            get
            {
                if (m_EditTemplateCommand == null)
                {
                    m_EditTemplateCommand = new RelayCommand(ExecuteEditTemplateCommand, CanExecuteEditTemplateCommand);
                }
                return m_EditTemplateCommand;
            }
        }
        
        /// <summary>
        /// Called when the user save data in the View
        /// You may want to override this function to have done action on item save.
        /// </summary>
        /// <param name="parameter">The parameter with the save command.</param>
        /// <returns>true if the menu command executed successfully</returns>
        protected override bool ExecuteSaveCommand(object parameter)
        {
            // Listeners are told only after the base save reports success.
            if (base.ExecuteSaveCommand(parameter))
            {
                if (OnDataSaved != null)
                {
                    OnDataSaved(this, null);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Detach the current model
        /// </summary>
        protected override void DetachModel()
        {
            // The cached template and the classification view belong to the model being detached.
            // They are cleared so the next read rebuilds them from the newly attached model.
            base.DetachModel();
            m_Template = null;
            if (m_Classifications != null)
            {
                m_Classifications.DetachCollection();
                m_Classifications = null;
            }
        }
        /// <summary>
        /// Gets the default visual for this View
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement fe = new ExcelTemplateControl();
            fe.DataContext = this;
            return fe;
        }
        /// <summary>
        /// Gets the template.
        /// </summary>
        public ExcelTemplateModel Template
        {
            get
            {
                if (m_Template == null)
                {
                    m_Template = Model as ExcelTemplateModel;
                }
                return m_Template;
            }
        }
        /// <summary>
        /// Executes the edit template command.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void ExecuteEditTemplateCommand(object parameter)
        {
            // The command is enabled based on FilePath, but the file that is opened comes from
            // GetFullFilePath. An empty result does nothing, while a missing file shows an error.
            string filePath = Template.GetFullFilePath();
            if (!string.IsNullOrEmpty(filePath))
            {
                if (File.Exists(filePath))
                {
                    Workbook document = ExcelApplicationHelper.OpenDocument(filePath, false, true);
                    try
                    {
                        // Set the JCUserName custom property
                        string userName = Context.GetCurrentUserLogin().UserName;
                        // These custom document properties mark the workbook as a template being
                        // edited, recording the user, the instance and the template Id.
                        ExcelPropertiesHelper.SetCustomProperties("JCUserName", document, userName);
                        ExcelPropertiesHelper.SetCustomProperties("JCInstance", document, JCPathHelper.GetInstanceFromContext(Context));
                        ExcelPropertiesHelper.SetCustomProperties("JCTemplateId", document, Template.Id.ToString());
                        ExcelPropertiesHelper.SetCustomProperties("JCIsEditingTemplate", document, true.ToString());
                        ExcelPropertiesHelper.SetCustomProperties("JCMustUpdateWorkbookSource", document, true.ToString());
                        
                        //mark xls to activate
                        try
                        {
                            document.Application.Visible= true;
                            document.Application.ActiveWindow.Visible = true;
                            document.Application.ActiveWindow.Activate();
                        }
                        catch (Exception ex)
                        {
                            OBVATO.Utilities.Logging.LoggerHelper.Exception(Log, ex, OBVATO.Utilities.Logging.Logger.Level.LVL_WARN);
                        }

                        // Set the caption
                        document.Application.ActiveWindow.Caption = string.Format(JDUIStrings.TxtWordCaption, JDUIStrings.TxtContentTemplate, Template.Name);  
                    }
                    catch
                    {
                    }
                }
                else
                {
                    JCMsgBox.ShowError(BUIStrings.TxtFileNotFound, BUIStrings.TxtModifFileCaption);
                }
            }
        }

        /// <summary>
        /// Determines whether this instance can execute edit template command.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private bool CanExecuteEditTemplateCommand(object parameter)
        {
            // A template that has not been saved (Id 0) or has no file cannot be edited.
            return Template.Id != 0 && !string.IsNullOrEmpty(Template.FilePath);
        }

        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Business.UI.ExcelTemplateView");
                }
                return m_logger;
            }
        }
    }
}
