/*
 * Holds the text, action name and URL of a stream action.
 */
namespace FacebookDiscovery.Facebook
{
    class StreamAction
    {
        public string text;
        public string action;
        public string action_url;
        public StreamAction()
        {
		
        }
    }
}
