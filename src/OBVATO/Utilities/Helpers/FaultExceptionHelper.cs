using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Resources;
using System.Globalization;

namespace OBVATO.Utilities.Helpers
{
    /// <summary>
    /// Helper for fault managment
    /// </summary>
    public static class FaultExceptionHelper
    {
        /// <summary>
        /// Throw a FaultException
        /// </summary>
        /// <param name="code">Error code</param>
        /// <param name="message">Error message</param>
        public static void Throw(string code, string message)
        {
            // Every fault shares this namespace, so clients tell faults apart by the code name.
            FaultCode fCode = new FaultCode(code, "http://www.vendor.example/FaultException");
            throw new FaultException(message, fCode);
        }

        /// <summary>
        /// Throw a FaultException
        /// </summary>
        /// <param name="code">Error code</param>
        /// <param name="ressourceManager">Ressource manager</param>
        /// <param name="culture">Culture info</param>
        public static void Throw(string code, ResourceManager ressourceManager, CultureInfo culture)
        {
            FaultCode fCode = new FaultCode(code, "http://www.vendor.example/FaultException");
            // The code is also the resource key for the message text, read in the given culture.
            throw new FaultException(ressourceManager.GetString(code, culture), fCode);            
        }

        /// <summary>
        /// Rethrow a FaultException
        /// </summary>
        /// <param name="e">Fault exception</param>
        public static void Rethrow(FaultException e)
        {
            // Only the message and code are carried over; the new exception starts its own stack
            // trace.
            throw new FaultException(e.Message, e.Code);
        }
    }
}
