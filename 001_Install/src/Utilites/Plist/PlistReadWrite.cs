using Claunia.PropertyList;

namespace Install.Utilites.Plist
{
    /// <summary>
    /// Reads property lists through plist-cil.
    /// </summary>
    class PlistReadWrite
    {
        /// <summary>
        /// Parses the file (XML, binary or ASCII); a dictionary comes back as Dictionary&lt;string, object&gt;.
        /// </summary>
        public static object readPlist(string path)
        {
            return PropertyListParser.Parse(path).ToObject();
        }
    }
}
