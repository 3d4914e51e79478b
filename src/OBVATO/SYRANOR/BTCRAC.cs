/*
 * Static helpers used with SYRANOR data. They fill or build name-search requests, translate
 * employee-count bands between forms, and split entity collections by role. The employee-count
 * bands take three forms: a localizable string's SystemId, a one-character SYRANOR code and a
 * French range label. getLetterNumberOfEmployeeFromCorpo turns a SystemId into a letter.
 * getNumberOfEmployeeFromSYRANORLetter turns a letter into a label, and
 * getLocalizableStringNumEmployeeFromSYRANORLetter finds the list entry for that label, so the
 * tables must stay aligned. The role filters build new collections and leave their input
 * unchanged.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace OBVATO.SYRANOR
{

    public static class BTCRAC
    {
        /// <summary>
        /// Set the name search for names ownerships for officer and/or shareholders
        /// </summary>
        /// <param name="NameSearch"></param>
        /// <param name="RefNumber"></param>
        /// <param name="NameOwners"></param>
        /// <returns></returns>
        public static JCCRACNameSearch SetNameSearch(JCCRACNameSearch NameSearch, string RefNumber, List<JCCRACNameOwner> NameOwners)
        {
            // The existing reference number is kept when RefNumber is null or empty, but
            // NameOwners is always replaced, even by null. The instance passed in is changed and
            // returned, not copied.
            if (!string.IsNullOrEmpty(RefNumber)) NameSearch.RefNumberLinkService = RefNumber;

            NameSearch.NameOwners = NameOwners;

            return NameSearch;
        }

        /// <summary>
        /// Convert number of employee from OBVATO to SYRANOR char
        /// </summary>
        /// <param name="JENumberEmployee"></param>
        /// <returns></returns>
        public static char getLetterNumberOfEmployeeFromCorpo(LocalizableString JENumberEmployee)
        {
            char NumberEmployee = '\0';
            // A missing value maps to 'N', the same code as any SystemId outside 1 to 13.
            if (JENumberEmployee == null) return System.Convert.ToChar("N");
            // SystemId 1 gives '0', and 2 to 13 give 'A' to 'L' in order. SystemId 5 gives 'D',
            // which getNumberOfEmployeeFromSYRANORLetter turns back into "26-49".
            switch (JENumberEmployee.SystemId)
            {
                case 1:
                    NumberEmployee = System.Convert.ToChar("0");
                    break;
                case 2:
                    NumberEmployee = System.Convert.ToChar("A");
                    break;
                case 3:
                    NumberEmployee = System.Convert.ToChar("B");
                    break;
                case 4:
                    NumberEmployee = System.Convert.ToChar("C");
                    break;
                case 5:
                    NumberEmployee = System.Convert.ToChar("D");
                    break;
                case 6:
                    NumberEmployee = System.Convert.ToChar("E");
                    break;
                case 7:
                    NumberEmployee = System.Convert.ToChar("F");
                    break;
                case 8:
                    NumberEmployee = System.Convert.ToChar("G");
                    break;
                case 9:
                    NumberEmployee = System.Convert.ToChar("H");
                    break;
                case 10:
                    NumberEmployee = System.Convert.ToChar("I");
                    break;
                case 11:
                    NumberEmployee = System.Convert.ToChar("J");
                    break;
                case 12:
                    NumberEmployee = System.Convert.ToChar("K");
                    break;
                case 13:
                    NumberEmployee = System.Convert.ToChar("L");
                    break;
                default:
                    NumberEmployee = System.Convert.ToChar("N");
                    break;
            }
            return NumberEmployee;
        }

        /// <summary>
        /// Convert number of employee from char to number
        /// </summary>
        /// <param name="caracter"></param>
        /// <returns></returns>
        public static string getNumberOfEmployeeFromSYRANORLetter(char? caracter)
        {
            // A null letter yields an empty string, not the undeclared text returned for unknown
            // letters.
            if (!caracter.HasValue) return string.Empty;
            string NumberEmployee = System.Convert.ToString(caracter);
            string no = "";
            // Comparison is on the one-character string and is case-sensitive, so 'a' falls to the
            // default.
            switch (NumberEmployee)
            {
                // The ranges must match the French values of the "corpo_number_employees" list
                // word for word, because getLocalizableStringNumEmployeeFromSYRANORLetter looks
                // entries up by that text.
                case "0":
                    no = SYRANORStrings.None;
                    break;
                case "A":
                    no = "1-5";
                    break;
                case "B":
                    no = "6-10";
                    break;
                case "C":
                    no = "11-25";
                    break;
                case "D":
                    no = "26-49";
                    break;
                case "E":
                    no = "50-99";
                    break;
                case "F":
                    no = "100-249";
                    break;
                case "G":
                    no = "250-499";
                    break;
                case "H":
                    no = "500-749";
                    break;
                case "I":
                    no = "750-999";
                    break;
                case "J":
                    no = "1000-2499";
                    break;
                case "K":
                    no = "2500-4999";
                    break;
                case "L":
                    no = SYRANORStrings.MoreThan5000;
                    break;
                default:
                    no = SYRANORStrings.TxtNonDeclare;
                    break;
            }
            return no;
        }
        /// <summary>
        /// The letter becomes its range label first. The method returns the list entry whose French
        /// value equals that label, or null when none does: 'C' gives "11-25" and then the entry
        /// carrying that French text.
        /// </summary>
        public static LocalizableString getLocalizableStringNumEmployeeFromSYRANORLetter(char caracter, Context context)
        {
            LocalizableStringList laListe = Singleton<LocalizableStringManager>.Instance.GetStringList("corpo_number_employees", context);

            string number = getNumberOfEmployeeFromSYRANORLetter(caracter);

            LocalizableString result = laListe.FirstOrDefault(x => x.Values["fr"] == number);

            return result;
        }
        /// <summary>
        /// Get the liste of administrator
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public static ObservableCollection<REQNewEntity> GetAdministrateurEntity(ObservableCollection<REQNewEntity> entities)
        {
            // Keeps entities whose Director is set, in source order, in a new collection. A null
            // source throws when enumerated; an empty one gives an empty result. Each filter
            // checks only its own role, so one entity can appear in several of these lists.
            ObservableCollection<REQNewEntity> temp = new ObservableCollection<REQNewEntity>();

            foreach (REQNewEntity et in entities)
            {
                if (et.Director != null)
                {
                    temp.Add(et);
                }
            }
            return temp;
        }
        /// <summary>
        /// Get the liste of administrator for FED
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public static ObservableCollection<JCCRACFedNewEntity> GetAdministrateurFedEntity(ObservableCollection<JCCRACFedNewEntity> entities)
        {
            // Same rule as GetAdministrateurEntity, applied to federal entities.
            ObservableCollection<JCCRACFedNewEntity> temp = new ObservableCollection<JCCRACFedNewEntity>();

            foreach (JCCRACFedNewEntity et in entities)
            {
                if (et.Director != null)
                {
                    temp.Add(et);
                }
            }
            return temp;
        }

        /// <summary>
        /// Get the liste of officers
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public static ObservableCollection<REQNewEntity> GetDirigeantEntity(ObservableCollection<REQNewEntity> entities)
        {
            // Selects entities with an Officer, by the same rule as the director filter.
            ObservableCollection<REQNewEntity> temp = new ObservableCollection<REQNewEntity>();

            foreach (REQNewEntity et in entities)
            {
                if (et.Officer != null)
                {
                    temp.Add(et);
                }
            }
            return temp;
        }
        /// <summary>
        /// Get the liste of shareholders
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public static ObservableCollection<REQNewEntity> GetActionnaireEntity(ObservableCollection<REQNewEntity> entities)
        {
            // Selects entities whose Shareholder is set.
            ObservableCollection<REQNewEntity> temp = new ObservableCollection<REQNewEntity>();

            foreach (REQNewEntity et in entities)
            {
                if (et.Shareholder != null)
                {
                    temp.Add(et);
                }
            }
            return temp;
        }

        /// <summary>
        /// Get the liste of shareholders for FED
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public static ObservableCollection<JCCRACFedNewEntity> GetActionnaireFedEntity(ObservableCollection<JCCRACFedNewEntity> entities)
        {
            // Shareholder filter for federal entities.
            ObservableCollection<JCCRACFedNewEntity> temp = new ObservableCollection<JCCRACFedNewEntity>();

            foreach (JCCRACFedNewEntity et in entities)
            {
                if (et.Shareholder != null)
                {
                    temp.Add(et);
                }
            }
            return temp;
        }

        /// <summary>
        /// Get the liste of administrate for the benefice of another
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public static ObservableCollection<REQNewEntity> GetAdministrateurBienAutruiEntity(ObservableCollection<REQNewEntity> entities)
        {
            // Selects entities whose AdministratorProperty is set.
            ObservableCollection<REQNewEntity> temp = new ObservableCollection<REQNewEntity>();

            foreach (REQNewEntity et in entities)
            {
                if (et.AdministratorProperty != null)
                {
                    temp.Add(et);
                }
            }
            return temp;
        }

        /// <summary>
        /// Get the liste of signashure
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public static ObservableCollection<REQNewEntity> GetSignataireEntity(ObservableCollection<REQNewEntity> entities)
        {
            // Selects entities whose Signatory is set.
            ObservableCollection<REQNewEntity> temp = new ObservableCollection<REQNewEntity>();

            foreach (REQNewEntity et in entities)
            {
                if (et.Signatory != null)
                {
                    temp.Add(et);
                }
            }
            return temp;
        }


        /// <summary>
        /// Get the liste of incorporator
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public static ObservableCollection<REQNewEntity> GetIncorporatorEntity(ObservableCollection<REQNewEntity> entities)
        {
            ObservableCollection<REQNewEntity> temp = new ObservableCollection<REQNewEntity>();

            foreach (REQNewEntity et in entities)
            {
                // Unlike the other filters, this one tests a boolean flag rather than a non-null
                // role object.
                if (et.IsIncorporator)
                {
                    temp.Add(et);
                }
            }
            return temp;
        }

        /// <summary>
        /// Build a name validation request from incorporation
        /// </summary>
        /// <param name="inco"></param>
        /// <returns></returns>
        public static JCCRACNameSearch BuildStaffAssistedNameValidationFromIncorporation(JCCRACQuebecIncorporation inco, JCNameSearchTypeName researchType)
        {
            JCCRACNameSearch result = new JCCRACNameSearch();

            // Assumes inco.CorporateName and inco.Activity are set; only the head office address
            // is null-checked.
            result.RefNumberLinkService = inco.SYRANORRefNumber;
            result.Name = inco.CorporateName.Name;
            result.OtherNameVersion = inco.CorporateName.NameOtherVersion;

            // The location is the country then the city, joined by a comma and a space. It is left
            // unset when there is no head office address.
            if (inco.HeadOfficeAddress != null)
                result.BusinessLocation = inco.HeadOfficeAddress.Country + ", " + inco.HeadOfficeAddress.City;
              
            // Activities is built by concatenation. CAE1 "1234" with description "X", plus CAE2
            // "5678" without one, give "1234 X 5678". A description is added only after its code,
            // and when only CAE2 is set the text starts with a space.
            result.Activities = string.Empty;
            if (!string.IsNullOrEmpty(inco.Activity.CAE1))
            {
                result.Activities += inco.Activity.CAE1;
                if (!string.IsNullOrEmpty(inco.Activity.DescriptionActivity1)) result.Activities += " " + inco.Activity.DescriptionActivity1;
            }
            if (!string.IsNullOrEmpty(inco.Activity.CAE2))
            {
                result.Activities += " " + inco.Activity.CAE2;
                if (!string.IsNullOrEmpty(inco.Activity.DescriptionActivity2)) result.Activities += " " + inco.Activity.DescriptionActivity2;

            }
            // The research-type code comes from the new request's own getResearchTypecode for the
            // requested type.
            result.ResearchType = result.getResearchTypecode(researchType);
            return result;
        }

        public static LocalizableString GetOtherNameTypeLocalizableString(int systemId, Context context)
        {
            LocalizableString result = null;

            // Returns null when the other_name_type list is unavailable or has no entry with the
            // given SystemId.
            LocalizableStringList laListe = Singleton<LocalizableStringManager>.Instance.GetStringList("other_name_type", context);

            if (laListe != null)
            {
                result = laListe.FirstOrDefault(x => x.SystemId == systemId);
            }

            return result;
        }

        /// <summary>
        /// Check if an empty corpo profile can be use to build a incorporation with the legal form
        /// </summary>
        /// <param name="legalForm"></param>
        /// <returns></returns>
        public static bool CanIncorporateWithLegalForm(LocalizableString legalForm)
        {
            // Only a non-null legal form whose SystemId is exactly 0 passes; any other id, or
            // null, gives false.
            if (legalForm == null || legalForm.SystemId != 0)
            { return false; }

            return true;
        }
    }
}
