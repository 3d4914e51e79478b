/*
 * Holds an account lookup request; IsValid passes only when both ApplicationId and UserName are
 * non-blank.
 */
namespace OBVATO.WebAPI.Core
{
    public class GetAccountInfo
    {
        public string ApplicationId { get; set; }
        public string UserName { get; set; }

        public bool IsValid()
        {
            if(string.IsNullOrWhiteSpace(ApplicationId))
                return false;

            if(string.IsNullOrWhiteSpace(UserName))
                return false;

            return true;
        }
    }
}
