namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// Base of a whole filing sent to the registry service (articles of incorporation, initial
    /// return), as opposed to one of its parts.
    /// </summary>
    public class JCESCIncorporationObject : JCESCObject
    {
    }
}
