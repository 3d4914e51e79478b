/*
 * Builds random strings from a small pattern language. Text outside braces is copied as is, and
 * each brace expression such as {d,3} or {lu[_-],2-5} is replaced by randomly chosen characters.
 * Generate walks the pattern and hands each unescaped '{' to ProcessExpression, which finds the
 * closing '}', pools the character sets named inside, reads an optional count after a comma, and
 * appends that many picks. The secure flag is passed down every call and chooses between the
 * shared SecureRandom and the shared System.Random. Malformed expressions throw FormatException.
 */
using System;
using System.Linq;
using System.Text;

namespace OBVATO.Utilities
{
    public static class NameGenerator
    {
        /// <summary>
        /// The 'u' code reuses this string upper-cased.
        /// </summary>
        private static string s_alphabeticChars = "abcdefghijklmnopqrstuvwxyz";
        private static string s_digitChars = "0123456789";
        /// <summary>
        /// Codes accepted inside braces; each needs a matching case in GetPossibleChars.
        /// </summary>
        private static string s_formatValues = "dlu";

        private static Random s_random = new Random();
        private static SecureRandom s_randomSecure = new SecureRandom();

        #region Public methods

        /// <summary>
        /// Scans the pattern left to right. A '{' opens an expression and ProcessExpression returns
        /// the index just past its '}', while every other character is copied. For example
        /// "id-{d,4}" yields "id-" plus four random digits.
        /// </summary>
        public static string Generate(string pattern, bool secure = true)
        {
            StringBuilder nameBuilder = new StringBuilder();

            int indexPattern = 0;
            while (indexPattern < pattern.Length)
            {
                if (IsBeginExpression(pattern, indexPattern))
                {
                    indexPattern = ProcessExpression(nameBuilder, pattern, indexPattern, secure);
                }
                else
                {
                    nameBuilder.Append(pattern[indexPattern]);
                    indexPattern++;
                }
            }


            return nameBuilder.ToString();
        }

