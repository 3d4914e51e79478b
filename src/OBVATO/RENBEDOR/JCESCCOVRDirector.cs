/*
 * Plain holder for a director's name, position and address text.
 */
namespace OBVATO.RENBEDOR
{
    public class JCESCCOVRDirector
    {
        public string Name { get; set; }
        public string Position { get; set; }
        public string Address { get; set; }        
    }
}
