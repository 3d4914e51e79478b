using System.Collections.Generic;
using System.Text;

namespace OBVATO.WebApi.Client
{
    /// <summary>
    /// Error body returned by the server; the fields filled in depend on the kind of failure.
    /// </summary>
    public class ErrorViewModel
    {
        /// <summary>
        /// Only used in form validation errors
        /// </summary>
        public List<ErrorItemViewModel> Errors { get; set; }
        /// <summary>
        /// Used in InternalServerError only
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Used post request and form validation errors
        /// </summary>
        public string Error { get; set; }
        public string ErrorMsg { get; set; }
        /// <summary>
        /// Used to display a Snackbar error message
        /// </summary>
        public bool HasError { get; set; }
        /// <summary>
        /// Used to display a Snackbar warning message
        /// </summary>
        public bool HasWarning { get; set; }

        /// <summary>
        /// Priority order: Error, then ErrorMsg, then Message, then the listed validation errors.
        /// An empty string stops the chain as well as a real message.
        /// </summary>
        public string GetErrorMsg()
        {
            return Error ?? ErrorMsg ?? Message ?? GetErrorsMsg();
        }

        /// <summary>
        /// One line per validation error; returns an empty string when there are none.
        /// </summary>
        private string GetErrorsMsg()
        {
            StringBuilder result = new StringBuilder();
            if (Errors != null)
            {
                foreach (var error in Errors)
                {
                    result.AppendLine(error.ErrorMsg);
                }
            }

            return result.ToString();
        }
    }

    public class ErrorItemViewModel
    {
        public string Path { get; set; }
        public string ErrorMsg { get; set; }
        /// <summary>
        /// This is an enum value
        /// </summary>
        public int ErrorType { get; set; }
    }
}
