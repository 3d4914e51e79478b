/*
 * A matter and user login pair, with their number and name and a Restricted flag.
 */
namespace AlvoBex.Client
{
    public class SynchroMatterAccessViewModel
    {
        public int MatterId { get; set; }
        public string MatterNumber { get; set; }
        public int UserLoginId { get; set; }
        public string UserName { get; set; }
        public bool Restricted { get; set; }
    }
}
