/*
 * Fixed ids for intervenor roles, 1 to 103 with one name each and no gaps, and for relations
 * between intervenors, 1 to 9. ClientsRoleIds groups three of the roles. All values are static
 * readonly, so they are read at run time, must be compared with == rather than used as switch case
 * labels, and a changed number reaches other assemblies without recompiling them. Role and
 * relation ids overlap numerically: 3 is Client as a role but Lawyer as a relation.
 */
namespace OBVATO.Classes
{
    /// <summary>
    /// Liste des ids de rôle d'intervenant reconnus en système pour l'application
    /// </summary>
    public static class IntervenorRoleSystemIds
    {
        /// <summary>
        /// Builds a fresh array on every call holding Client (3), FormApprove (95) and
        /// FormRequester (94); callers may change their copy without affecting later calls, at the
        /// cost of one allocation per read.
        /// </summary>
        public static int[] ClientsRoleIds
        {
            get
            {
                // The getter reads the fields at call time, after the static initializers have set
                // them, so declaring the property above the fields does not yield zeros.
                return new int[] { Client, FormApprove , FormRequester};
            }
        }
        /// <summary>
        /// MatterResponsible 1 and ClientResponsible 2 are distinct from PersonInChargeMatter 36
        /// and PersonInChargeClient 37, so code matching either form must test both ids.
        /// </summary>
        public static readonly int MatterResponsible                = 1;
        public static readonly int ClientResponsible                = 2;
        public static readonly int Client                           = 3;
        public static readonly int AuthorisedToGiveDirective        = 4;
        /// <summary>
        /// Ids 5 to 35 cover parties and participants in proceedings; paired roles sit next to each
        /// other, e.g. Plaintiff 5 and Defendant 6, Appelant 9 and Respondent 10, CrossPlaintiff 30
        /// and CrossDefendant 31.
        /// </summary>
        public static readonly int Plaintiff                        = 5;
        public static readonly int Defendant                        = 6;
        public static readonly int Applicant                        = 7;
        public static readonly int OpposingParty                    = 8;
        public static readonly int Appelant                         = 9;
        public static readonly int Respondent                       = 10;
        public static readonly int ImpleadedParty                   = 11;
        public static readonly int Garnishee                        = 12;
        public static readonly int ThirdParty                       = 13;
        public static readonly int RespondentOfFullAge              = 14;
        public static readonly int ThirdPartyRespondent             = 15;
        public static readonly int InterestedThirdParty             = 16;
        public static readonly int ThirdPartyIntervenor             = 17;
        public static readonly int Bankrupt                         = 18;
        public static readonly int Trustee                          = 19;
        public static readonly int Accused                          = 20;
        public static readonly int Complainant                      = 21;
        public static readonly int Pursuer                          = 22;
        public static readonly int SeizingCreditor                  = 23;
        public static readonly int Debtor                           = 24;
        public static readonly int Guardian                         = 25;
        public static readonly int PublicProsecutor                 = 26;
        public static readonly int PlaintiffWarranty                = 27;
        public static readonly int PlaintiffSecondWarranty          = 28;
        public static readonly int DefendantSecondWarranty          = 29;
        public static readonly int CrossPlaintiff                   = 30;
        public static readonly int CrossDefendant                   = 31;
        public static readonly int PlaintiffContinuanceInstance     = 32;
        public static readonly int DefendantContinuanceInstance     = 33;
        public static readonly int Witness                          = 34;
        public static readonly int Offender                         = 35;
        public static readonly int PersonInChargeMatter             = 36;
        public static readonly int PersonInChargeClient             = 37;
        /// <summary>
        /// Father 38, Mother 39 and Child 40 are consecutive.
        /// </summary>
        public static readonly int Father                           = 38;
        public static readonly int Mother                           = 39;
        public static readonly int Child                            = 40;
        public static readonly int Intervenor                       = 41;
        public static readonly int AdverseParty                     = 42;
        public static readonly int Investigator                     = 43;
        public static readonly int PoliceOfficer                    = 44;
        public static readonly int RequerentAccuse                  = 45;
        public static readonly int RequerentAdmissible              = 46;
        /// <summary>
        /// Several roles here and later carry French names; each is its own id and is used as
        /// named, e.g. Debiteur 68 is not Debtor 24.
        /// </summary>
        public static readonly int RequerantOpposant                = 47;
        public static readonly int TiersAcquereur                   = 48;
        public static readonly int TiersAutoriser                   = 49;
        public static readonly int TiersBeneficiaire                = 50;
        public static readonly int TiersAgree                       = 51;
        public static readonly int EmancipatedMinor                 = 52;
        public static readonly int Tutor                            = 53;
        public static readonly int Curator                          = 54;
        public static readonly int MajeurInapte                     = 55;
        public static readonly int MajeurProtege                    = 56;
        public static readonly int NotRepresented                   = 57;
        public static readonly int Interested                       = 58;
        public static readonly int Representative                   = 59;
        /// <summary>
        /// Conjoint 60, Epoux 61 and LawSpouse 62 are three separate ids, so code matching any of
        /// them must test all three.
        /// </summary>
        public static readonly int Conjoint                         = 60;
        public static readonly int Epoux                            = 61;
        public static readonly int LawSpouse                        = 62;
        /// <summary>
        /// DefendantWarranty is 63, far from PlaintiffWarranty 27 and the second-warranty roles 28
        /// and 29, so warranty roles do not form one range.
        /// </summary>
        public static readonly int DefendantWarranty                = 63;
        public static readonly int Mandant                          = 64;
        public static readonly int Mandataire                       = 65;
        public static readonly int PublicCurator                    = 66;
        public static readonly int Creditor                         = 67;
        public static readonly int Debiteur                         = 68;
        public static readonly int ReasonablePerson                 = 69;
        public static readonly int ClientRespondant                 = 70;
        public static readonly int FacturedToPerson                 = 71;
        /// <summary>
        /// Vendor 72, Buyer 73 and Contractor 74 each have a co-role exactly three higher: CoVendor
        /// 75, CoBuyer 76 and CoContractor 77.
        /// </summary>
        public static readonly int Vendor                           = 72;
        public static readonly int Buyer                            = 73;
        public static readonly int Contractor                       = 74;
        public static readonly int CoVendor                         = 75;
        public static readonly int CoBuyer                          = 76;
        public static readonly int CoContractor                     = 77;
        public static readonly int Employer                         = 78;
        public static readonly int Occupant                         = 79;
        public static readonly int Expropriated                     = 80;
        public static readonly int Lessee                           = 81;
        public static readonly int InChargeHospital                 = 82;
        public static readonly int DesignatedThirdParty             = 83;
        public static readonly int PublicSecurityMinister           = 84;
        public static readonly int Worker                           = 85;
        public static readonly int TaxationCounsel                  = 86;
        public static readonly int UnionConselor                    = 87;
        public static readonly int Expert                           = 88;
        public static readonly int Supplier                         = 89;
        public static readonly int SupplierResponsible              = 90;
        public static readonly int EmployeeInvolvedInMatter         = 91;
        public static readonly int ExternalMatterResponsible        = 92;
        public static readonly int ExternalMatterClient             = 93;
        /// <summary>
        /// FormRequester 94 and FormApprove 95 are the two members of ClientsRoleIds besides
        /// Client.
        /// </summary>
        public static readonly int FormRequester                    = 94;
        public static readonly int FormApprove                      = 95;
        public static readonly int Employee                         = 96;
        public static readonly int JurisMandatAssigne               = 97;

        /// <summary>
        /// Numbering continues without a gap from JurisMandatAssigne 97 through PayerRespondant
        /// 103.
        /// </summary>
        public static readonly int Judge = 98;
        public static readonly int JurisMandatAssistant = 99;
        public static readonly int JurisMandatManager = 100;
        public static readonly int Insured = 101;
        public static readonly int BillingLawyerResponsible = 102;
        public static readonly int PayerRespondant = 103;
    }

    /// <summary>
    /// Liste des ids des relations qu'un intervenant peut avoir avec un autre intervenant.
    /// </summary>
    public static class IntervenorRelationSystemIds
    {
        /// <summary>
        /// Person and firm forms are adjacent: Represents 1 with FirmRepresents 2, and Lawyer 3
        /// with LawyerFirm 4.
        /// </summary>
        public static readonly int Represents                      = 1;
        public static readonly int FirmRepresents                  = 2;
        public static readonly int Lawyer                          = 3;
        public static readonly int LawyerFirm                      = 4;
        public static readonly int LegalGuardian                   = 5;
        public static readonly int Accountant                      = 6;
        public static readonly int Bank                            = 7;
        public static readonly int ParaLegal                       = 8;
        public static readonly int Trainee                         = 9;
    }
}
