/*
 * Builds, once at construction, a multi-line text that lists every role a new entity holds, and
 * exposes that entity along with one flag per role. The constructor stores the entity before
 * calling FillTypeAndFunctions, because the role flags and the per-role helpers all read it
 * through Data. Roles add their lines in a fixed order: director, officer, shareholder, property
 * administrator, incorporator, power of attorney and signatory. WriteLine formats each line. The
 * text is never recomputed, so later changes to the entity, including those made through the
 * IsSignatory setter, leave TypeAndFunctions as it was.
 */
using OBVATO.Business.UI;
using OBVATO.SYRANOR;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Managers;
using OBVATO.Utilities;
using System;


namespace OBVATO.ESCCRAC.UI
{
    public class JCCRACEntrepriseInfoEntityModel : JCCoreView
    {
        public JCCRACEntrepriseInfoEntityModel(REQNewEntity entity, Context context = null, JCContainerManager containerManager = null)
            : base(context, containerManager)
        {
            // Must be assigned before FillTypeAndFunctions runs, because every role flag
            // dereferences Data; a null entity makes the first flag throw inside the constructor.
            m_Entity = entity;
            m_TypeAndFunctions = FillTypeAndFunctions();
        }

        /// <summary>
        /// Filled only in the constructor; there is no setter or refresh path.
        /// </summary>
        private string m_TypeAndFunctions;
        public string TypeAndFunctions
        {
            get
            {
                return m_TypeAndFunctions;
            }
        }

        private string FillTypeAndFunctions()
        {
            // Each Fill helper starts from null and returns null when its function list is empty.
            // String concatenation treats that null as empty, so value stays a string and an
            // entity with no role yields an empty string.
            string value = string.Empty;
            
            // Administrateur
            if (IsAdmin)
            {
                value += FillAdministratorFunctions();
            }

            // Dirigeant
            if (IsOfficer)
            {
                value += FillOfficerFunctions();
            }

            // Actionnaire
            if (IsShareHolder)
            {
                value += WriteLine(SYRANORStrings.Shareholder);
            }

            //Administrateur de bien d'autrui
            if (IsAdminProperty)
            {
                value += FillAdminPropertyFunctions();
            }

            //Incorporateur du numéro d'entreprise du Canada
            if (IsIncorporator)
            {
                value += WriteLine(ESCCRACUIStrings.SYRANORIncorporator);
            }

            //Mandataire d'un constituant
            if (IsPowerOfAttorney)
            {
                value += WriteLine(ESCCRACUIStrings.SYRANORPowerOfAttorney);
            }

            //Signataire
            if (IsSignatory)
            {
                value += WriteLine(ESCCRACUIStrings.SYRANORSignatory);
            }

            return value;
        }

        private string FillAdministratorFunctions()
        {
            string value = null;

            // Each stored function name is parsed case-insensitively. A name that matches no
            // SYRANORAdministrateurFunction member makes Enum.Parse throw, and that aborts the
            // constructor.
            foreach (string i in this.Data.Director.Functions)
            {
                object o = System.Enum.Parse(typeof(SYRANORAdministrateurFunction), i, true);
                // The AU member takes its detail from SYRANORFunctionName, which receives the raw
                // string and the director object. Every other member uses the enum's own GetLabel.
                if (o.ToString() == "AU")
                {
                    value += WriteLine(SYRANORStrings.Director, BTJEActorToSYRANOREntity.SYRANORFunctionName(i, this.Data.Director));
                }
                else
                if (!string.IsNullOrEmpty(o.ToString()))
                {
                    SYRANORAdministrateurFunction e = (SYRANORAdministrateurFunction)o;
                    value += WriteLine(SYRANORStrings.Director, e.GetLabel());
                }
            }
            return value;
        }

        private string FillOfficerFunctions()
        {
            string value = null;
            // Unlike the director list, this parse is case-sensitive, so a name that differs only
            // in letter case throws.
            foreach (string i in this.Data.Officer.Functions)
            {
                object o = System.Enum.Parse(typeof(SYRANORDirigeantFunction), i);
                if (!string.IsNullOrEmpty(o.ToString()))
                {
                    SYRANORDirigeantFunction e = (SYRANORDirigeantFunction)o;
                    value += WriteLine(SYRANORStrings.Officer, e.GetLabel());
                }
            }
            return value;
        }

        private string FillAdminPropertyFunctions()
        {
            string value = null;
            foreach (string o in this.Data.AdministratorProperty.Functions)
            {
                // Follows the same AU rule as directors, but passes the property administrator to
                // SYRANORFunctionName; this parse is also case-sensitive.
                object i = System.Enum.Parse(typeof(SYRANORAdministrateurBienAutruiFunction), o);
                if (i.ToString() == "AU")
                {
                    value += WriteLine(ESCCRACUIStrings.SYRANORAdministratorProperty, BTJEActorToSYRANOREntity.SYRANORFunctionName(o, this.Data.AdministratorProperty));
                }
                else if (!string.IsNullOrEmpty(i.ToString()))
                {
                    SYRANORAdministrateurBienAutruiFunction e = (SYRANORAdministrateurBienAutruiFunction)i;
                    value += WriteLine(ESCCRACUIStrings.SYRANORAdministratorProperty, e.GetLabel());
                }
            }
            return value;
        }

        /// <summary>
        /// Formats one role line. WriteLine("A") gives "A" plus Environment.NewLine, and
        /// WriteLine("A", "B") gives "A - B" plus Environment.NewLine. A null or empty detail
        /// counts as no detail, and every line ends with a newline, including the last one.
        /// </summary>
        private string WriteLine(string element1, string element2= null)
        {
            if(string.IsNullOrEmpty(element2))
            { 
                return element1 + Environment.NewLine;
            }
            else
            { 
                return element1 + " - " + element2 + Environment.NewLine;
            }
        }

        private REQNewEntity m_Entity;

        public REQNewEntity Data
        {
            get
            {
                return m_Entity;
            }
        }

        /// <summary>
        /// Director, property administrator, shareholder and officer count as held whenever the
        /// matching sub-object is non-null. Incorporator and power of attorney come straight from
        /// booleans on the entity.
        /// </summary>
        public bool IsAdmin
        {
            get
            {
                return Data.Director != null;
            }
        }

        public bool IsAdminProperty
        {
            get
            {
                return Data.AdministratorProperty != null;
            }
        }

        public bool IsShareHolder
        {
            get
            {
                return Data.Shareholder != null;
            }
        }

        public bool IsOfficer
        {
            get
            {
                return Data.Officer != null;
            }
        }

        public bool IsIncorporator
        {
            get
            {
                return Data.IsIncorporator;
            }
        }

        public bool IsPowerOfAttorney
        {
            get
            {
                return Data.IsPowerOfAttorney;
            }
        }

        public bool IsSignatory
        {
            get
            {
                // A signatory sub-object alone is not enough; its IsPersonne must also be true.
                if (Data.Signatory != null && Data.Signatory.IsPersonne)
                    return true;
                else
                    return false;
            }
            set
            {
                // The setter needs Data.Signatory to be non-null and raises its change
                // notification under the name IsSignatoryPersonne.
                Data.Signatory.IsPersonne = value;
                this.NotifyPropertyChanged("IsSignatoryPersonne");
            }
        }

        /// <summary>
        /// Returns no control, so this model supplies no default view of its own.
        /// </summary>
        protected override System.Windows.FrameworkElement GetDefaultControl()
        {
            return null;
        }

    }

}
