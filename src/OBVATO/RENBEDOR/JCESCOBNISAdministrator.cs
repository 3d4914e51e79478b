using System;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// A director or officer listed in an Ontario corporation profile report.
    /// </summary>
    public class JCESCOBNISAdministrator
    {
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public DateTime? DateBegan { get; set; }
        public string FirstDirector { get; set; }
        /// <summary>
        /// Title of a director (DIRECTOR, CHAIRMAN...).
        /// </summary>
        public string Designation { get; set; }
        /// <summary>
        /// Title of an officer (PRESIDENT, SECRETARY...).
        /// </summary>
        public string OfficerType { get; set; }
        public string ResidentCanadian { get; set; }
        public JCESCOBNISAddress MailingAddress { get; set; }

        /// <summary>
        /// The person's function in the corporation: the officer title when the report gives one,
        /// otherwise the director title; null when it gives neither.
        /// </summary>
        public string FunctionName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(OfficerType))
                    return OfficerType.Trim();
                if (!string.IsNullOrWhiteSpace(Designation))
                    return Designation.Trim();
                return null;
            }
        }
    }
}
