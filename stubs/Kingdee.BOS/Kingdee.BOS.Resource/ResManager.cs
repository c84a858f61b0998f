// Stand-in for the host platform: the resource manager. The host would look a text up by its id
// in the user's language; this stand-in has no resource files and returns the text given.
namespace Kingdee.BOS.Resource
{
    public static class ResManager
    {
        public static string LoadKDString(string text)
        {
            return text;
        }

        public static string LoadKDString(string text, string resourceId)
        {
            return text;
        }

        public static string LoadKDString(string text, string resourceId, SubSystemType subSystem, params object[] args)
        {
            if (args == null || args.Length == 0 || text == null) return text;
            return string.Format(text, args);
        }

        /// <summary>The text (formatted with the args) in the named culture; no resource files: the text given.</summary>
        public static string LoadResFormat(string text, string resourceId, string cultureName, SubSystemType subSystem, params object[] args)
        {
            return LoadKDString(text, resourceId, subSystem, args);
        }
    }
}
