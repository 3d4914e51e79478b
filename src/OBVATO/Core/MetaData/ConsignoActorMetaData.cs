/*
 * Holds an actor's e-signature contact ids, second authentication method and secret question and
 * answer, and declares a factory that hands its base a constructor lambda. Each setter stores a
 * value and calls NotifyPropertyChanged with the property's name only when the value differs from
 * the stored one.
 */
using OBVATO.Core.MetaData;
using OBVATO.Core.MetaData.Base;
using OBVATO.Utilities;

namespace OBVATO.Core.MetaData
{
    /// <summary>
    /// E-signature settings of an actor. The Ids are plain ints, so an unset one reads as 0.
    /// </summary>
    public class ConsignoActorMetaData: BaseMetaData
    {
        private int m_EmailId;
        public int EmailId
        {
            get { return m_EmailId; }
            set
            {
                // Comparing first keeps an unchanged assignment silent; setting 5 when 5 is stored
                // does nothing.
                if (this.m_EmailId != value)
                {
                    this.m_EmailId = value;
                    // This string must be kept in step with the property name if the property is
                    // renamed.
                    this.NotifyPropertyChanged("EmailId");
                }
            }
        }

        private int m_PhoneId;
        public int PhoneId
        {
            get { return m_PhoneId; }
            set
            {
                if (this.m_PhoneId != value)
                {
                    this.m_PhoneId = value;
                    this.NotifyPropertyChanged("PhoneId");
                }
            }
        }

        private int m_SecondAuthenticationMethod;
        /// <summary>
        /// Takes any int with no range check, so every new value is stored and announced.
        /// </summary>
        public int SecondAuthenticationMethod
        {
            get { return m_SecondAuthenticationMethod; }
            set
            {
                if (this.m_SecondAuthenticationMethod != value)
                {
                    this.m_SecondAuthenticationMethod = value;
                    this.NotifyPropertyChanged("SecondAuthenticationMethod");
                }
            }
        }

        /// <summary>
        /// Assigning the same string raises no notification, because string != compares values, not
        /// references.
        /// </summary>
        private string m_SecretQuestion;
        public string SecretQuestion
        {
            get { return m_SecretQuestion; }
            set
            {
                if (this.m_SecretQuestion!= value)
                {
                    this.m_SecretQuestion = value;
                    this.NotifyPropertyChanged("SecretQuestion");
                }
            }
        }

        private string m_SecretAnswer;
        public string SecretAnswer
        {
            get { return m_SecretAnswer; }
            set
            {
                // Null and an empty string count as different here, so switching between them
                // raises a notification.
                if (this.m_SecretAnswer != value)
                {
                    this.m_SecretAnswer = value;
                    this.NotifyPropertyChanged("SecretAnswer");
                }
            }
        }
    }

    internal class ConsignoActorMetaDataFactory : MetaDataFactoryRegister<ConsignoActorMetaData>
    {
        /// <summary>
        /// Each call of the lambda yields a fresh instance with every id 0 and both strings null.
        /// </summary>
        public ConsignoActorMetaDataFactory() : base(() => new ConsignoActorMetaData()) { }
    }
}
