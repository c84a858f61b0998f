// Stand-in for the host platform: where the host keeps files it serves (e.g. exported ones): a folder
// under the program's base directory (the server's root, where the product's files place tempfilePath)
// and the same path as the URL the client downloads it from.
using System;
using System.IO;
using System.Linq;

namespace Kingdee.BOS.Util
{
    public static class PathUtils
    {
        /// <summary>The name without the characters a file name can't hold.</summary>
        public static string GetValidFileName(string name)
        {
            return new string(name.Where(c => !Path.GetInvalidFileNameChars().Contains(c)).ToArray());
        }

        /// <summary>The file's place on the server (its folder is made).</summary>
        public static string GetPhysicalPath(string folder, string name)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory + folder;
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        /// <summary>The folder's place on the server (made).</summary>
        public static string GetPhysicalPath(string folder)
        {
            return Path.GetDirectoryName(GetPhysicalPath(folder, "x"));
        }

        public static string GetServerPath(string folder, string name)
        {
            return folder + "/" + name;
        }
    }
}
