/*
 * Helpers for an Ontario incorporation filing. GetIncorporationChildErrors gathers validation
 * errors from each part of the filing into one message per failing part, a heading followed by
 * bulleted errors, in a fixed order. LookForSimilarActor builds a person from the cover letter
 * names, searches for a matching existing actor, and applies the chosen actor back to the cover
 * letter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.RENBEDOR;
using OBVATO.RENBEDOR.BusinessTool;
using OBVATO.ESCCRAC.UI;
using OBVATO.Core.DataObjects;


namespace OBVATO.RENBEDOR
{
    public class JCESCIncorporationHelper
    {
        /// <summary>
        /// Returns an empty list when no part has errors, and a part with no errors adds nothing.
        /// </summary>
        public static List<string> GetIncorporationChildErrors(JCESCOntarioIncorporation Incorporation)
        {
            List<string> childMessage = new List<string>();
            // Each error goes on its own indented, bulleted line after the heading. For example,
            // heading X with errors a and b yields X, then a newline and bullet a, then a newline
            // and bullet b.
            string spacer = Environment.NewLine + "       • ";

            // Cover letter, corporation name and director count are read without null checks, so
            // these three parts must be set.
            List<string> Cover = Incorporation.CoverLetter.ValidationManager.GetErrorMessages().ToList();

            if (Cover.Count > 0)
            {
                string CoverErrors = "";
                CoverErrors = RENBEDORStrings.CoverLetter;
                foreach (string error in Cover)
                {
                    CoverErrors += spacer + error.ToString();
                }
                childMessage.Add(CoverErrors);
            }

            // Same pattern for the corporation name: heading first, then one bulleted line per
            // error.
            List<string> Corporation = Incorporation.CorporationName.ValidationManager.GetErrorMessages().ToList();
            if (Corporation.Count > 0)
            {
                string CorpErrors = "";
                CorpErrors = RENBEDORStrings.CorporationName;
                foreach (string error in Corporation)
                {
                    CorpErrors += spacer + error.ToString();
                }
                childMessage.Add(CorpErrors);
            }

            // Errors for the minimum and maximum, or fixed, number of directors.
            List<string> Minmax = Incorporation.MinMaxFixedNumberOfDirectors.ValidationManager.GetErrorMessages().ToList();
            if (Minmax.Count > 0)
            {
                string MinMaxErrors = "";
                MinMaxErrors = RENBEDORStrings.MinMaxDirectorOrFixedError;
                foreach (string error in Minmax)
                {
                    MinMaxErrors += spacer + error.ToString();
                }
                childMessage.Add(MinMaxErrors);
            }

            List<string> Individual = new List<string>();
            // Each individual director with errors gets its own message, whose heading ends with "
            // - " and the director's full name, so two failing directors give two entries.
            if (Incorporation.IndividualDirectorIncorporators.Count > 0)
            {
                foreach (JCESCDirector directors in Incorporation.IndividualDirectorIncorporators)
                {
                    Individual = directors.ValidationManager.GetErrorMessages().ToList();
                    if (Individual.Count > 0)
                    {
                        string IndividualDirectors = "";
                        IndividualDirectors = RENBEDORStrings.IndividualDirectorIncorporators + " - " + directors.FullName;
                        foreach (string error in Individual)
                        {
                            IndividualDirectors += spacer + error.ToString();
                        }
                        childMessage.Add(IndividualDirectors);
                    }
                }
            }

            List<string> Corporate = new List<string>();

            // Corporate incorporators follow the same per-item pattern, named by corporate name;
            // an empty collection adds nothing.
            foreach (JCESCIncorporator incorporator in Incorporation.CorporateIncorporator)
            {
                Corporate = incorporator.ValidationManager.GetErrorMessages().ToList();
                if (Corporate.Count > 0)
                {
                    string CorporateIncorporator = "";
                    CorporateIncorporator = RENBEDORStrings.CorporateIncorporator + " - " + incorporator.CorporateName;
                    foreach (string error in Corporate)
                    {
                        CorporateIncorporator += spacer + error.ToString();
                    }
                    childMessage.Add(CorporateIncorporator);
                }
            }

            // From here on, each part is optional: a null part is skipped rather than reported.
            if (Incorporation.RegisteredOfficeAddress != null)
            {
                List<string> OfficeAddress = new List<string>();

                OfficeAddress = Incorporation.RegisteredOfficeAddress.ValidationManager.GetErrorMessages().ToList();
                if (OfficeAddress.Count > 0)
                {
                    string OfficeAddressErrors = "";
                    OfficeAddressErrors = RENBEDORStrings.RegisteredOfficeAddress;
                    foreach (string error in OfficeAddress)
                    {
                        OfficeAddressErrors += spacer + error.ToString();
                    }
                    childMessage.Add(OfficeAddressErrors);
                }
            }

            // The first and second NUANS reservations are reported separately, each under its own
            // heading.
            if (Incorporation.FirstNUANSReservation != null)
            {
                List<string> NUANS = new List<string>();

                NUANS = Incorporation.FirstNUANSReservation.ValidationManager.GetErrorMessages().ToList();
                if (NUANS.Count > 0)
                {
                    string Errors = "";
                    Errors = RENBEDORStrings.FirstNUANSReport;
                    foreach (string error in NUANS)
                    {
                        Errors += spacer + error.ToString();
                    }
                    childMessage.Add(Errors);
                }
            }

            if (Incorporation.SecondNUANSReservation != null)
            {
                List<string> NUANS2 = new List<string>();

                NUANS2 = Incorporation.SecondNUANSReservation.ValidationManager.GetErrorMessages().ToList();
                if (NUANS2.Count > 0)
                {
                    string Errors = "";
                    Errors = RENBEDORStrings.SecondNUANSReport;
                    foreach (string error in NUANS2)
                    {
                        Errors += spacer + error.ToString();
                    }
                    childMessage.Add(Errors);
                }
            }

            if (Incorporation.TermsConditions != null)
            {
                List<string> Terms = new List<string>();
                Terms = Incorporation.TermsConditions.ValidationManager.GetErrorMessages().ToList();
                if (Terms.Count > 0)
                {
                    string Errors = "";
                    Errors = RENBEDORStrings.TermsAndConditions;
                    foreach (string error in Terms)
                    {
                        Errors += spacer + error.ToString();
                    }
                    childMessage.Add(Errors);
                }
            }

            return childMessage;
        }   
        public static void LookForSimilarActor(JCESCOntarioIncorporation inco, OBVATO.Core.DataObjects.Context context)
        {
            // The new person carries only the cover letter's first and last name into the search.
            var model = new PhysicalActor(context);
            model.FirstName = inco.CoverLetter.FirstName;
            model.LastName = inco.CoverLetter.LastName;
            var modeledActor = new Business.UI.JCEditActorModel(model, false, null, true);
            // If the search swapped in another actor, Data no longer references this new person.
            modeledActor.LookForSimilarActorCommand.Execute(null);
            // Set after the search has run and before the dialog opens.
            modeledActor.DisableLookForActorCommand = true;
            // Reference comparison: a different object means an existing actor was picked, which
            // is applied at once and the dialog is skipped.
            if (modeledActor.Data != model)
            {
                BTESCIncorporation.ApplyCoverLetterActorChange(inco, modeledActor.Data as PhysicalActor, context);
                return;
            }
            // Otherwise the user edits the new person in a dialog, and only a true result applies
            // it to the cover letter.
            if (modeledActor.ShowDialog(""))
            {
                BTESCIncorporation.ApplyCoverLetterActorChange(inco, modeledActor.Data as PhysicalActor, context);
            }
        }
        
    }
}
