/*
 * Reads a line from the console without echoing what is typed, printing one asterisk per accepted
 * key so input such as a password stays hidden.
 */
using System;
using System.Text;

namespace OBVATO.Utilities.Helpers
{
    public static class ConsoleHelper
    {
        /// <summary>
        /// Ask a question and show on screen as [****]. Good for passwords.
        /// </summary>
        /// <returns>tring typed in.</returns>
        public static string ReadMasked()
        {
            StringBuilder response = new StringBuilder();
            while (true)
            {
                var key = Console.ReadKey(true);

                // Enter ends the input and is not added to the result.
                if (key.Key == ConsoleKey.Enter)
                    break;
                if (key.Key == ConsoleKey.Backspace)
                {
                    // Backspace on an empty buffer does nothing; otherwise "\b \b" steps back,
                    // blanks the last asterisk and steps back again.
                    if (response.Length > 0)
                    {
                        response.Remove(response.Length - 1, 1);

                        Console.Write("\b \b");
                    }
                }
                else
                {
                    // Every other key is appended as its KeyChar and shown as a single asterisk.
                    response.Append(key.KeyChar);
                    Console.Write("*");
                }
            }
            Console.WriteLine();

            return response.ToString();
        }
    }
}
