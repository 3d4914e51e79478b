/*
 * Holds up to two activity codes with their descriptions and validates them through the REQObject
 * validation manager. AllActivity combines the codes into one display text. Only the first code is
 * mandatory; the descriptions are optional but limited in length.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Enums;
using Newtonsoft.Json;

namespace OBVATO.SYRANOR
{
    public class REQActivity : REQObject
    {
        #region Fields

        /// <summary>
        /// These backing fields are public, so writing them directly skips the property-changed
        /// notification the properties raise.
        /// </summary>
        public string m_CAE1;
        public string m_CAE2;
        public string m_DescriptionActivity1;
        public string m_DescriptionActivity2;

        #endregion

        #region Validation

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();

            ValidationManager.Register("CAE1", ValidateCAE1);
            ValidationManager.Register("DescriptionActivity1", ValidateDescriptionActivity1);
            ValidationManager.Register("DescriptionActivity2", ValidateDescriptionActivity2);
        }

        private void ValidateCAE1(ValidationResult result)
        {

            // Only the first code is required, since CAE2 has no registered check. The message is
            // the field label alone.
            if (string.IsNullOrEmpty(CAE1))
            {
                result.ErrorMessage = SYRANORStrings.ActivityCode1;
            }
        }
        private void ValidateDescriptionActivity1(ValidationResult result)
        {
            // Null or empty descriptions pass. A 201-character description fails the 200 limit,
            // while exactly 200 passes.
            if(!string.IsNullOrEmpty(DescriptionActivity1) && DescriptionActivity1.Length > 200)
            {
                result.ErrorMessage = SYRANORStrings.DescActivityCode1 + string.Format(SYRANORStrings.CannotBeMoreThan, 200);
            }
        }
        private void ValidateDescriptionActivity2(ValidationResult result)
        {

            if (!string.IsNullOrEmpty(DescriptionActivity2) && DescriptionActivity2.Length > 200)
            {
                result.ErrorMessage = SYRANORStrings.DescActivityCode2 + string.Format(SYRANORStrings.CannotBeMoreThan, 200);
            }
        }

        #endregion

        #region Properties

        public String CAE1
        {
            get { return m_CAE1; }
            set { m_CAE1 = value; NotifyPropertyChanged(nameof(CAE1));}
        }

        public String CAE2
        {
            get { return m_CAE2; }
            set { m_CAE2 = value; NotifyPropertyChanged(nameof(CAE2)); }
        }

        public String DescriptionActivity1
        {
            get { return m_DescriptionActivity1; }
            set { m_DescriptionActivity1 = value; NotifyPropertyChanged(nameof(DescriptionActivity1)); }
        }

        public String DescriptionActivity2
        {
            get { return m_DescriptionActivity2; }
            set { m_DescriptionActivity2 = value; NotifyPropertyChanged(nameof(DescriptionActivity2)); }
        }

        public string AllActivity
        {
            get
            {
                // Codes are joined with a line feed. With CAE1 "A" and CAE2 "B" the result is
                // "A\nB"; with only CAE2 it is "\nB"; with neither it is an empty string.
                var value = "";
                if (!string.IsNullOrEmpty(CAE1))
                {
                    value += CAE1;
                }
                if (!string.IsNullOrEmpty(CAE2))
                {
                    value += "\n" + CAE2;
                }
                return value;
            }
        }

        #endregion
    }
}
