/*
 * Settings menu for a matter. It shows the employee parameter editor when the matter model is an
 * EmployeeMatterModel, and the general matter parameter editor otherwise. Each editor is built
 * lazily on first access and cached, so later requests reuse the same view and model.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.UI;
using OBVATO.Core.Types;
using OBVATO.Utilities.Extensions;
using System.Windows;
using OBVATO.Business.Model;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Menu to manage matter information
    /// </summary>
    public class MatterParametersMenuView : JCStandardMenuView
    {
        #region Fields

        private MatterParametersEditView m_MatterParametersEditView;

        private EmployeeParametersEditView m_EmployeeParametersEditView;

        private MatterModel m_Matter;

        public MatterParametersMenuView(MatterModel matter, Context context, ContainerModel containerModel) : 
            base(BUIStrings.PreferencesMenuTitle, new JCIcon("SettingsIcon"), context, containerModel, 0)
        {
            m_Matter = matter;
        }
        #endregion

        #region Properties

        public MatterParametersEditView MatterParametersEditView
        {
            get
            {
                // The view is built once. The matter's parameter metadata is created first if it
                // has none, so the parameters model always receives a matter that carries
                // metadata.
                if (m_MatterParametersEditView == null)
                {
                    Matter matter = m_Matter.GetMatter();

                    if (matter.MatterParameterMetaData == null)
                    {
                        matter.MatterParameterMetaData = CreateMatterParameterMetaData();
                    }

                    MatterParametersModel matterParametersModel = new MatterParametersModel(matter);
                    m_MatterParametersEditView = new MatterParametersEditView(matterParametersModel, Context, ContainerManager);
                }
                return m_MatterParametersEditView;
            }
        }

        public EmployeeParametersEditView EmployeeParametersEditView
        {
            get
            {
                if (m_EmployeeParametersEditView == null)
                {
                    // The matter is cast with as, so a matter that is not an EmployeeMatter
                    // reaches the model as null; GetDefaultControl asks for this view only when
                    // the model is an EmployeeMatterModel.
                    EmployeeParametersModel employeeParametersModel = new EmployeeParametersModel(m_Matter.GetMatter() as EmployeeMatter);
                    // Load runs before the view is built on the model.
                    employeeParametersModel.Load();
                    m_EmployeeParametersEditView = new EmployeeParametersEditView(employeeParametersModel, Context, ContainerManager);
                }
                return m_EmployeeParametersEditView;
            }
        }

        private OBVATO.Core.DataObjects.MetaData CreateMatterParameterMetaData()
        {
            // The new metadata links to the matter through its class id and the model's Id, with a
            // new MatterParameterBaseMetaData as its content.
            return new OBVATO.Core.DataObjects.MetaData(Context)
            {
                ObjectClassId = ClassIds.Get(typeof(Matter)),
                ObjectId = m_Matter.Id,
                MetaDataObject = new MatterParameterBaseMetaData()
            };

        }

        #endregion

        #region Overriden

        protected override FrameworkElement GetDefaultControl()
        {
            if (m_Matter is EmployeeMatterModel)
            {
                return EmployeeParametersEditView.ControlView;
            }
            else
            {
                return MatterParametersEditView.ControlView;
            }
        }
        #endregion
    }
}
