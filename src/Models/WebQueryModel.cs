/*
 * Carries a path to append to the web site root, and a flag saying whether to use it.
 */
namespace evdeVo.Models
{
    public class WebQueryModel
    {
        public bool status { get; set; }
        public string url { get; set; }
        public WebQueryModel()
        {
            status = false;
            url = "";
        }
    }
}
