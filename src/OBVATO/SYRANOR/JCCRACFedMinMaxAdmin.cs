/*
 * Keeps the director count in one of two exclusive modes, a min/max range or a fixed number, and
 * validates whichever mode is active. Switching either mode flag on clears the other flag and the
 * other mode's numbers, so only the active mode's values survive. The constructor starts the
 * object in min/max mode. Each validator tests IsFixedDirector first, so the inactive mode's
 * fields never raise errors.
 */
using OBVATO.Core.DataObjects;
using Newtonsoft.Json;

namespace OBVATO.SYRANOR
{
    public class JCCRACFedMinMaxAdmin : REQObject
    {
        private int? m_DirectorFixedNumber;
        private int? m_DirectorMaxNumber;
        private int? m_DirectorMinNumber;
        /// <summary>
        /// These are the field defaults. The constructor then goes through the IsMinMaxDirector
        /// setter to apply its side effects as well.
        /// </summary>
        private bool m_IsMinMaxDirector = true;
        private bool m_IsFixedDirector = false;

        #region Constructor

        public JCCRACFedMinMaxAdmin()
        {
            // Going through the setter also nulls DirectorFixedNumber and sets IsFixedDirector to
            // false, so a new object begins in min/max mode with no fixed count.
            IsMinMaxDirector = true;
        }

        #endregion

        #region Validation

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();

            ValidationManager.Register("DirectorMinNumber", ValidateMinNumber);
            ValidationManager.Register("DirectorMaxNumber", ValidateMaxNumber);
            ValidationManager.Register("DirectorFixedNumber", ValidateFixedNumber);
        }
        private void ValidateMinNumber(ValidationResult result)
        {
            // Zero is treated like null. Because the setter clamps negatives to 0, an input of -2
            // ends up reported as mandatory.
            if (!IsFixedDirector && (DirectorMinNumber == null || DirectorMinNumber == 0))
            {
                result.ErrorMessage = SYRANORStrings.TxtMinDirector + " " + SYRANORStrings.IsMandatory;
            }
            else if (!IsFixedDirector && (DirectorMinNumber > DirectorMaxNumber))
            {
                // Reached only when min is set and non-zero. With min 5 and max 3 this fires, but
                // if max is null the lifted comparison is false and no error is set.
                result.ErrorMessage = SYRANORStrings.MinDirectorGreaterThanMax;
            }
        }
        private void ValidateMaxNumber(ValidationResult result)
        {
            if (!IsFixedDirector && (DirectorMaxNumber == null || DirectorMaxNumber == 0))
            {
                result.ErrorMessage = SYRANORStrings.TxtMaxDirector + " " + SYRANORStrings.IsMandatory;
            }
            else if (!IsFixedDirector && (DirectorMaxNumber > 10))
            {
                // Max is capped at 10. The message is formatted with the field label and the 1 to
                // 10 range; 0 or null was already reported above as mandatory.
                result.ErrorMessage = string.Format(SYRANORStrings.MinMaxLength, SYRANORStrings.TxtMaxDirector, 1, 10);
            }
        }
        private void ValidateFixedNumber(ValidationResult result)
        {
            // Only fixed mode requires this value. In min/max mode the check is skipped, and the
            // value has been nulled by the mode switch.
            if (IsFixedDirector && (DirectorFixedNumber == null || DirectorFixedNumber == 0))
            {
                result.ErrorMessage = SYRANORStrings.TxtFixedDirector + " " + SYRANORStrings.IsMandatory;
            }
        }
        #endregion

        #region Properties

        public int? DirectorFixedNumber
        {
            get { return m_DirectorFixedNumber; }
            set
            {
                // Negative values are clamped to 0, while null passes through unchanged because a
                // lifted comparison with null is false.
                if (value < 0) value = 0;
                m_DirectorFixedNumber = value;
                NotifyPropertyChanged(nameof(DirectorFixedNumber));
            }
        }

        public int? DirectorMaxNumber
        {
            get { return m_DirectorMaxNumber; }
            set
            {
                if (value < 0) value = 0;
                m_DirectorMaxNumber = value;
                NotifyPropertyChanged(nameof(DirectorMaxNumber));
            }
        }

        public int? DirectorMinNumber
        {
            get { return m_DirectorMinNumber; }
            set
            {
                if (value < 0) value = 0;
                m_DirectorMinNumber = value;
                NotifyPropertyChanged(nameof(DirectorMinNumber));
            }
        }

        public bool IsMinMaxDirector
        {
            get { return m_IsMinMaxDirector; }
            set
            {
                if (m_IsMinMaxDirector != value) m_IsMinMaxDirector = value;
                // Turning min/max on clears the fixed count and turns fixed mode off. Setting it
                // to false changes nothing else, so if fixed mode was also off, both flags end up
                // false.
                if (value)
                {
                    DirectorFixedNumber = null;
                    IsFixedDirector = false;
                }
                NotifyPropertyChanged(nameof(IsMinMaxDirector));
            }
        }

        public bool IsFixedDirector
        {
            get { return m_IsFixedDirector; }
            set
            {
                if (m_IsFixedDirector != value) m_IsFixedDirector = value;
                // Setting IsMinMaxDirector to false below does not loop back here, because that
                // setter only acts on true; its notification still fires.
                if (value)
                {
                    DirectorMaxNumber = null;
                    DirectorMinNumber = null;
                    IsMinMaxDirector = false;
                }
                NotifyPropertyChanged(nameof(IsFixedDirector));
            }
        }

        #endregion
    }
}
