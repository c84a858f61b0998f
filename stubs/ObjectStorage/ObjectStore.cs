// Stand-in for the cloud object storage (a bucket of objects by key) the exchange keeps its
// transfer files in: each object is a file under the folder appSetting "ObjectStoragePath" names
// (default: ixbeno-objectstorage in the temp folder); a key's '/' are sub-folders.
using System;
using System.Configuration;
using System.IO;

namespace ObjectStorage
{
    public class ObjectStore
    {
        public ObjectStore()
            : this(ConfigurationManager.AppSettings["ObjectStoragePath"])
        {
        }

        public ObjectStore(string root)
        {
            Root = string.IsNullOrWhiteSpace(root) ? Path.Combine(Path.GetTempPath(), "ixbeno-objectstorage") : root;
        }

        public string Root { get; private set; }

        public void Put(string key, Stream content)
        {
            string file = PathOf(key);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (FileStream f = File.Create(file)) content.CopyTo(f);
        }

        /// <summary>The object's content; a missing key throws FileNotFoundException.</summary>
        public Stream Get(string key)
        {
            string file = PathOf(key);
            if (!File.Exists(file)) throw new FileNotFoundException("no object " + key, key);
            return File.OpenRead(file);
        }

        public void Delete(string key)
        {
            string file = PathOf(key);
            if (File.Exists(file)) File.Delete(file);
        }

        private string PathOf(string key)
        {
            if (string.IsNullOrWhiteSpace(key) || key.Contains("..")) throw new ArgumentException("bad object key: " + key, "key");
            return Path.Combine(Root, key.Replace('/', Path.DirectorySeparatorChar));
        }
    }
}
