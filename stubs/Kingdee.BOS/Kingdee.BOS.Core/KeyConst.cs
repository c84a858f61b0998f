// Stand-in for the host platform: names the host's folders are known by.
namespace Kingdee.BOS.Core
{
    public static class KeyConst
    {
        /// <summary>The folder of temporary files (exports to download).</summary>
        public const string TEMPFILEPATH = "TempFile";
        /// <summary>The custom property of a field editor saying the field must be filled.</summary>
        public const string MUSTINPUT = "mustinput";
    }
}
