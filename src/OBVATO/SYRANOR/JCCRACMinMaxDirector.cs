/*
 * Holds a director count given either as a min–max range or as one fixed number. Turning one mode
 * on turns the other off and clears its numbers. Each number setter clamps negatives to zero. The
 * validation rules read only IsFixedDirector: when it is false, min and max are required and min
 * must not exceed max. When it is true, only the fixed number is required.
 */
using System;

namespace OBVATO.SYRANOR
{
    using System;
    using System.Resources;
    using OBVATO.Core.DataObjects;
    using OBVATO.SYRANOR.Resources;

    /// <summary>
    /// Class pour nombre de directeur min et max
    /// </summary>
    public class JCCRACMinMaxDirector : REQObject
    {
        #region Members

        private Int32? m_DirectorFixedNumber;
        private Int32? m_DirectorMaxNumber;
        private Int32? m_DirectorMinNumber;

        /// <summary>
        /// Starts in range mode; the constructor sets it again through the setter so the fixed
        /// number is cleared and notifications fire.
        /// </summary>
        private bool m_IsMinMaxDirector = true;
        private bool m_IsFixedDirector = false;

        public JCCRACMinMaxDirector()
        {
            // Going through the setter also nulls DirectorFixedNumber and sets IsFixedDirector to
            // false.
            IsMinMaxDirector = true;
        }

        #endregion

        #region Properties

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("DirectorMinNumber", ValidateMinNumber);
            ValidationManager.Register("DirectorMaxNumber", ValidateMaxNumber);
            ValidationManager.Register("DirectorFixedNumber", ValidateFixedNumber);
        }

        private void ValidateMinNumber(ValidationResult result)
        {
            // Checked only in range mode; in fixed mode no min error is reported whatever the
            // values.
            if (!IsFixedDirector && !DirectorMinNumber.HasValue)
            {
                result.ErrorMessage = SYRANORStrings.TxtMinDirector + " " + SYRANORStrings.IsMandatory;
            }
            else if (!IsFixedDirector && DirectorMinNumber > DirectorMaxNumber)
            {
                // Lifted comparison: if either value is null the test is false. So min 3 with max
                // null gives no error here, while min 5 with max 3 gives
                // MinDirectorGreaterThanMax.
                result.ErrorMessage = SYRANORStrings.MinDirectorGreaterThanMax;
            }
        }

        private void ValidateMaxNumber(ValidationResult result)
        {
            if (!IsFixedDirector && !DirectorMaxNumber.HasValue)
            {
                result.ErrorMessage = SYRANORStrings.TxtMaxDirector + " " + SYRANORStrings.IsMandatory;
            }
        }

        private void ValidateFixedNumber(ValidationResult result)
        {
            if (IsFixedDirector && !DirectorFixedNumber.HasValue)
            {
                result.ErrorMessage = SYRANORStrings.TxtFixedDirector + " " + SYRANORStrings.IsMandatory;
            }
        }

        /// <summary>
        /// Nombre Exact de directeur
        /// </summary>
        public Int32? DirectorFixedNumber
        {
            get { return m_DirectorFixedNumber; }
            set
            {
                // Null stays null because null < 0 is false; -2 becomes 0. The min and max setters
                // clamp the same way.
                if (value < 0) value = 0;
                m_DirectorFixedNumber = value;
                NotifyPropertyChanged("DirectorFixedNumber");
            }
        }

        /// <summary>
        /// Nombre Maximal d directeur
        /// </summary>
        public Int32? DirectorMaxNumber
        {
            get { return m_DirectorMaxNumber; }
            set
            {
                if (value < 0) value = 0;
                m_DirectorMaxNumber = value;
                NotifyPropertyChanged("DirectorMaxNumber");
            }
        }

        /// <summary>
        /// Nombre Minimal d directeur
        /// </summary>
        public Int32? DirectorMinNumber
        {
            get { return m_DirectorMinNumber; }
            set
            {
                if (value < 0) value = 0;
                m_DirectorMinNumber = value;
                NotifyPropertyChanged("DirectorMinNumber");
            }
        }

        /// <summary>
        /// Entre Mininal et Maximal ?
        /// </summary>
        public bool IsMinMaxDirector
        {
            get { return m_IsMinMaxDirector; }
            set
            {
                // Setting false only stores the flag and turns nothing else on, so both flags can
                // be false at once; validation then applies the range rules.
                if (m_IsMinMaxDirector != value) m_IsMinMaxDirector = value;
                if (value)
                {
                    // Clearing goes through the DirectorFixedNumber setter so its change is raised
                    // too. Setting IsFixedDirector to false runs none of that setter's clearing,
                    // so the two setters don't keep calling each other.
                    DirectorFixedNumber = null;
                    IsFixedDirector = false;
                }
                NotifyPropertyChanged("IsMinMaxDirector");
            } // je supprime le nombre fixe
        }

        /// <summary>
        /// Nombre fixe ?
        /// </summary>
        public bool IsFixedDirector
        {
            get { return m_IsFixedDirector; }
            set
            {
                if (m_IsFixedDirector != value) m_IsFixedDirector = value;
                if (value)
                {
                    // Min and max are nulled through their setters, then IsMinMaxDirector is set
                    // false, whose false branch does nothing further, ending the chain.
                    DirectorMaxNumber = null;
                    DirectorMinNumber = null;
                    IsMinMaxDirector = false;
                }

                // Raised on every set, even when the value did not change.
                NotifyPropertyChanged("IsFixedDirector");
            } // Je supprime les nobre Min et Max
        }

        #endregion

    }
}
