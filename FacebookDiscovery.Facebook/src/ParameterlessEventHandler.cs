/*
 * Declares a callback shape that takes no arguments and returns nothing.
 */
namespace FacebookDiscovery.Facebook
{
    public delegate void ParameterlessEventHandler();
}
