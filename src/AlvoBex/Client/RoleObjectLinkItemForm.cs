/*
 * Pairs a link id with a role id; ClassificationItemForm holds an array of these.
 */
namespace AlvoBex.Client
{
    public class RoleObjectLinkItemForm
    {
        public int Id { get; set; }
        public int RoleId { get; set; }
    }
}
