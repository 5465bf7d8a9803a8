namespace evdeVo.Views
{
    public class BasicPage
    {
        public BasicPage()
        {

        }
    }
}
