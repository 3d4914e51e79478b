/*
 * Picks one email of an actor and turns it into field text, replacing confidential addresses with
 * a fixed string. It is built with either one email, which is used as is, or a sequence. From a
 * sequence, GetValue chooses by info.SelectedEmailValue: either a position from 1 to 3, or a type
 * keyword matched through the IsHome, IsOffice, IsNotif and IsOther predicates. The isMoral flag
 * decides whether types are checked against the moral-actor or the physical-actor system ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using JDocNS = OBVATO.Core.DataObjects.JurisDocuments;
using OBVATO.Core.DataObjects;

namespace OBVATO.ValriRio.Fields
{
    public class EmailFormatter : IFieldFormatter
    {
        public EmailFormatter(Email email, bool isMoral)
        {
            m_Email = email;
            m_IsMoral = isMoral;
        }

        public EmailFormatter(IEnumerable<Email> emails, bool isMoral)
        {
            m_Emails = emails != null ? emails : null;
            m_IsMoral = isMoral;
        }

        private Email m_Email { get; set; }
        private IEnumerable<Email> m_Emails { get; set; }
        private bool m_IsMoral { get; set; }

        /// <summary>
        /// Every predicate returns false for an email with no Type, so a type keyword never picks
        /// such an email.
        /// </summary>
        protected bool IsHome(Email a)
        {
            if (a.Type == null) return false;
            else if (m_IsMoral) return a.Type.SystemId == MoralActorEmailSystemIds.Personal;
            else return a.Type.SystemId == PhysicalActorEmailSystemIds.Personal;
        }

        protected bool IsOffice(Email a)
        {
            if (a.Type == null) return false;
            else if (m_IsMoral) return a.Type.SystemId == MoralActorEmailSystemIds.Office;
            else return a.Type.SystemId == PhysicalActorEmailSystemIds.Office;
        }

        protected bool IsNotif(Email a)
        {
            if (a.Type == null) return false;
            else if (m_IsMoral) return a.Type.SystemId == MoralActorEmailSystemIds.Notification;
            else return a.Type.SystemId == PhysicalActorEmailSystemIds.Notification;
        }

        /// <summary>
        /// True only for a typed email that matches none of the home, office or notification ids of
        /// the current actor kind.
        /// </summary>
        protected bool IsOther(Email a)
        {
            if (a.Type == null) return false;
            else
                return !IsHome(a) && !IsOffice(a) && !IsNotif(a);
        }

        public string GetValue(JDFieldOption info)
        {
            string result = "";
            Email email = m_Email;
            // A single email given to the constructor wins, and the selection option is read only
            // when the sequence constructor was used.
            if (email == null && m_Emails != null)
            {
                email = m_Emails.FirstOrDefault();

                #region Get Email Type
                if (!string.IsNullOrEmpty(info.SelectedEmailValue))
                {
                    // ToUpper makes the keywords case-insensitive. An unknown value falls to
                    // default and keeps the first email, while "2" or "3" past the end of the
                    // sequence give null and an empty result.
                    switch (info.SelectedEmailValue.ToUpper())
                    {
                        case "1": email = m_Emails.FirstOrDefault(); break;
                        case "2": email = m_Emails.Skip(1).FirstOrDefault(); break;
                        case "3": email = m_Emails.Skip(2).FirstOrDefault(); break;
                        case "HOME": email = m_Emails.FirstOrDefault(IsHome); break;
                        case "OFFICE": email = m_Emails.FirstOrDefault(IsOffice); break;
                        case "NOTIF": email = m_Emails.FirstOrDefault(IsNotif); break;
                        case "OTHER": email = m_Emails.FirstOrDefault(IsOther); break;
                        default: break;
                    }
                }
                #endregion
            }

            if (email != null)
            {
                if (email.IsConfidential)
                {
                    result = CoreStrings.TxtConfidentialEmail;
                }
                else if (!string.IsNullOrWhiteSpace(email.Address))
                {
                    result = email.Address;
                }
            }

            return info.GetResult(result);
        }

        /// <summary>
        /// Ignores any selection option and formats the single email, or else the first email of
        /// the sequence.
        /// </summary>
        public override string ToString()
        {
            var email = m_Email;
            if (email == null && m_Emails != null)
                email = m_Emails.FirstOrDefault();
            if (email != null)
                return JDFieldHelper.FormatEmail(email);
            else
                return "";
        }
    }
}
