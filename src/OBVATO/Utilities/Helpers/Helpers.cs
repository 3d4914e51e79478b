/*
 * Wraps an Action so that its exceptions become a bool result, optionally handing back the
 * exception or retrying with a fixed delay.
 */
namespace OBVATO.Utilities.Helpers
{
    using System;
    using System.Linq.Expressions;
    using System.Security.Cryptography;
    using System.Threading;

    public static class Helpers
    {
        public static bool Try(Action action, out Exception exception)
        {
            bool success = true;
            exception = null;
            try
            {
                action();
            }
            catch (Exception e)
            {
                exception = e;
                success = false;
            }
            return success;
        }

        public static bool Try(Action action)
        {
            Exception exception = null;
            return Try(action, out exception);
        }

        /// <summary>
        /// Runs action up to numberOfRetries + 1 times. With 2, attempts 1 to 3 fail, nbRetry
        /// reaches 3, which exceeds 2, and false is returned. A pause of delayInMS follows every
        /// failure, the last one included.
        /// </summary>
        public static bool Try(Action action, int numberOfRetries, int delayInMS)
        {
            int nbRetry = 0;
            do
            {
                try
                {
                    nbRetry++;
                    action();
                    return true;
                }
                catch
                {
                    Thread.Sleep(delayInMS);
                }
            } while (nbRetry <= numberOfRetries);

            return false;
        }
    }
}
