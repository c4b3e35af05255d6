// Stand-in for the maker's LangStrResource assembly (translated UI strings), which no registry serves:
// every lookup answers the default text it is given; there are no translations.
namespace LangStrResource
{
    public static class ModeBase
    {
        public static string GetLangStrEx(string defaultText, string key)
        {
            return defaultText;
        }

        public static string GetResource(string key, string defaultText)
        {
            return defaultText;
        }
    }
}
