/*
 * Writes HTML lines to a file and indents each one by how many tags are still open, counting tags
 * per line with regular expressions; WriteLineRaw bypasses both the trimming and the count.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace XSDDocumenter
{
    class HtmlStreamWriter : IDisposable
    {
        private StreamWriter _swOut;
        private int _indentLevel;

        public int SpacesPerIndent { get; set; } = 2;

        public HtmlStreamWriter(string outFile)
        {
            _swOut = new StreamWriter(outFile);
            _swOut.AutoFlush = true;
        }

        public void Dispose() => _swOut.Dispose();

        public void WriteLine(string value)
        {
            value = value.Trim();
            // A closing line prints one level out, then the level is restored so that the count
            // below applies the drop only once.
            if (value.StartsWith("</"))
            {
                _indentLevel--;
            }
            _swOut.WriteLine(Indent + value);
            if (value.StartsWith("</"))
            {
                _indentLevel++;
            }

            // Net change is openings minus self-closings minus closings: '<td>x</td>' gives
            // 1-0-1=0, '<div>' gives +1 and '</div>' gives -1.
            _indentLevel += Regex.Matches(value, "<[^/]").Count - Regex.Matches(value, "/>").Count -
                    Regex.Matches(value, "</").Count;
        }
        public void WriteLine(string format, params object[] arg)
        {
            string line = string.Format(format, arg);
            WriteLine(line);
        }
        public void WriteLineRaw(string value)
        {
            _swOut.WriteLine(value);
        }
        public void WriteLineRaw(string format, params object[] arg)
        {
            _swOut.WriteLine(format, arg);
        }

        private string Indent => TabsNotSpaces ? new string('\t', _indentLevel) : new string(' ', (_indentLevel * SpacesPerIndent));
        public bool TabsNotSpaces { get; set; }
    }
}
