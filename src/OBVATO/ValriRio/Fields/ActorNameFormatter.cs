/*
 * Builds a person's or an organisation's name for a document field. The constructor splits the
 * actor into FirstName, LastName and an optional title. GetValue combines these according to
 * FormatNameValue, mostly through JDFieldHelper.FormatName, before passing the text through
 * info.GetResult.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using System;
using OBVATO.Core;
using OBVATO.Core.Types;

namespace OBVATO.ValriRio.Fields
{
    public class ActorNameFormatter : IFieldFormatter
    {
        #region Constructor
        /// <summary>
        /// A null actor, or one that is neither MoralActor nor PhysicalActor, ends with empty names
        /// and no title, because both type tests are false.
        /// </summary>
        public ActorNameFormatter(Actor actor, string lang)
        {
            if (actor is MoralActor)
            {
                // An organisation has no first name and its name goes into LastName, so the
                // formats built on FormatName still work with an empty first part.
                this.FirstName = "";
                this.LastName = (actor as MoralActor).Name;
                // The English name is used only when lang is exactly "en" (case-sensitive) and
                // NameEn is not empty; otherwise the main name stays.
                if (lang == "en" && !String.IsNullOrEmpty((actor as MoralActor).NameEn))
                    this.LastName = (actor as MoralActor).NameEn;
                this.m_Title = null;
                return;
            }

            if (actor is PhysicalActor)
            {
                this.FirstName = (actor as PhysicalActor).FirstName;
                this.LastName = (actor as PhysicalActor).LastName;
                // A title whose SystemId is None is dropped, so Title then reads as an empty
                // string.
                if ((actor as PhysicalActor).Title != null && ((actor as PhysicalActor).Title.SystemId != PhysicalActorTitleSystemIds.None))
                    this.m_Title = (actor as PhysicalActor).Title;
                else
                    this.m_Title = null;
                return;
            }

            this.FirstName = "";
            this.LastName = "";
            this.m_Title = null;
        }
        #endregion

        #region Public methods
        public string GetValue(JDFieldOption info)
        {
            string result = "";
            // An empty FormatNameValue gives the same output as STD; keys are matched after
            // ToUpper, and unknown keys also fall to STD.
            if (!string.IsNullOrEmpty(info.FormatNameValue))
            {
                switch (info.FormatNameValue.ToUpper())
                {
                    case "FIRST":
                        result = this.FirstName;
                        break;
                    case "LAST":
                        result = this.LastName;
                        break;
                    case "REVERSE":
                        // REVERSE calls FormatName with the flag true; every other name format
                        // uses false.
                        result = JDFieldHelper.FormatName(this.LastName, this.FirstName, true);
                        break;
                    case "TITLE":
                        // TITLE yields an empty string when there is no title.
                        if (!string.IsNullOrEmpty(this.Title))
                            result = Title;
                        break;
                    case "STDTITLE":
                        result = JDFieldHelper.FormatName(this.LastName, this.FirstName, false);
                        if (!string.IsNullOrEmpty(this.Title))
                            result = Title + " " + result;
                        break;
                    case "LASTTITLE":
                        result = this.LastName;
                        if (!string.IsNullOrEmpty(this.Title))
                            result = Title + " " + result;
                        break;
                    // With title T and formatted name N, ATT gives the attention text, a space, T,
                    // a space and N; when N is empty the result stays empty, so no lone attention
                    // text is produced.
                    case "ATT":
                        result = JDFieldHelper.FormatName(this.LastName, this.FirstName, false);
                        if (!string.IsNullOrEmpty(result))
                        {
                            if (!string.IsNullOrEmpty(this.Title))
                                result = Title + " " + result;
                            result = CoreStrings.TxtAttentionOf + " " + result;
                        }
                        break;
                    case "STD":
                    default:
                        result = JDFieldHelper.FormatName(this.LastName, this.FirstName, false);
                        break;
                }

            }
            else
                result = JDFieldHelper.FormatName(this.LastName, this.FirstName, false);

            return info.GetResult(result);
        }

        public override string ToString()
        {
            return JDFieldHelper.FormatName(this.LastName, this.FirstName, false);
        }
        #endregion

        #region Public properties
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Returns an empty string when no title was kept, so callers can test it with
        /// IsNullOrEmpty.
        /// </summary>
        public string Title
        {
            get
            {
                if (this.m_Title != null)
                    return m_Title.ToString();
                else
                    return "";
            }
        }
        #endregion

        #region Private properties
        /// <summary>
        /// Null for organisations, for unknown actors, and for physical actors whose title is
        /// missing or None.
        /// </summary>
        private LocalizableString m_Title { get; set; }
        #endregion
    }
}
