/*
 * Picks one phone number of an actor and formats it for a document field. The constructor copies
 * the actor's phones and records whether the actor is moral. GetValue selects one by
 * SelectedPhoneValue, using the Is* predicates, which test ids through the MoralPhoneSystemIds or
 * PhysicalPhoneSystemIds helpers. It then formats the phone with JDFieldHelper.FormatPhone and its
 * own Context, or gives a confidential text, before calling info.GetResult. ToString formats the
 * first phone the same way.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.ValriRio.Fields
{
    public class ActorPhoneFormatter : IFieldFormatter
    {
        #region Constructor
        public ActorPhoneFormatter(Actor actor)
        {
            if (actor != null)
            {
                // Phones keep the actor's order and are not filtered by date, so the keys "1" to
                // "3" count every phone.
                m_Phone = actor.Phones.ToList();
                // Any actor type other than Physical counts as moral and switches the predicates
                // to the moral id helpers.
                m_IsMoral = actor.Type != ActorType.Physical;
            }
            else
            {
                m_Phone = new List<Phone>();
                m_IsMoral = false;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Retourne la valeur du document à partir du contexte
        /// fieldInfo contient les options de formatages
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public string GetValue(JDFieldOption info)
        {
            string result = "";

            //Aller chercher une Phone selon le select
            Phone phone = m_Phone.FirstOrDefault();
            // Empty or unknown keys keep the first phone; keys are matched after ToUpper.
            if (!string.IsNullOrEmpty(info.SelectedPhoneValue))
            {
                switch (info.SelectedPhoneValue.ToUpper())
                {
                    case "1":
                        phone = m_Phone.FirstOrDefault();
                        break;
                    case "2":
                        // With fewer phones than the position asks for, the phone is null and the
                        // result is empty.
                        phone = m_Phone.Skip(1).FirstOrDefault();
                        break;
                    case "3":
                        phone = m_Phone.Skip(2).FirstOrDefault();
                        break;
                    case "HOME":
                        phone = m_Phone.FirstOrDefault(x => IsHome(x));
                        break;
                    case "OFFICE":
                        phone = m_Phone.FirstOrDefault(x => IsOffice(x));
                        break;
                    case "FAX":
                        phone = m_Phone.FirstOrDefault(x => IsFax(x));
                        break;
                    case "CELL":
                        phone = m_Phone.FirstOrDefault(x => IsCell(x));
                        break;
                    case "TF":
                        phone = m_Phone.FirstOrDefault(x => IsTF(x));
                        break;
                    case "OTHER":
                        phone = m_Phone.FirstOrDefault(x => IsOther(x));
                        break;
                }
            }

            //Format de l'Phone
            if (phone != null)
            {
                // A confidential phone never shows its number.
                if (phone.IsConfidential)
                {
                    result = CoreStrings.TxtConfidentialPhone;
                }
                else
                {
                    // Each phone is formatted with its own Context rather than a context given to
                    // the formatter.
                    result = JDFieldHelper.FormatPhone(phone, phone.Context);
                }
            }
            return info.GetResult(result);
        }

        public override string ToString()
        {
            Phone info = m_Phone.FirstOrDefault();
            if (info != null)
            {
                return JDFieldHelper.FormatPhone(info, info.Context);
            }
            else
                return "";
        }
        #endregion

        #region Private properties
        /// <summary>
        /// Copy of the actor's phones; never null after construction.
        /// </summary>
        private List<Phone> m_Phone { get; set; }
        private bool m_IsMoral { get; set; }
        #endregion

        #region Implementation of phone rules
        /// <summary>
        /// A phone with no Type matches none of the type keys in any predicate. For a moral actor,
        /// HOME and OFFICE both use IsPhone, so they return the same first matching phone.
        /// </summary>
        protected bool IsHome(Phone a)
        {
            if (a.Type == null)
                return false;
            if (m_IsMoral)
                return (MoralPhoneSystemIds.IsPhone(a.Type.SystemId));
            else
                return (PhysicalPhoneSystemIds.IsResidence(a.Type.SystemId));
        }

        protected bool IsOffice(Phone a)
        {
            if (a.Type == null)
                return false;
            if (m_IsMoral)
                return (MoralPhoneSystemIds.IsPhone(a.Type.SystemId));
            else
                return (PhysicalPhoneSystemIds.IsOffice(a.Type.SystemId));
        }

        protected bool IsFax(Phone a)
        {
            if (a.Type == null)
                return false;
            if (m_IsMoral)
                return (MoralPhoneSystemIds.IsFax(a.Type.SystemId));
            else
                return (PhysicalPhoneSystemIds.IsFax(a.Type.SystemId));
        }

        /// <summary>
        /// Toll-free numbers exist only for moral actors; for a physical actor, TF never matches.
        /// </summary>
        protected bool IsTF(Phone a)
        {
            if (a.Type == null)
                return false;
            if (m_IsMoral)
                return (a.Type.SystemId == MoralPhoneSystemIds.TollFreeNumber);
            else
                return false;
        }

        protected bool IsCell(Phone a)
        {
            if (a.Type == null)
                return false;
            if (m_IsMoral)
                return (MoralPhoneSystemIds.IsMobile(a.Type.SystemId));
            else
                return (PhysicalPhoneSystemIds.IsMobile(a.Type.SystemId));
        }

        /// <summary>
        /// Unlike the address and e-mail formatters, OTHER here is an explicit set (the Other and
        /// UserDefined ids), not the complement of the other keys.
        /// </summary>
        protected bool IsOther(Phone a)
        {
            if (a.Type == null)
                return false;
            if (m_IsMoral)
                return a.Type.SystemId == MoralPhoneSystemIds.Other || a.Type.SystemId == MoralPhoneSystemIds.UserDefined;
            else
                return a.Type.SystemId == PhysicalPhoneSystemIds.Other || a.Type.SystemId == PhysicalPhoneSystemIds.UserDefined;
        }
        #endregion
    }
}
