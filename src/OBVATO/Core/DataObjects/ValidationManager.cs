/*
 * Keeps per-property validation rules and the latest result each rule produced, keyed by property
 * name. Callers register rules with Register or RegisterBR and run them through the Validate
 * overloads, which store failing results and drop passing ones. Messages, levels and the IsValid,
 * HasErrors and HasWarnings flags are then read from the stored results. Level 0 means error and
 * level 1 means warning, and when two results compete for one property the lower level wins.
 * Warning results are discarded whenever ValidateWarnings is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

/// <summary>
/// Encapsulates the validation functionality for a given object instance.
/// Works in conjunction with the ValidationResult class to return
/// Validation results.
/// </summary>
/// 
namespace OBVATO.Core.DataObjects
{
    public class ValidationManager : INotifyPropertyChanged
    {
        public const string c_ErrorPrefix = "_ERROR_: ";
        public const string c_WarningPrefix = "_WARNING_: ";
        public const int c_WarningErrorLevel = 1;
        /// <summary>
        /// Rules are keyed either by property name or, for business rules, by "BR" plus property
        /// name plus rule name; each rule still carries the plain property name.
        /// </summary>
        private Dictionary<string, ValidationRule> m_validationMethods;
        /// <summary>
        /// Holds at most one result per property name; a property is absent here when it currently
        /// has no recorded problem.
        /// </summary>
        private Dictionary<string, ValidationResult> m_validationResults;

        public ValidationManager()
        {
            m_validationMethods = new Dictionary<string, ValidationRule>();
            m_validationResults = new Dictionary<string, ValidationResult>();
        }

        // *** Registration methods

        public void Register(string propertyName, ValidationRuleMethod propertyValidationMethod)
        {
            // A second registration under the same name is ignored, so the first rule stays in
            // force.
            if (!m_validationMethods.ContainsKey(propertyName))
                m_validationMethods.Add(propertyName, new ValidationRule(propertyName, propertyValidationMethod));
        }

        public void RegisterBR(string propertyName, string ruleName, ValidationRuleMethod propertyValidationMethod)
        {
            // The composite key lets one property carry several business rules: property "Amount"
            // with rules "Min" and "Max" gives keys "BRAmountMin" and "BRAmountMax", while both
            // rules report under "Amount". Because of the prefix, Validate(string) never finds
            // these rules by property name.
            string key = "BR" + propertyName + ruleName;
            if (!m_validationMethods.ContainsKey(key))
                m_validationMethods.Add(key, new ValidationRule(propertyName, propertyValidationMethod));
        }

        public void UnRegister(string propertyName)
        {
            if (m_validationMethods.ContainsKey(propertyName))
                m_validationMethods.Remove(propertyName);
            // The stored result is cleared even when no rule was registered under that name.
            ResetValidationResult(propertyName);
        }

        public void UnRegisterBR(string propertyName, string ruleName)
        {
            if (m_validationMethods.ContainsKey("BR" + propertyName + ruleName))
                m_validationMethods.Remove("BR" + propertyName + ruleName);
            // Clears the property's whole result, which other business rules for the same property
            // may also have written.
            ResetValidationResult(propertyName);
        }

        // *** Validation methods

        public bool Validate(bool validateAll = false)
        {
            bool isValid = true;
            // Clearing first lets every rule run with resetOnValid false, so a passing rule cannot
            // erase a failure that another rule stored earlier in this pass for the same property.
            m_validationResults.Clear();

            foreach (ValidationRule rule in m_validationMethods.Values)
            {
                if (!Validate(rule, false))
                {
                    isValid = false;
                    // Without validateAll the loop stops at the first failing rule in dictionary
                    // enumeration order, leaving later rules unrun and their results absent. This
                    // overload raises no IsValid notification.
                    if (!validateAll)                    
                        return isValid;
                }
            }
            return isValid;
        }

        public bool Validate(string propertyName)
        {
            if (!m_validationMethods.ContainsKey(propertyName))
                return true;

            // The result count before and after the run lets NotifyIsValid raise IsValid only when
            // the count crosses zero.
            int initialErrorCount = m_validationResults.Count;
            ValidationRule rule = m_validationMethods[propertyName];
            bool result = Validate(rule);
            NotifyIsValid(initialErrorCount);
            return result;
        }

        public bool Validate(ValidationRule rule, bool resetOnValid = true)
        {
            if (rule == null)            
                return true;
            ValidationResult result = new ValidationResult();
            rule.Rule(result);
            // A warning-level failure counts as a pass while warnings are not reported, so it is
            // neither stored nor returned as a failure.
            if (result.HasError && !ValidateWarnings && result.ErrorLevel == c_WarningErrorLevel)
            {
                // Warnings are not reported: the rule passes.
                if (resetOnValid)
                    ResetValidationResult(rule.PropertyName);
                return true;
            }
            if (result.HasError)            
                SetValidationResult(rule.PropertyName, result);            
            else if (resetOnValid)            
                ResetValidationResult(rule.PropertyName);            
            // Failures are recorded under the rule's PropertyName, which for business rules is the
            // plain property name rather than the composite key.
            return result.IsValid;
        }

        // Setting error messages manually
        public void SetValidationResult(string propertyName, ValidationResult result)
        {
            // Replaces the stored result only when the new one is at least as severe: an existing
            // warning (1) is overwritten by an error (0) or by a newer warning, but an existing
            // error is not overwritten by a warning.
            if (!m_validationResults.ContainsKey(propertyName) || m_validationResults[propertyName].ErrorLevel >= result.ErrorLevel)
                m_validationResults[propertyName] = result;
        }
        public void SetErrorMessage(string propertyName, string error)
        {
            SetMessage(propertyName, error, 0);
        }
        public void SetWarningMessage(string propertyName, string warning)
        {
            SetMessage(propertyName, warning, 1);
        }
        public void SetMessage(string propertyName, string message, int errorLevel)
        {
            // Warnings set by hand are dropped while ValidateWarnings is false, just as rule
            // warnings are.
            if (!ValidateWarnings && errorLevel == c_WarningErrorLevel)
                return;
            if (!m_validationResults.ContainsKey(propertyName) || m_validationResults[propertyName].ErrorLevel >= errorLevel)
            {
                ValidationResult result = new ValidationResult();
                result.ErrorMessage = message;
                result.ErrorLevel = errorLevel;
                m_validationResults[propertyName] = result;                
            }
        }

        // Reset the validation result for selected property.
        public void ResetValidationResult(string propertyName)
        {
            if (m_validationResults.ContainsKey(propertyName))
                m_validationResults.Remove(propertyName);
        }

        // Getting functions.
        public ValidationResult GetValidationResult(string propertyName)
        {
            if (m_validationResults.ContainsKey(propertyName))
                return m_validationResults[propertyName];
            else
                return null;
        }

        // Return message for all error levels
        public string GetErrorMessage(string propertyName)
        {
            return GetMessage(propertyName, 0);
        }

        public string GetWarningMessage(string propertyName)
        {
            return GetMessage(propertyName, 1);
        }
        public string GetMessage(string propertyName)
        {
            if (m_validationResults.ContainsKey(propertyName))
            {
                string pfx = string.Empty;
                // Any level other than the warning level, not only 0, gets the error prefix;
                // ParseErrorMessage and GetErrorLevel reverse this prefixing.
                if (m_validationResults[propertyName].ErrorLevel == c_WarningErrorLevel)
                    pfx = c_WarningPrefix;
                else
                    pfx = c_ErrorPrefix;

                return pfx + m_validationResults[propertyName].ErrorMessage;
            }
            else
                return null;
        }

        public string GetMessage(string propertyName, int errorLevel)
        {
            if (m_validationResults.ContainsKey(propertyName))
                if (m_validationResults[propertyName].ErrorLevel == errorLevel)
                    return m_validationResults[propertyName].ErrorMessage;

            return null;
        }

        // Return all error list for all || selected error level
        public string[] GetErrorMessages()
        {
            return GetMessages(0);
        }

        public string[] GetWarningMessages()
        {
            return GetMessages(1);
        }
        public string[] GetMessages()
        {
            List<string> errors = new List<string>();
            // Results with null or empty messages are skipped, and the order follows dictionary
            // enumeration rather than registration.
            foreach (KeyValuePair<string, ValidationResult> pair in m_validationResults)
                if (!string.IsNullOrEmpty(pair.Value.ErrorMessage))
                    errors.Add(pair.Value.ErrorMessage);

            return errors.ToArray();
        }

        public string[] GetMessages(int errorLevel)
        {
            List<string> errors = new List<string>();
            foreach (KeyValuePair<string, ValidationResult> pair in m_validationResults)
                if (!string.IsNullOrEmpty(pair.Value.ErrorMessage))
                    if (pair.Value.ErrorLevel == errorLevel)
                    {
                        errors.Add(pair.Value.ErrorMessage);
                    }

            return errors.ToArray();
        }

        // Get all properties with erros.
        public IEnumerable<string> GetErrorProperties()
        {
            // Names every property that currently holds a result of either level, warnings
            // included.
            return m_validationResults.Keys;
        }

        // Get all registered properties.
        public IEnumerable<string> GetRegisteredProperties()
        {
            return m_validationMethods.Keys;
        }

        /// <summary>
        /// Whether the warning rules are reported (true by default); once false, only errors are.
        /// </summary>
        public bool ValidateWarnings { get; set; } = true;

        /// <summary>
        /// Any stored result, warnings included, makes IsValid false; HasErrors and HasWarnings
        /// split the stored results by level.
        /// </summary>
        public bool IsValid { get { return !m_validationResults.Any(); } }
        public bool HasErrors { get { return m_validationResults.Any(x => x.Value.ErrorLevel == 0); } }
        public bool HasWarnings { get { return m_validationResults.Any(x => x.Value.ErrorLevel == 1); } }


        // Property Changes

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanges(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void NotifyIsValid(int initialErrorCount)
        {
            bool change = false;

            // Notifies only on a transition: 0 results before and 2 after raises IsValid, while 1
            // before and 2 after does not.
            if (initialErrorCount == 0 && m_validationResults.Count > 0)
                change = true;

            if (initialErrorCount > 0 && m_validationResults.Count == 0)
                change = true;

            if (change)
                NotifyPropertyChanges("IsValid");
        }

        // *** Validation Extensions

        public static void ValidateStringNotEmpty(string s, string error, ValidationResult result)
        {
            // These helpers only set ErrorMessage on failure and never clear it, so several checks
            // can feed one result and the last failing check's message remains.
            if (string.IsNullOrWhiteSpace(s))
                result.ErrorMessage = error;
        }

        public static void ValidateIdNotEmpty(int id, string error, ValidationResult result)
        {
            // Zero and negative ids both count as empty.
            if (id <= 0)
                result.ErrorMessage = error;
        }

        public static void ValidateDateNotEmpty(DateTime? date, string error, ValidationResult result)
        {
            if (!date.HasValue)
                result.ErrorMessage = error;
        }

        public static void ValidateStringLength(string s, string error, ValidationResult result, int max, int min = 1)
        {
            // With min 0 a null or whitespace string passes; otherwise it fails. A non-blank
            // string is measured by its raw length, spaces included: with max 5 and min 1,
            // "abcdef" (6) fails and " ab " (4) passes.
            if (min > 0 && string.IsNullOrWhiteSpace(s))
                result.ErrorMessage = error;
            else if (!string.IsNullOrWhiteSpace(s))
            {
                if (s.Length < min || s.Length > max)
                    result.ErrorMessage = error;
            }
        }

        // *** Static Helper

        public static string ParseErrorMessage(string msg)
        {
            // msg must not be null, since StartsWith is called on it; text without either prefix
            // is returned unchanged.
            if (msg.StartsWith(c_ErrorPrefix))
                return msg.Substring(c_ErrorPrefix.Length);
            else if (msg.StartsWith(c_WarningPrefix))
                return msg.Substring(c_WarningPrefix.Length);
            else
                return msg;
        }

        public static int GetErrorLevel(string msg)
        {
            // Text without a prefix is treated as an error, level 0.
            if (msg.StartsWith(c_ErrorPrefix))
                return 0;
            else if (msg.StartsWith(c_WarningPrefix))
                return 1;
            else
                return 0;
        }
    }
}
