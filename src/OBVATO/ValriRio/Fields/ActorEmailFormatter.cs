/*
 * Picks one e-mail of an actor and returns it as a document field value. The constructor copies
 * the actor's e-mails and records whether the actor is moral. GetValue selects one by
 * SelectedEmailValue, using the Is* predicates for the type keys, and returns its address or a
 * confidential text through info.GetResult. ToString instead renders the first e-mail with
 * JDFieldHelper.FormatEmail.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Types;

namespace OBVATO.ValriRio.Fields
{
    public class ActorEmailFormatter : IFieldFormatter
    {
        #region Constructor
        public ActorEmailFormatter(Actor actor)
        {
            if (actor != null)
            {
                // E-mails are not filtered by date, unlike addresses; the actor's order is kept
                // for the positional keys "1" to "3".
                m_Emails = actor.Emails.ToList();
                // Any actor type other than Physical counts as moral and switches the predicates
                // to the moral id set.
                m_IsMoral = actor.Type != ActorType.Physical;
            }
            else
            {
                m_Emails = new List<Email>();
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

            //Aller chercher une Email selon le select
            Email email = m_Emails.FirstOrDefault();
            // An empty or unknown key keeps the first e-mail; keys are matched after ToUpper.
            if (!string.IsNullOrEmpty(info.SelectedEmailValue))
            {
                switch (info.SelectedEmailValue.ToUpper())
                {
                    case "1":
                        email = m_Emails.FirstOrDefault();
                        break;
                    case "2":
                        // If there are fewer e-mails than the position asks for, the result is
                        // null and hence an empty result.
                        email = m_Emails.Skip(1).FirstOrDefault();
                        break;
                    case "3":
                        email = m_Emails.Skip(2).FirstOrDefault();
                        break;
                    case "HOME":
                        email = m_Emails.FirstOrDefault(x => IsHome(x));
                        break;
                    case "OFFICE":
                        email = m_Emails.FirstOrDefault(x => IsOffice(x));
                        break;
                    case "NOTIF":
                        email = m_Emails.FirstOrDefault(x => IsNotif(x));
                        break;
                    case "OTHER":
                        email = m_Emails.FirstOrDefault(x => IsOther(x));
                        break;
                }
            }

            //Format de l'Email
            if (email != null)
            {
                // A confidential e-mail never exposes its address, whatever the format options
                // say.
                if (email.IsConfidential)
                {
                    result = CoreStrings.TxtConfidentialEmail;
                }
                else if (!string.IsNullOrWhiteSpace(email.Address))
                {
                    // A blank or whitespace-only address leaves the result empty.
                    result = email.Address;
                }
            }
            return info.GetResult(result);
        }

        /// <summary>
        /// GetValue returns the bare Address, while this passes the first e-mail through
        /// FormatEmail; an empty list yields an empty string.
        /// </summary>
        public override string ToString()
        {
            Email info = m_Emails.FirstOrDefault();
            if (info != null)
            {
                return JDFieldHelper.FormatEmail(info);
            }
            else
                return "";
        }
        #endregion

        #region Private properties
        /// <summary>
        /// Copy of the actor's e-mails; never null after construction.
        /// </summary>
        private List<Email> m_Emails { get; set; }
        private bool m_IsMoral { get; set; }
        #endregion

        #region Implementation of email rules
        /// <summary>
        /// E-mails with no Type match no type key, so they are reachable only by position or as the
        /// default. Moral and physical actors use separate id sets with the same meaning for each
        /// key.
        /// </summary>
        protected bool IsHome(Email a)
        {
            if (a.Type == null)
                return false;
            if (m_IsMoral)
                return a.Type.SystemId == MoralActorEmailSystemIds.Personal;
            else
                return a.Type.SystemId == PhysicalActorEmailSystemIds.Personal;
        }

        protected bool IsOffice(Email a)
        {
            if (a.Type == null)
                return false;
            if (m_IsMoral)
                return a.Type.SystemId == MoralActorEmailSystemIds.Office;
            else
                return a.Type.SystemId == PhysicalActorEmailSystemIds.Office;
        }

        protected bool IsNotif(Email a)
        {
            if (a.Type == null)
                return false;
            if (m_IsMoral)
                return a.Type.SystemId == MoralActorEmailSystemIds.Notification;
            else
                return a.Type.SystemId == PhysicalActorEmailSystemIds.Notification;
        }

        /// <summary>
        /// OTHER is any typed e-mail that is neither personal, office nor notification.
        /// </summary>
        protected bool IsOther(Email a)
        {
            if (a.Type == null)
                return false;

            return !IsHome(a) && !IsOffice(a) && !IsNotif(a);
        }
        #endregion
    }
}
