/*
 * Plain holder for a player's name and uid string, with no behaviour.
 */
namespace infrunner
{
    public class playerdata
    {
        public string username { get; set; }
        public string uid { get; set; }

        public playerdata()
        {
        }
    }
}
