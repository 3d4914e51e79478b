using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using OBVATO.Core.BusinessProcess.Tasks;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Constants;
using OBVATO.Core.DataFactory;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Delegations;
using OBVATO.Core.Security;
using OBVATO.Core.TransactionControl;
using OBVATO.Core.BusinessTools.ActorTrees;
using OBVATO.Core.BusinessTools.ActiveDirectory;
using OBVATO.Core.DataObjects.Properties;
using OBVATO.Core.DataObjects.Users;
using OBVATO.Core.UI.SpecificForms.AD;
using OBVATO.Core.BusinessTools.BusinessRules;
using OBVATO.Core.SpoutFactory;
using OBVATO.Classes;
using WF = System.Windows.Forms;
using OBVATO.Core.UI.UserPreferences;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Counsel;
using OBVATO.Core.BusinessProcess;
using OBVATO.Core.BusinessProcess.Missions;
using OBVATO.Core.UI.RegistreNotaire;

namespace OBVATO.Business.UI.ValriRio
{
    #region Destinataire
    /*************************************************************************************************
     * Classe représentant un destinataire de courriel 
     ************************************************************************************************/
    /// <summary>
    /// Classe "proxy" utilisée par les courriels.  Provenance d'un employé (normal ou ressource)
    /// </summary>
    public class Destinataire : INotifyPropertyChanged
    {
        #region CTOR
        /// <summary>
        /// Ctor principal. Provenance d'un actor (pas courriel spécifié), que ce soit un employé ou un contact. Courriel principal de l'actor utilisé.
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="status"></param>
        public Destinataire(Actor actor, string status)
        {
            // Actor must not be null, because the next lines read its properties.
            Actor = actor;
            DisplayName = actor.DisplayName;
            Status = status;

            // Actor.Context is passed explicitly so the lookup runs in the actor's own context.
            Employee = BTEmployee.GetEmployee(actor, actor.Context, false);
            // Fixed here from the lookup result. A later change to Employee does not update this
            // flag.
            IsEmployeeOnly = Employee != null;
        }
        
        /// <summary>
        /// Ctor principal. Provenance d'un actor (avec courriel spécifié), que ce soit un employé ou un contact
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="email"></param>
        /// <param name="isNotif"></param>
        /// <param name="status"></param>
        public Destinataire(Actor actor, Email email, bool isNotif, string status)
        {
            Actor = actor;
            DisplayName = actor.DisplayName + " <" + email.Address + ">";
            Status = status;
            IsNotif = isNotif;

            Employee = BTEmployee.GetEmployee(actor, actor.Context, false);
            IsEmployeeOnly = Employee != null;
            // Only this constructor sets a specific address. With the other constructor it stays
            // null and the actor's main address applies.
            SpecificEmail = email;
        }
        #endregion

        #region Members
        Employee m_Employee;
        public Employee Employee
        {
            get { return this.m_Employee; }
            set
            {
                if (this.m_Employee != value)
                {
                    this.m_Employee = value;
                    this.NotifyPropertyChanged("Employee");
                }
            }
        }

        Actor m_Actor;
        public Actor Actor
        {
            get { return this.m_Actor; }
            set
            {
                if (this.m_Actor != value)
                {
                    this.m_Actor = value;
                    this.NotifyPropertyChanged("Actor");
                }
            }
        }

        Email m_SpecificEmail;
        public Email SpecificEmail
        {
            get { return this.m_SpecificEmail; }
            set
            {
                if (this.m_SpecificEmail != value)
                {
                    this.m_SpecificEmail = value;
                    this.NotifyPropertyChanged("SpecificEmail");
                }
            }
        }

        string m_DisplayName;
        /// <summary>
        /// Nom à afficher, rempli au ctor
        /// </summary>
        public string DisplayName
        {
            get { return m_DisplayName; }
            set
            {
                // Strings compare by value here, so assigning the same text raises no event.
                if (m_DisplayName != value)
                {
                    m_DisplayName = value;
                    this.NotifyPropertyChanged("DisplayName");
                }
            }
        }
        string m_Status;
        /// <summary>
        /// Indique si le destinataire est un destinataire "valide" ou "invalide"
        /// </summary>
        public string Status
        {
            get { return m_Status; }
            set
            {
                if (m_Status != value)
                {
                    m_Status = value;
                    this.NotifyPropertyChanged("Status");
                }
            }
        }
        bool m_IsNotif;
        /// <summary>
        /// Indique si le destinataire est utilisé à "des fins de notification confirmée"
        /// </summary>
        public bool IsNotif
        {
            get { return m_IsNotif; }
            set
            {
                if (m_IsNotif != value)
                {
                    m_IsNotif = value;
                    this.NotifyPropertyChanged("IsNotif");
                }
            }
        }
        bool m_IsEmployeeOnly;
        public bool IsEmployeeOnly
        {
            get { return m_IsEmployeeOnly; }
            set
            {
                if (m_IsEmployeeOnly != value)
                {
                    m_IsEmployeeOnly = value;
                    this.NotifyPropertyChanged("IsEmployeeOnly");
                }
            }
        }
        /// <summary>
        /// Computed, and never announced through PropertyChanged, so bound screens do not refresh
        /// it by themselves. A linked Employee takes precedence over the Actor's expiry, and with
        /// neither set the recipient counts as inactive.
        /// </summary>
        public bool IsActive
        {
            get
            {
                if (Employee != null)
                {
                    return this.Employee.IsActive;
                }
                else if (Actor != null)
                {
                    return !this.Actor.IsExpired;
                }
                else
                {
                    return false;
                }
            }
        }

        bool m_To;
        public bool To
        {
            get { return m_To; }
            set
            {
                if (m_To != value)
                {
                    // "To" is raised before Cc is cleared, so a handler reacting to "To" can still
                    // see Cc as true for a moment.
                    m_To = value; this.NotifyPropertyChanged("To");
                    // Setting To clears Cc, but clearing To never sets Cc, so both can be false.
                    // The nested Cc setter gets false and does not call back into To, so this
                    // recursion stops after one step.
                    if (value) Cc = false;
                }
            }
        }
        bool m_Cc;
        public bool Cc
        {
            get { return m_Cc; }
            set
            {
                if (m_Cc != value)
                {
                    m_Cc = value; this.NotifyPropertyChanged("Cc");
                    // Mirrors the rule in To: at most one of To and Cc is true once the setter
                    // returns.
                    if (value) To = false;
                }
            }
        }

        /// <summary>
        /// Unlike the other properties, Position raises no PropertyChanged, so a change of order
        /// does not reach bound screens through this class.
        /// </summary>
        public int Position { get; set; }

        #endregion

        # region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Méthode utilisée pour notifier les différents contrôles impliqués que
        /// une (ou plusieurs) des propriétés à considérer a(ont) été modifiée(s).
        /// </summary>
        /// <param name="propertyName">
        /// Nom de la propriété modifiée.  Si null, toutes les propriétés seront
        /// notifiées.
        /// </param>
        protected void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Méthode d'événements lorsqu'un changement à lieu au BO
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void DataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the property name is forwarded, and e must not be null.
            this.OnDataPropertyChanged(e.PropertyName);
        }
        /// <summary>
        /// Méthode changement du BO, définit par les sous-classes
        /// </summary>
        /// <param name="propertyName"></param>
        public virtual void OnDataPropertyChanged(string propertyName)
        {
        }
        #endregion
    }
    #endregion
}
