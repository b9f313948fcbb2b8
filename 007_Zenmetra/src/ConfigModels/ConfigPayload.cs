/*
 * Holds a title, reached only through get and set methods, and a content property;
 * ConfigDownloader builds it from JSON.
 */
namespace ConfigModels
{
    internal class ConfigPayload
    {
        private string title;

        internal string GetTitle()
        {
            return title;
        }

        internal void SetTitle(string value)
        {
            title = value;
        }

        internal string content { get; set; }
    }
}
