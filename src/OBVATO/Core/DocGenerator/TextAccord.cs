/*
 * Rewrites a word or phrase into the singular or plural, masculine or feminine form asked for by a
 * code such as "PF", using plural forms loaded once from storage into a dictionary. AccordText
 * first looks up the whole text. Failing that, it splits at the last space or punctuation mark and
 * handles both halves recursively, and if either half fails it retries at the first separator. An
 * unknown single word comes back unchanged with false, so a phrase reports true only when every
 * piece was found or empty.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DocGenerator
{
    public class TextAccord
    {
        public const string c_MasculinCode = "SM";
        public const string c_FemininCode = "SF";
        public const string c_MasculinPlurielCode = "PM";
        public const string c_FemininPlurielCode = "PF";

        #region Constructor
        public TextAccord(Context context = null)
        {
            m_Context = context ?? Singleton<Contexts>.Instance.CurrentContext;
        }
        #endregion

        #region Public methods
        public bool AccordText(string text, string sp, out string replaceWith)
        {
            replaceWith = "";
            // Empty input counts as success, so an empty half left by a trailing separator does
            // not make a phrase fail.
            if (string.IsNullOrEmpty(text)) return true;
            PluralForm spRes = null;
            bool result = false;
            var gn = new AccordGN(sp);
            // Curly quotes are turned into straight apostrophes before the lookup, so both
            // spellings hit the same key.
            text = text.Replace('’', '\'').Replace('‘', '\'');
            if (SPDict.TryGetValue(text, out spRes) && spRes != null)
            {
                if (gn.IsPlural)
                {
                    replaceWith = gn.IsFeminine ? spRes.FemininePlural : spRes.MasculinePlural;
                }
                else
                {
                    replaceWith = gn.IsFeminine ? spRes.FeminineSingular : spRes.MasculineSingular;
                }
                if (!string.IsNullOrEmpty(replaceWith))
                {
                    // The case follows the source: all-capitals text gives an all-capitals form,
                    // and a capital first letter is copied, so source "Le" with form "la" gives
                    // "La".
                    if (string.Equals(text.ToUpper(), text, StringComparison.InvariantCulture))
                        replaceWith = replaceWith.ToUpper();
                    else if (Char.IsUpper(text[0]))
                        replaceWith = $"{Char.ToUpper(replaceWith[0])}{replaceWith.Substring(1)}";
                }
                else
                {
                }
                // A found key succeeds even when the chosen form is empty, which leaves an empty
                // replacement.
                result = true;
            }
            else
            {
                int index = -1;
                char[] breakChar = @"\.,!?();:/".ToCharArray();
                // Example: "le client" splits at index 2 into "le" and "client"; each is agreed on
                // its own and they are rejoined with the original separator.
                for (int i = text.Length - 1; i >= 0; i--)
                {
                    char c = text[i];
                    if (Char.IsWhiteSpace(c) || breakChar.Contains(c))
                    {
                        index = i;
                        break;
                    }
                }
                if (index >= 0)
                {
                    var ltext = text.Substring(0, index);
                    var rtext = text.Substring(index + 1);
                    string sltext, srtext;
                    var resl = AccordText(ltext, sp, out sltext);
                    var resr = AccordText(rtext, sp, out srtext);
                    if (resl && resr)
                    {
                        result = true;
                        replaceWith = $"{sltext}{text[index]}{srtext}";
                    }
                    else
                    {
                        int indexb = -1;
                        for (int i = 0; i < text.Length; i++)
                        {
                            char c = text[i];
                            if (Char.IsWhiteSpace(c) || breakChar.Contains(c))
                            {
                                indexb = i;
                                break;
                            }
                        }
                        // If the first separator is also the last, the halves from the first split
                        // are rejoined as they are and false is returned.
                        if (indexb >= 0 && index != indexb)
                        {   
                            ltext = text.Substring(0, indexb);
                            rtext = text.Substring(indexb + 1);
                            resl = AccordText(ltext, sp, out sltext);
                            resr = AccordText(rtext, sp, out srtext);
                            if (resl && resr)
                            {
                                result = true;
                                replaceWith = $"{sltext}{text[indexb]}{srtext}";
                            }
                            else
                                replaceWith = $"{sltext}{text[indexb]}{srtext}";
                        }
                        else
                            replaceWith = $"{sltext}{text[index]}{srtext}";
                    }
                }
                else
                {
                    // With no entry and nothing to split, the text is returned unchanged as a
                    // failure.
                    replaceWith = text;
                    result = false;
                }
            }
            return result;
        }

        #endregion

        #region Properties

        public Dictionary<string, PluralForm> SPDict
        {
            get
            {
                if (m_SPDict == null)
                {
                    // The dictionary is loaded on first access and kept for the life of this
                    // instance.
                    m_SPDict = PluralFormCollection.LoadAsDictionary(m_Context);
                }
                return m_SPDict;
            }
        }

        #endregion

        #region Private variables

        private Dictionary<string, PluralForm> m_SPDict;

        private Context m_Context;
        #endregion
    }
}
