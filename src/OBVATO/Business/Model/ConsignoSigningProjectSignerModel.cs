/*
 * Validation rules for one signer of a Consigno signing project. An email must be chosen, and the
 * second authentication method decides whether a phone, or a secret question and answer, are also
 * required. Each rule is registered under a property name with the validation manager and sets an
 * error message only when its condition fails.
 */
using OBVATO.Consigno;
using OBVATO.Core.BusinessConnect.Interfaces; using OBVATO.Core.BusinessTools; using OBVATO.Core.CAIJCreditCard; using OBVATO.Core.SYRANOR;
using OBVATO.Core.DataObjects; using OBVATO.Core.DAL; using OBVATO.Core.Filter; using OBVATO.Core.Filter.QueryBuilders; using OBVATO.Core.Formatters;
using OBVATO.Core.Identifiers; using OBVATO.Core.MetaData; using OBVATO.Core.Profile.CoreObjects; using OBVATO.Core.ViewObjects;
using OBVATO.Utilities; using OBVATO.Utilities.Extensions; using OBVATO.Utilities.Observer;
using System; using System.Collections.Generic; using System.Configuration; using System.Data;
using System.Linq; using System.Xml;

namespace OBVATO.Business.Model
{
    public class ConsignoSigningProjectSignerModel : ValidableObjectModel
    {
        private SignerInfo m_Signer;

        public ConsignoSigningProjectSignerModel(SignerInfo signer)
        {
            m_Signer = signer;
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();

            ValidationManager.Register("EmailId", ValidateEmailId);
            ValidationManager.Register("PhoneId", ValidatePhoneId);
            ValidationManager.Register("SecretQuestion", ValidateSecretQuestion);
            ValidationManager.Register("SecretAnswer", ValidateSecretAnswer);
        }

        private void ValidateEmailId(ValidationResult result)
        {
            // A zero id is treated as no email chosen.
            if (m_Signer.EmailId == 0)
            {
                result.ErrorMessage = ModelStrings.ErrorConsignoSignerEmptyEmail;
            }
        }

        private void ValidatePhoneId(ValidationResult result)
        {
            // Both SMS and None require a phone; any other method, such as SecretQuestion, leaves
            // the phone optional.
            if ((m_Signer.SecondAuthenticationMethod == ConsignoSecondAuthenticationMethod.SMS
                || m_Signer.SecondAuthenticationMethod == ConsignoSecondAuthenticationMethod.None)
                && m_Signer.PhoneId == 0)
            {
                result.ErrorMessage = ModelStrings.ErrorConsignoSignerEmptyPhone;
            }
        }

        private void ValidateSecretQuestion(ValidationResult result)
        {
            // The question and the answer are checked separately, so each missing field gets its
            // own message; an empty string counts as missing, just like null.
            if (m_Signer.SecondAuthenticationMethod == ConsignoSecondAuthenticationMethod.SecretQuestion
                && String.IsNullOrEmpty(m_Signer.SecretQuestion))
            {
                result.ErrorMessage = ModelStrings.ErrorConsignoSignerEmptySecretQuestion;
            }
        }

        private void ValidateSecretAnswer(ValidationResult result)
        {
            if (m_Signer.SecondAuthenticationMethod == ConsignoSecondAuthenticationMethod.SecretQuestion
                && String.IsNullOrEmpty(m_Signer.SecretAnswer))
            {
                result.ErrorMessage = ModelStrings.ErrorConsignoSignerEmptySecretAnswer;
            }
        }
    }
}
