/*
 * Validation wrapper around a SigningProject: it checks that the project has a name, an expiration
 * date that is not past, and at least one signer. Each signer is wrapped in a
 * ConsignoSigningProjectSignerModel so the signers are validated too. IsValid combines the
 * project's own result with every signer's result. FillErrorMsg appends a summary of the signers'
 * messages in which identical messages are merged with a count. The signer wrappers are built on
 * first access and cached, so signers added to the project afterwards are not picked up.
 */
using System;
using OBVATO.Consigno;
using OBVATO.Core.BusinessConnect.Interfaces;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.CAIJCreditCard;
using OBVATO.Core.SYRANOR;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DAL;
using OBVATO.Core.Filter;
using OBVATO.Core.Filter.QueryBuilders;
using OBVATO.Core.Formatters;
using OBVATO.Core.Identifiers;
using OBVATO.Core.MetaData;
using OBVATO.Core.Profile.CoreObjects;
using OBVATO.Core.ViewObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Observer;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace OBVATO.Business.Model
{
    public class ConsignoSigningProjectModel : ValidableObjectModel
    {
        /// <summary>
        /// Cache of signer wrappers; it stays null until Signers is first read while the project
        /// has a signer list.
        /// </summary>
        private List<ConsignoSigningProjectSignerModel> m_Signers;
        private SigningProject m_SigningProject;

        public ConsignoSigningProjectModel(SigningProject signingProject)
        {
            m_SigningProject = signingProject;
        }

        public List<ConsignoSigningProjectSignerModel> Signers
        {
            get
            {
                // A null project signer list leaves the cache null and returns null, and the next
                // read tries to build it again.
                if (m_Signers == null && m_SigningProject.Signers != null)
                {
                    m_Signers = m_SigningProject.Signers.Select(x => new ConsignoSigningProjectSignerModel(x)).ToList();
                }
                return m_Signers;
            }
        }

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            string separator = "      • ";

            base.FillErrorMsg(errors, errorLevel);
            // When no signer has a message, this adds an empty string, because GetSignersErrorMsg
            // then returns string.Empty.
            errors.Add(GetSignersErrorMsg(ModelStrings.ErrorConsignoSigners, separator, errorLevel));
        }

        public override bool IsValid()
        {
            bool isValid = base.IsValid();

            // Every signer is validated even after one fails, so each signer's messages are filled
            // in for the summary. A null signer list is treated as having no signers here.
            foreach (var signer in Signers ?? new List<ConsignoSigningProjectSignerModel>())
            {
                if (!signer.IsValid())
                {
                    isValid = false;
                }
            }

            return isValid;
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();

            ValidationManager.Register("Name", ValidateName);
            ValidationManager.Register("ExpirationDate", ValidateExpirationDate);
            ValidationManager.Register("Signers", ValidateSigners);
        }

        private void ValidateName(ValidationResult result)
        {
            if (String.IsNullOrEmpty(m_SigningProject.Name))
            {
                result.ErrorMessage = ModelStrings.ErrorConsignoEmptyName;
            }
        }

        private void ValidateExpirationDate(ValidationResult result)
        {
            if (!m_SigningProject.ExpirationDate.HasValue)
            {
                result.ErrorMessage = ModelStrings.ErrorConsignoEmptyExpirationDate;
            }
            else if (m_SigningProject.ExpirationDate.Value < DateTime.Now)
            {
                // DateTime.Now includes the time of day, so an expiration date set to today at
                // midnight already counts as past.
                result.ErrorMessage = ModelStrings.ErrorConsignoExpirationDateBeforeNow;
            }
        }

        private void ValidateSigners(ValidationResult result)
        {
            // A null list and an empty list give the same message.
            if (m_SigningProject.Signers == null || !m_SigningProject.Signers.Any())
            {
                result.ErrorMessage = ModelStrings.ErrorConsignoEmptySigners;
            }
        }

        /// <summary>
        /// Puts the collection heading on its own line above the detail lines. When no signer has
        /// messages, it returns an empty string so no heading appears.
        /// </summary>
        private string GetSignersErrorMsg(string collectionName, string separator, int errorLevel = 0)
        {
            string detailErrorMsg = GetSignersErrorMsg(separator, errorLevel);

            if (!String.IsNullOrEmpty(detailErrorMsg))
            {
                return collectionName + Environment.NewLine + detailErrorMsg;
            }
            else return string.Empty;
        }

        /// <summary>
        /// Counts how many signers produce each distinct message. A message seen again is removed
        /// and re-added with its count raised, which moves it to the end of the list. With messages
        /// A and B from one signer and A from another, the list becomes B(1), A(2), and the text is
        /// separator+"B", a newline, then separator+"A (2)".
        /// </summary>
        private string GetSignersErrorMsg(string separator, int errorLevel = 0)
        {
            string text = string.Empty;
            List<Tuple<string, int>> list = new List<Tuple<string, int>>();
            string[] messages;
            Tuple<string, int> tuple;
            foreach (ConsignoSigningProjectSignerModel documentsOldModel in Signers ?? new List<ConsignoSigningProjectSignerModel>())
            {
                messages = documentsOldModel.ValidationManager.GetMessages(errorLevel);
                foreach (string message in messages)
                {
                    tuple = list.FirstOrDefault((Tuple<string, int> x) => x.Item1 == message);
                    if (tuple != null)
                    {
                        list.Remove(tuple);
                        list.Add(new Tuple<string, int>(message, tuple.Item2 + 1));
                    }
                    else
                    {
                        list.Add(new Tuple<string, int>(message, 1));
                    }
                }
            }

            if (list.Count > 0)
            {
                // Every line, including the first, starts with the separator, and a count appears
                // only when it is above one.
                text = separator + string.Join(Environment.NewLine + separator, from x in list
                                                                                select (x.Item2 > 1) ? $"{x.Item1} ({x.Item2})" : x.Item1);
            }

            return text;
        }
    }
}
