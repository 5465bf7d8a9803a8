/*
 * Holds the stored session credentials and language. Fields start empty, which is the form
 * GetUserID returns when no user is stored.
 */
namespace evdeVo.Models
{
    public class tbUserID
    {
        public tbUserID()
        {
            userName = "";
            passWord = "";
            language = "";
            hreflang = "";
        }
        public string userName { get; set; }
        public string passWord { get; set; }
        public string language { get; set; }
        public string hreflang { get; set; }
    }
}