        /// <summary>
        /// The prefix is prepended verbatim, so braces in it are not expanded.
        /// </summary>
        public static string Generate(string prefix, string pattern, bool secure = true)
        {
            return prefix + Generate(pattern, secure);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// index points at the opening '{'. The body may mix the set codes d, l and u, bracketed
        /// literal sets and one trailing ',count', and anything else throws. Sets accumulate by
        /// concatenation, so {ld} draws from 36 characters and {dd} lists each digit twice. Without
        /// a count, one character is produced.
        /// </summary>
        private static int ProcessExpression(StringBuilder nameBuilder, string expression, int index, bool secure)
        {
            int indexExpression = index + 1;
            int numberOfOccurences = 1;
            string currentCharSet = string.Empty;

            // The end is found before the body is parsed, so an unescaped '}' inside a bracketed
            // set closes the expression there.
            int indexEndExpression = FindEndExpression(expression, indexExpression);
            while (indexExpression < expression.Length && indexExpression < indexEndExpression)
            {
                if (IsBeginSpecialCharSet(expression[indexExpression]))
                {
                    // Everything between '[' and ']' is added to the set verbatim.
                    int indexEndSpecialCharSet = FindEndOfSpecialCharSet(expression, indexExpression);
                    currentCharSet += expression.Substring(indexExpression + 1, indexEndSpecialCharSet - indexExpression - 1);
                    indexExpression = indexEndSpecialCharSet + 1;
                }
                else if (expression[indexExpression] == ',')
                {
                    // The count runs from after the comma up to '}', so the cursor jumps straight
                    // to the end and the loop stops; the comma must come last.
                    string strNumberOfOccurences = expression.Substring(indexExpression + 1, indexEndExpression - indexExpression - 1);
                    numberOfOccurences = ProcessNumberOfOccurences(strNumberOfOccurences, secure);
                    indexExpression += strNumberOfOccurences.Length + 1;
                }
                else if (IsExpressionValue(expression[indexExpression]))
                {
                    currentCharSet += GetPossibleChars(expression[indexExpression]);
                    indexExpression++;
                }
                else
                {
                    throw new FormatException();
                }
            }
            // Steps past '}' so Generate resumes on the next pattern character.
            indexExpression++;

            Generate(nameBuilder, currentCharSet, numberOfOccurences, secure);
            return indexExpression;
        }

        /// <summary>
        /// A plain number is used as is, and a non-number throws FormatException. "min-max" gives a
        /// random count from min to max inclusive, so "2-5" gives 2, 3, 4 or 5. If either bound
        /// fails to parse, is not positive, or min is not below max, the count stays 1.
        /// </summary>
        private static int ProcessNumberOfOccurences(string strNumber, bool secure)
        {
            int numberOfOccurences = 1;

            if (strNumber.Contains("-"))
            {
                string[] splitNumbers = strNumber.Split('-');
                if (splitNumbers.Length == 2)
                {
                    int minNumber = 0;
                    int maxNumber = 0;
                    int.TryParse(splitNumbers[0], out minNumber);
                    int.TryParse(splitNumbers[1], out maxNumber);

                    if (minNumber > 0 && maxNumber > 0 && minNumber < maxNumber)
                    {
                        numberOfOccurences = Next(minNumber, maxNumber, secure);
                    }
                }
            }
            else
            {
                if (!int.TryParse(strNumber, out numberOfOccurences))
                {
                    throw new FormatException();
                }
            }

            return numberOfOccurences;
        }

        /// <summary>
        /// Each character is drawn independently from the positions of possibleCharacters. A zero
        /// count appends nothing; an empty set with a positive count throws on indexing, since no
        /// index is valid.
        /// </summary>
        private static void Generate(StringBuilder stringBuilder, string possibleCharacters, int lenght, bool secure)
        {
            for (int i = 0; i < lenght; i++)
            {
                // Length - 1 combined with Next's inclusive upper bound gives an index from 0 to
                // Length - 1, so 0..9 for the digits.
                stringBuilder.Append(possibleCharacters[Next(possibleCharacters.Length - 1, secure)]);
            }
        }

        private static int Next(int maxNumber, bool secure)
        {
            return Next(0, maxNumber, secure);
        }

        /// <summary>
        /// Bounds are inclusive. maxNumber is raised by one because Random.Next excludes its upper
        /// bound, so Next(2, 5) can return 5. The same raised bound goes to both generators.
        /// </summary>
        private static int Next(int minNumber, int maxNumber, bool secure)
        {
            maxNumber++;

            if (secure)
            {
                return s_randomSecure.Next(minNumber, maxNumber);
            }
            else
            {
                return s_random.Next(minNumber, maxNumber);
            }
        }

        /// <summary>
        /// Any other character yields an empty string.
        /// </summary>
        private static string GetPossibleChars(char expression)
        {
            string possibleChars = string.Empty;
            switch (expression)
            {
                case 'd':
                    possibleChars = s_digitChars;
                    break;
                case 'l':
                    possibleChars = s_alphabeticChars;
                    break;
                case 'u':
                    possibleChars = s_alphabeticChars.ToUpper();
                    break;
            }
            return possibleChars;
        }

        /// <summary>
        /// A brace counts as escaped only when a backslash sits directly before it; at index 0 it
        /// always opens an expression.
        /// </summary>
        private static bool IsBeginExpression(string text, int index)
        {
            bool isBeginExpression = false;
            if (text[index] == '{')
            {
                if (index == 0 || text[index - 1] != '\\')
                {
                    isBeginExpression = true;
                }
            }
            return isBeginExpression;
        }

        private static bool IsEndExpression(string text, int index)
        {
            bool isEndExpression = false;
            if (text[index] == '}')
            {
                if (index == 0 || text[index - 1] != '\\')
                {
                    isEndExpression = true;
                }
            }
            return isEndExpression;
        }

        private static bool IsBeginSpecialCharSet(char character)
        {
            bool isSpecialCharSet = false;
            if (character == '[')
            {
                isSpecialCharSet = true;
            }
            return isSpecialCharSet;
        }

        /// <summary>
        /// Starts at the '[' itself and returns the first ']' not preceded by a backslash. The
        /// search is not limited to the current expression and throws FormatException if the text
        /// runs out.
        /// </summary>
        private static int FindEndOfSpecialCharSet(string text, int index)
        {
            int indexEnd = index;
            bool isEndSpecialCharSetFound = false;
            while (!isEndSpecialCharSetFound && indexEnd < text.Length)
            {
                if (text[indexEnd] == ']')
                {
                    if (indexEnd == 0 || text[indexEnd - 1] != '\\')
                    {
                        isEndSpecialCharSetFound = true;
                    }
                    else
                    {
                        indexEnd++;
                    }
                }
                else
                {
                    indexEnd++;
                }
            }

            if (!isEndSpecialCharSetFound)
            {
                throw new FormatException();
            }

            return indexEnd;
        }

        /// <summary>
        /// Returns the first unescaped '}' at or after index, or throws FormatException for an
        /// unclosed brace such as "{d,3".
        /// </summary>
        private static int FindEndExpression(string text, int index)
        {
            int indexEnd = index;
            bool isEndSpecialCharSetFound = false;
            while (!isEndSpecialCharSetFound && indexEnd < text.Length)
            {
                if (IsEndExpression(text, indexEnd))
                {
                    isEndSpecialCharSetFound = true;
                }
                else
                {
                    indexEnd++;
                }
            }

            if (!isEndSpecialCharSetFound)
            {
                throw new FormatException();
            }

            return indexEnd;
        }

        private static bool IsExpressionValue(char character)
        {
            int index = 0;
            bool isExpressionValue = false;
            while (!isExpressionValue && index < s_formatValues.Length)
            {
                if (character == s_formatValues[index])
                {
                    isExpressionValue = true;
                }
                else
                {
                    index++;
                }
            }

            return isExpressionValue;
        }
        #endregion
    }
}
