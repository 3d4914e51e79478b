/*
 * Picks one phone of an actor and turns it into field text. It formats the phone through
 * JDFieldHelper.FormatPhone with the phone's own context, or uses a fixed string when the phone is
 * confidential. It is built with either one phone or a sequence, and GetValue reads
 * info.SelectedPhoneValue only for a sequence, choosing by position 1 to 3 or by a type keyword
 * tested with the protected predicates. The isMoral flag picks which system id set each predicate
 * consults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using JDocNS = OBVATO.Core.DataObjects.JurisDocuments;
using OBVATO.Core.DataObjects;

namespace OBVATO.ValriRio.Fields
{
    public class PhoneFormatter : IFieldFormatter
    {
        public PhoneFormatter(Phone phone, bool isMoral)
        {
            m_Phone = phone;
            m_IsMoral = isMoral;
        }

        public PhoneFormatter(IEnumerable<Phone> phones, bool isMoral)
        {
            m_Phones = phones != null ? phones : null;
            m_IsMoral = isMoral;
        }

        private Phone m_Phone { get; set; }
        private IEnumerable<Phone> m_Phones { get; set; }
        private bool m_IsMoral { get; set; }

        /// <summary>
        /// For a moral actor, IsHome and IsOffice both test MoralPhoneSystemIds.IsPhone, so HOME
        /// and OFFICE select the same phone.
        /// </summary>
        protected bool IsHome(Phone a)
        {
            if (a.Type == null) return false;
            else if (m_IsMoral) return MoralPhoneSystemIds.IsPhone(a.Type.SystemId);
            else return PhysicalPhoneSystemIds.IsResidence(a.Type.SystemId);
        }

        protected bool IsOffice(Phone a)
        {
            if (a.Type == null) return false;
            else if (m_IsMoral) return MoralPhoneSystemIds.IsPhone(a.Type.SystemId);
            else return PhysicalPhoneSystemIds.IsOffice(a.Type.SystemId);
        }

        protected bool IsFax(Phone a)
        {
            if (a.Type == null) return false;
            else if (m_IsMoral) return MoralPhoneSystemIds.IsFax(a.Type.SystemId);
            else return PhysicalPhoneSystemIds.IsFax(a.Type.SystemId);
        }

        /// <summary>
        /// Only moral actors can match toll-free. For physical actors TF always returns false, and
        /// the field comes out empty.
        /// </summary>
        protected bool IsTF(Phone a)
        {
            if (a.Type == null) return false;
            else if (m_IsMoral) return a.Type.SystemId == MoralPhoneSystemIds.TollFreeNumber;
            else return false;
        }

        protected bool IsCell(Phone a)
        {
            if (a.Type == null) return false;
            else if (m_IsMoral) return MoralPhoneSystemIds.IsMobile(a.Type.SystemId);
            else return PhysicalPhoneSystemIds.IsMobile(a.Type.SystemId);
        }

        /// <summary>
        /// Unlike the email formatter, OTHER here matches only the Other and UserDefined ids, not
        /// every unmatched type.
        /// </summary>
        protected bool IsOther(Phone a)
        {
            if (a.Type == null) return false;
            else if (m_IsMoral) return a.Type.SystemId == MoralPhoneSystemIds.Other || a.Type.SystemId == MoralPhoneSystemIds.UserDefined;
            else return a.Type.SystemId == PhysicalPhoneSystemIds.Other || a.Type.SystemId == PhysicalPhoneSystemIds.UserDefined;
        }

        public string GetValue(JDFieldOption info)
        {
            string result = "";
            Phone phone = m_Phone;
            // A single phone from the first constructor is used as is, and the option applies only
            // to a sequence.
            if (phone == null && m_Phones != null)
            {
                phone = m_Phones.FirstOrDefault();

                #region Get Phone Type
                if (!string.IsNullOrEmpty(info.SelectedPhoneValue))
                {
                    // ToUpper makes the keywords case-insensitive. An unknown value keeps the
                    // first phone, and a position past the end yields null and an empty result.
                    switch (info.SelectedPhoneValue.ToUpper())
                    {
                        case "1": phone = m_Phones.FirstOrDefault(); break;
                        case "2": phone = m_Phones.Skip(1).FirstOrDefault(); break;
                        case "3": phone = m_Phones.Skip(2).FirstOrDefault(); break;
                        case "HOME": phone = m_Phones.FirstOrDefault(IsHome); break;
                        case "OFFICE": phone = m_Phones.FirstOrDefault(IsOffice); break;
                        case "FAX": phone = m_Phones.FirstOrDefault(IsFax); break;
                        case "CELL": phone = m_Phones.FirstOrDefault(IsCell); break;
                        case "TF": phone = m_Phones.FirstOrDefault(IsTF); break;
                        case "OTHER": phone = m_Phones.FirstOrDefault(IsOther); break;
                        default: break;
                    }
                }
                #endregion
            }

            if (phone != null)
            {
                if (phone.IsConfidential)
                {
                    result = CoreStrings.TxtConfidentialPhone;
                }
                else
                {
                    // Unlike the email formatter, there is no blank check here, so the text is
                    // whatever FormatPhone returns for the phone.
                    result = JDFieldHelper.FormatPhone(phone, phone.Context);
                }
                
            }

            return info.GetResult(result);
        }

        /// <summary>
        /// Ignores the selection option and formats the single phone, or else the first phone of
        /// the sequence.
        /// </summary>
        public override string ToString()
        {
            var phone = m_Phone;
            if (phone == null && m_Phones != null)
                phone = m_Phones.FirstOrDefault();
            if (phone != null)
                return JDFieldHelper.FormatPhone(phone, phone.Context);
            else
                return "";
        }
    }
}
