/*
 * Edits a text file at a fixed path using marker strings. Each edit reads the whole file, changes
 * the string in memory and rewrites the file; if the marker is absent, it logs an error and leaves
 * the file untouched.
 */
using UnityEngine;
using System.IO;

namespace UnityEditor.XCodeEditor
{
    public class XClass : System.IDisposable
    {
        private string filePath;
        public XClass(string fPath)
        {
            filePath = fPath;
            if (!File.Exists(filePath))
            {
                Debug.LogError(filePath + "路径下文件不存在");
                return;
            }
        }

        public void WriteBelow(string below, string text)
        {
            StreamReader streamReader = new StreamReader(filePath);
            string text2 = streamReader.ReadToEnd();
            streamReader.Close();
            int num = text2.IndexOf(below);
            if (num == -1)
            {
                Debug.LogError(filePath + "中没有找到标致" + below);
                return;
            }
            // This search looks back from the character just after the marker. In "a\nMARK\nb" it
            // finds the newline after MARK, so the text goes below that line; when the marker sits
            // mid-line, it finds the line's preceding newline, so the text goes above it.
            int startIndex = text2.LastIndexOf("\n", num + below.Length);
            text2 = text2.Substring(0, startIndex) + "\n" + text + "\n" + text2.Substring(startIndex);
            StreamWriter streamWriter = new StreamWriter(filePath);
            streamWriter.Write(text2);
            streamWriter.Close();
        }

        public void Replace(string below, string newText)
        {
            StreamReader streamReader = new StreamReader(filePath);
            string text = streamReader.ReadToEnd();
            streamReader.Close();
            int num = text.IndexOf(below);
            if (num == -1)
            {
                Debug.LogError(filePath + "中没有找到标致" + below);
                return;
            }
            // Substitutes every occurrence, not only the first one found above.
            text = text.Replace(below, newText);

            StreamWriter streamWriter = new StreamWriter(filePath);

            streamWriter.Write(text);
            streamWriter.Close();
        }

        /// <summary>
        /// Nothing is held open between calls, since each method closes its own reader and writer.
        /// </summary>
        public void Dispose()
        {
        }

    }
}
