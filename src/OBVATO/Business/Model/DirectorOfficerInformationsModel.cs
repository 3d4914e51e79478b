/*
 * Exposes read-only display values for one director or officer, passing each straight through from
 * the wrapped object. The address is the only value given a fallback, an empty string when none is
 * set.
 */
using OBVATO.RENBEDOR;

namespace OBVATO.Business.Model
{
    public class DirectorOfficerInformationsModel
    {
        private JCESCIRDirectorOfficer m_directorOfficer;

        /// <summary>
        /// The object is stored without a null check, so every getter needs a non-null director
        /// officer.
        /// </summary>
        public DirectorOfficerInformationsModel(JCESCIRDirectorOfficer directorOfficer)
        {
            m_directorOfficer = directorOfficer;
        }

        public string Name
        {
            get { return m_directorOfficer.FullName; }
        }

        public string Address
        {
            get 
            {
                var address = m_directorOfficer.Address;

                if (address == null)
                {
                    return string.Empty;
                }

                return address.ToString();
            }
        }

        public bool IsCanadianResidency
        {
            get { return m_directorOfficer.ISCanadianResidency; }
        }

        public string OtherTitle
        {
            get { return m_directorOfficer.GetRENBEDORTitle(); }
        }

        public string StartCeaseDate
        {
            get { return m_directorOfficer.AllStartAndCeaseDateText; }
        }
    }
}
