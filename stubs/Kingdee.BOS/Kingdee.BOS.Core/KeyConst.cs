// Stand-in for the host platform: names the host's folders are known by.
namespace Kingdee.BOS.Core
{
    public static class KeyConst
    {
        /// <summary>The folder of temporary files (exports to download), as the product's files name it.</summary>
        public const string TEMPFILEPATH = "tempfilePath";
        /// <summary>The custom property of a field editor saying the field must be filled.</summary>
        public const string MUSTINPUT = "mustinput";
    }
}
