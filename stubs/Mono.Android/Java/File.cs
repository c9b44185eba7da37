// Stand-in for Java.IO.File (Mono.Android, not served here): a path on the phone.
namespace Java.IO
{
    public class File
    {
        /// <summary>
        /// GetFullPath also removes "." and ".." parts, which Java's getAbsolutePath keeps and only
        /// getCanonicalPath removes.
        /// </summary>
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public string AbsolutePath { get; }
    }
}
