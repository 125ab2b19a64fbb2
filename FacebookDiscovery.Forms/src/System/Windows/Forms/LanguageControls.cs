/*
 * Holds the shared category name "Lang" as a compile-time constant.
 */
namespace System.Windows.Forms
{
    static class LanguageControls
    {
        public const string Category = "Lang";
    }
}
