/*
 * Wraps a Role for editing, exposing its name as NameValue and supplying JCRoleControl as the
 * default view.
 */
using System;
using System.Windows;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Properties;

namespace OBVATO.Business.UI
{
    class RoleModel : JCBusinessObjectModel<Role>
    {
        #region Constructor
        
        public RoleModel(Role role, JCContainerManager containerManager =  null) : base(role.Context, role) { }
        #endregion

        #region Protected methods

        protected override void AttachData()
        {
            base.AttachData();
            // Raising NameValue after attaching refreshes bindings to the new role's name.
            this.NotifyPropertyChanged("NameValue");
        }


        /// <summary>
        /// Nom de le rôle
        /// </summary>
        public string NameValue
        {
            get 
            {
                if (this.Data == null)
                    return String.Empty;
                return Data.Name.Value;
            }
            set
            {
                // Setting the same name does nothing, and with no role attached the value is
                // dropped. A real change marks the tracker dirty so the role counts as modified.
                if (this.Data != null && this.Data.Name.Value != value)
                {
                    this.Data.Name.Value = value;
                    this.Data.Tracker.IsDirty = true;
                    this.NotifyPropertyChanged("NameValue");
                }
            }
        }

        protected override void ExecuteCancel(object parameter)
        {
            base.ExecuteCancel(parameter);
        }

        protected override FrameworkElement GetDefaultControl()
        {
            return new JCRoleControl() { DataContext = this };
        }

        #endregion
    }
}
