/*
 * Describes one signer of a signing project and copies its contact ids, second-authentication
 * method, secret question and secret answer to and from ConsignoActorMetaData.
 */
using OBVATO.Core.MetaData;

using System;

namespace OBVATO.Consigno
{
    public class SignerInfo
    {
        public ConsignoSignerType Type { get; set; }
        public int ActorId { get; set; }
        public int EmailId { get; set; }
        public int PhoneId { get; set; }
        public ConsignoSecondAuthenticationMethod SecondAuthenticationMethod { get; set; }
        public string SecretQuestion { get; set; }
        public string SecretAnswer { get; set; }
        public string SubjectDN { get; set; }

        /// <summary>
        /// Type, ActorId and SubjectDN are not loaded here and keep their current values.
        /// </summary>
        public void LoadFromActorMetaData(ConsignoActorMetaData metaData)
        {
            EmailId = metaData.EmailId;
            PhoneId = metaData.PhoneId;
            // The stored int maps to an enum member by position: 0 is SMS, 1 is Call, 2 is
            // SecretQuestion and 3 is None.
            SecondAuthenticationMethod = (ConsignoSecondAuthenticationMethod)metaData.SecondAuthenticationMethod;
            SecretQuestion = metaData.SecretQuestion;
            SecretAnswer = metaData.SecretAnswer;
        }
        public void UpdateActorMetaData(ConsignoActorMetaData metaData)
        {
            metaData.EmailId = this.EmailId;
            metaData.PhoneId = this.PhoneId;
            metaData.SecondAuthenticationMethod = (int)this.SecondAuthenticationMethod;
            metaData.SecretQuestion = this.SecretQuestion;
            metaData.SecretAnswer = this.SecretAnswer;
        }
    }
}
