/*
 * Maps a field option's tag to the loader key of a corpo actor chosen by title and function. With
 * no selected title the tag is returned unchanged. Otherwise the first matching actor is loaded
 * into the loader under a CRA-<TITLE>[|function]_ prefix, and the key becomes that prefix plus the
 * tag without its first four characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;

namespace OBVATO.ValriRio.Fields
{
    public class CorpoActorSelector
    {
        /// <summary>
        /// A null list becomes empty, so no actor can match.
        /// </summary>
        public CorpoActorSelector(List<CorpoActor> actors, FieldLoader90 loader)
        {
            m_Loader = loader;
            if (actors != null)
            {
                m_CorpoActors = actors;
            }
            else
            {
                m_CorpoActors = new List<CorpoActor>();
            }
        }
        public string MapCode(JDFieldOption opt)
        {
            string xMauvaisCode = opt.Tag;
            if (!string.IsNullOrEmpty(opt.SelectedCorpoTitle))
            {
                xMauvaisCode = "";
                IEnumerable<CorpoActor> xQuery = BTCorpoActorSelector.GetActors(opt.SelectedCorpoTitle, opt.SelectedCorpoFunction, m_CorpoActors, m_Loader.Context);
                CorpoActor xCorpoActor = xQuery.FirstOrDefault();
                // Only the title is upper-cased; the function is appended as given, and when no
                // actor matches, null is passed to LoadValueCorpoActor.
                string t = opt.SelectedCorpoTitle.ToUpper();
                if (!string.IsNullOrEmpty(opt.SelectedCorpoFunction))
                    t += "|" + opt.SelectedCorpoFunction;
                string xPrefix = "CRA-" + t + "_";
                m_Loader.LoadValueCorpoActor(xCorpoActor, xPrefix);
                xMauvaisCode = xPrefix + opt.Tag.Substring(4);
            }
            return xMauvaisCode;
        }

        #region Private
        private List<CorpoActor> m_CorpoActors { get; set; }
        private FieldLoader90 m_Loader { get; set; }
        #endregion
    }

    
    
}
