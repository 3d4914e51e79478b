/*
 * Presents a corporation's initial return as a notice of change form. Most values are read from
 * its corporation name record, falling back to empty text, false or the current time when that
 * record is missing. Setters write through to the record and are silently ignored when it is
 * absent. Director and officer entries are projected lazily into display models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.RENBEDOR;

namespace OBVATO.Business.Model
{
    public class NoticeOfChangeModel
    {
        private JCESCInitialReturn m_initialReturn;
        private IEnumerable<DirectorOfficerInformationsModel> m_directorOfficerInformations;

        public NoticeOfChangeModel(JCESCInitialReturn initialReturn)
        {
            if(initialReturn == null)
            {
                // Rejecting null here means every member can dereference m_initialReturn without
                // checking.
                throw new Exception("initialReturn can't be null");
            }

            m_initialReturn = initialReturn;
        }

        public NoticeOfChangeType Type
        {
            get
            {
                var corporationName = m_initialReturn.CorporationName;
                // A missing corporation name record counts as an initial return; otherwise the
                // record's IsInitialReturn flag picks the type.
                return corporationName == null || corporationName.IsInitialReturn ? NoticeOfChangeType.InitialReturn : NoticeOfChangeType.NoticeOfChange;
            }

            set
            {
                var corporationName = m_initialReturn.CorporationName;

                if(corporationName == null)
                {
                    return;
                }

                // Setting InitialReturn stores true and any other value stores false, so
                // NoticeOfChange clears the flag.
                corporationName.IsInitialReturn = NoticeOfChangeType.InitialReturn == value;
            }
        }

        public string CorporationName
        {
            get 
            {
                var corporationName = m_initialReturn.CorporationName;

                if (corporationName == null)
                {
                    return string.Empty;
                }

                return corporationName.CorporationName;
            }
        }

        public string BusinessNumber
        {
            get 
            {
                var corporationName = m_initialReturn.CorporationName;

                if (corporationName == null)
                {
                    return string.Empty;
                }

                return corporationName.CorporationNumber;
            }
        }

        public DateTime ConstitutionDate
        {
            get 
            {
                var corporationName = m_initialReturn.CorporationName;

                if (corporationName == null)
                {
                    // With no record the date is the current local time, so it differs on each
                    // read.
                    return DateTime.Now;
                }

                return corporationName.DateOfIncorporation;
            }
        }

        public bool IsNonProfitOrganization
        {
            get 
            {
                var corporationName = m_initialReturn.CorporationName;

                if (corporationName == null)
                {
                    return false;
                }

                return corporationName.IsNonProfitCie;
            }

            set 
            {
                var corporationName = m_initialReturn.CorporationName;

                if (corporationName == null)
                {
                   return;
                }

                corporationName.IsNonProfitCie = value;
            }
        }

        public string RegisteredHeadOfficeAddress
        {
            get 
            {
                var registeredOfficeAddress = m_initialReturn.RegisteredOfficeAddress;

                if(registeredOfficeAddress == null)
                {
                    return string.Empty;
                }

                // Both the registered office record and its address may be missing; either case
                // gives an empty string.
                var address = registeredOfficeAddress.Address;

                if (address == null)
                {
                    return string.Empty;
                }

                return address.ToString();
            }
        }

        public IEnumerable<DirectorOfficerInformationsModel> DirectorOfficerInformations
        {
            get 
            {
                if(m_directorOfficerInformations == null)
                {
                    // Select is deferred, so the cached query runs again on each enumeration,
                    // creating new wrapper models and reflecting the current contents of
                    // DirectorOfficers.
                    m_directorOfficerInformations = m_initialReturn.DirectorOfficers.Select(x => new DirectorOfficerInformationsModel(x));
                }

                return m_directorOfficerInformations;
            }
        }

        public string PersonAuthorizingTheFiling
        {
            get 
            {
                var personFillings = m_initialReturn.PersonFilings;

                // Without a person filing record the authorizing name is empty.
                if(personFillings == null)
                {
                    return string.Empty;
                }

                return personFillings.FullName;
            }
        }
    }
}
