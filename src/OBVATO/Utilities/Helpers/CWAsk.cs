using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Utilities.Helpers
{
    /// <summary>
    /// Class helper for .NET Console Application. Useful for asking questions to the user.
    /// Each method asks a question and validates the user's response.
    /// </summary>
    public class CWAsk
    {
        /// <summary>
        /// Ask for a file system path. Result will have the directory separator
        /// replaced depending on the sytem OS.
        /// </summary>
        /// <param name="question">Question for the user.</param>
        /// <param name="defaultPath">Default value if user doesn't type anything in. NOTE: possible NULL value.</param>
        /// <returns>
        /// File system path.
        /// </returns>
        public static string Path(string question, string defaultPath = null, bool linux = false)
        {
            string result = null;
            bool isValid = false;

            do
            {
                // Loops until the answer is a well-formed path. With a default, a blank answer
                // returns the default, which is validated the same way.
                result = defaultPath != null ?
                        Text<string>(question, defaultPath) : Text(question);

                if (FileHelper.IsValidPathFormat(result, true))
                {
                    isValid = true;
                }
                else
                {
                    Console.WriteLine("{0} is not a well formed path", result);
                    isValid = false;
                }
            }
            while (!isValid);

            // Separators are normalised only after validation. For example, with linux "C:\a\b"
            // becomes "C:/a/b"; otherwise "a/b" becomes "a\b".
            if (linux)
            {
                result = result.Replace("\\", "/");
            }
            else
            {
                result = result.Replace("/", "\\");
            }

            return result;
        }

        /// <summary>
        /// Ask a question for string
        /// </summary>
        /// <param name="question">Question for the user.</param>
        /// <param name="maskResponse">if set to <c>true</c> on screen text appears as [****].</param>
        /// <returns></returns>
        public static string Text(string question
                                , bool maskResponse = false)
        {
            Console.Write(question + ": ");
            if (maskResponse)
            {
                return Masked();
            }
            // Console.ReadLine returns null when input is redirected and has ended.
            return Console.ReadLine();
        }

        /// <summary>
        /// Ask a question for string and return default value if nothing typed in.
        /// </summary>
        /// <param name="question">Question for the user.</param>
        /// <param name="defaultValue">Default value if they type in nothing.</param>
        /// <returns>string value</returns>
        public static string Text<T>(  string question
                                    , T defaultValue)
        {
            Console.Write("{0} (default value: {1}): ", question, defaultValue);
            string answer = Console.ReadLine();

            // A blank or whitespace-only answer returns the default's ToString(), not the default
            // value itself.
            return string.IsNullOrWhiteSpace(answer) ? defaultValue.ToString() : answer;
        }

        public static string TextValue(String question, String defaultValue, params Object[] param)
        {
            if (defaultValue == null)
            {
                // A null default means a blank answer is returned as typed.
                return Text(string.Format(question, param));
            }
            else
            {
                return Text(string.Format(question, param), defaultValue);
            }
        }

        /// <summary>
        /// Ask a question with an integer respose.
        /// </summary>
        /// <param name="question">The question.</param>
        /// <param name="defaultValue">Default value if they type in nothing or the response can not be converted to an integer.</param>
        /// <returns></returns>
        public static int IntValue(String question, int? defaultValue, params Object[] param)
        {
            int result = 0;
            bool isValid = false;

            do
            {
                // With a default, a blank answer yields the default's text, which always parses.
                // Without one, the prompt repeats until a number is typed.
                string response = defaultValue != null ?
                    Text<int>(string.Format(question, param), (int)defaultValue) : Text(string.Format(question, param));

                if (int.TryParse(response, out result))
                {
                    isValid = true;
                }

                if (!isValid)
                {
                    Console.WriteLine("{0} is not a number", response);
                }
            }
            while (!isValid);

            return result;
        }

        /// <summary>
        /// Ask a question with an enum respose.
        /// </summary>
        /// <param name="question">The question.</param>
        /// <param name="defaultValue">Default value if they type in nothing or the response can not be converted to an enum.</param>
        /// <returns></returns>
        public static T EnumValue<T>(String question, T? defaultValue, params Object[] param) where T : struct
        {
            T result;
            bool isValid = false;

            do
            {
                // The prompt lists every name of T, for example "Color (possible values:
                // Red,Green)".
                string actualQuestion = string.Format("{0} (possible values: {1})"
                                                , string.Format(question, param)
                                                , string.Join(",", Enum.GetNames(typeof(T))));

                string response = defaultValue != null ?
                    Text<T>(actualQuestion, (T)defaultValue) : Text(actualQuestion);

                // Matching ignores case. Enum.TryParse also accepts numeric text, including
                // numbers that are not defined in T.
                if (Enum.TryParse(response, true, out result))
                {
                    isValid = true;
                }

                if (!isValid)
                {
                    Console.WriteLine("{0} is not a valid option", response);
                }
            }
            while (!isValid);

            return result;
        }

        /// <summary>
        /// Ask a question with an boolean respose.
        /// </summary>
        /// <param name="question">The question.</param>
        /// <param name="defaultValue">Default value if they type in nothing or the response can not be converted to an integer.</param>
        /// <returns></returns>
        public static bool BooleanValue(String question, bool defaultValue, params Object[] param)
        {
            bool result = false;
            bool isValid = false;


            do
            {
                // The response is never empty, because a blank answer falls back to "True" or
                // "False" before ToLower. Only the first character decides: "yes" is rejected, and
                // "tomorrow" counts as true.
                string response = Text<string>(string.Format(question, param), defaultValue.ToString()).ToLower();

                if ((response[0] == 't') || (response[0] == '1'))
                {
                    result = true;
                    isValid = true;
                }
                else if ((response[0] == 'f') || (response[0] == '0'))
                {
                    result = false;
                    isValid = true;
                }

                if (!isValid)
                {
                    Console.WriteLine("{0} is not a valid answer. Valid answers are (t)rue, (f)alse, 1, 0", response);
                }
            }
            while (!isValid);

            return result;
        }

        /// <summary>
        /// Ask a question and show on screen as [****]. Good for passwords.
        /// </summary>
        /// <returns>tring typed in.</returns>
        public static string Masked()
        {
            StringBuilder response = new StringBuilder();
            while (true)
            {
                // Reads without echo so only stars appear. Any key other than Enter and Backspace
                // is appended, control keys included.
                var key = Console.ReadKey(true);

                if (key.Key == ConsoleKey.Enter)
                    break;
                if (key.Key == ConsoleKey.Backspace)
                {
                    if (response.Length > 0)
                    {
                        response.Remove(response.Length - 1, 1);

                        // Backspace, space, backspace erases the last star on screen. At an empty
                        // buffer nothing is removed or printed.
                        Console.Write("\b \b");
                    }
                }
                else
                {
                    response.Append(key.KeyChar);
                    Console.Write("*");
                }
            }
            Console.WriteLine();

            return response.ToString();
        }

        public static string UserName(string service, string host)
        {
            return Text(String.Format("Enter the user name to use to log on {0} at {1}", service, host));
        }

        public static string Password(string username)
        {
            bool goodPassword = false;
            // Repeats both prompts until the two entries are equal. An empty password is accepted
            // if typed twice.
            String userPassword = "";
            do
            {
                userPassword = Text(String.Format("{0}'s password", username), maskResponse: true);
                String userPassword2 = Text(String.Format("Confirm {0}'s password", username), maskResponse: true);
                goodPassword = userPassword.Equals(userPassword2);
            } while (!goodPassword);
            return userPassword;
        }
    }
}
