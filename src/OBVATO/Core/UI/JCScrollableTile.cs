/*
 * A tile type that adds nothing to JCTile's behaviour.
 */
using System.Windows;

namespace OBVATO.Core.UI
{
    public class JCScrollableTile : JCTile 
    {
    }
}
