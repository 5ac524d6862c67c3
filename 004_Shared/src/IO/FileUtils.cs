using System.Collections.Generic;
using System.IO;

namespace Shared.IO
{
    public class FileUtils
    {
        public static string readFile(string path)
        {
            return File.ReadAllText(path);
        }

        /// <summary>
        /// Replaces the file's text, creating the file when missing.
        /// </summary>
        public static void writeFile(string path, string text)
        {
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// The full paths of the files under folder, at any depth, that match one of the
        /// ';'-separated patterns (as "*.txt;MeldaLor.license").
        /// </summary>
        public static string[] recursiveFind(string folder, string patterns)
        {
            List<string> files = new List<string>();
            foreach (string pattern in patterns.Split(';'))
                files.AddRange(Directory.GetFiles(folder, pattern, SearchOption.AllDirectories));
            return files.ToArray();
        }
    }
}
