/*
 * Carries one message between the web page and the page handlers. Every field starts as an empty
 * string, and Newtonsoft JSON converts it in both directions.
 */
namespace PriroNia.ViewModel
{
    public class InteractionProtocolInUI
    {
        public string page = string.Empty;
        public string name = string.Empty;
        public string type = string.Empty;
        public string id = string.Empty;
        public string evt = string.Empty;
        public string callback = string.Empty;
        public string value = string.Empty;
        public string status = string.Empty;
        public string token = string.Empty;
    }

}
