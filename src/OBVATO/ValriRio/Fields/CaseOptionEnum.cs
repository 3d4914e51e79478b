/*
 * Five letter-case modes, numbered 0 to 4, each tagged with a French Description for display text.
 */
using System.ComponentModel;

namespace OBVATO.ValriRio.Fields
{
    public enum CaseOptionEnum: int
    {
        /// <summary>
        /// Because None is 0, any unset field of this type holds None.
        /// </summary>
        [Description( "Aucun" )]
        None = 0,
        [Description( "Majuscule au première lettre de chaque mot" )]
        Caps = 1,
        [Description( "Majuscule seulement à la première lettre" )]
        FirstCap = 2,
        [Description( "Tous Majuscule" )]
        Upper = 3,
        [Description( "Tous Minuscule" )]
        Lower = 4,
    }
}
