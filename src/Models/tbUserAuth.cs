/*
 * Holds the reply from the API's aut/User endpoint. Every string starts empty, so the default
 * instance that AuthenticateUser returns on failure has empty fields, not nulls.
 */
namespace evdeVo.Models
{
    public class tbUserAuth
    {
        public tbUserAuth()
        {
            usrToken = "";
            hreflang = "";
            english_message = "";
            spanish_message = "";
            result = "";
            codeResult = "";
        }


        public string usrToken { get; set; }
        public string hreflang { get; set; }
        public string english_message { get; set; }
        public string spanish_message { get; set; }
        public string result { get; set; }
        public string codeResult { get; set; }
    }
}
