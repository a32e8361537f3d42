/*
 * Rewrites a text file in place, with the edit chosen by the first argument: #COPIER# doubles each
 * line, #DEBUT# and #FIN# put args[1] before or after each line, #RIEN# deletes matches of the
 * regex args[1], and any other value is a regex whose matches become args[1]. Main opens the file,
 * picks an encoding from its first bytes, rewinds and dispatches. Each mode reads the shared
 * stream, builds its result in the shared builder, then calls write to overwrite the file. Any
 * failure only prints its message.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Remplace
{
    internal class Program
    {
        private static string _text;
        /// <summary>
        /// Shared by every mode; Main runs a single mode per run, so the builder starts empty.
        /// </summary>
        private static readonly StringBuilder _builder = new StringBuilder();
        private static string _filename;
        private static Encoding _encoding;
        private static FileStream _stream;

        private static void Main(string[] args)
        {
            try
            {
                // Only #COPIER# takes the file from args[1]; the other modes use args[2] because
                // args[1] holds their text, pattern or replacement. Missing arguments throw and
                // end in the catch.
                _filename = args[0].ToUpper() == "#COPIER#" ? args[1] : args[2];
                _stream = new FileStream(_filename, FileMode.Open, FileAccess.Read, FileShare.Read);

                var bom = new byte[4];
                _stream.Read(bom, 0, bom.Length);

                if (
                    // EF BB BF UTF-8 
                    bom[0] == 239 && bom[1] == 187 
                    // FF FE UTF-16, little endian 
                    || bom[0] == 255 && bom[1] == 254 
                    // 00 00 FE FF UTF-32, big endian 
                    || bom[0] == 0 && bom[1] == 0 && bom[2] == 254 && bom[3] == 255)
                {
                    // Started with a BOM: the file is read and written back in that encoding;
                    // FF FE 00 00 is UTF-32, little endian.
                    _encoding = bom[0] == 239 ? Encoding.UTF8 : bom[0] == 0 ? new UTF32Encoding(true, true)
                        : bom[2] == 0 && bom[3] == 0 ? Encoding.UTF32 : Encoding.Unicode;
                }
                else
                {
                    // Something else.
                    _encoding = Encoding.Default;
                }

                // Rewinds so the reader starts at the BOM; StreamReader recognises it and skips it
                // instead of passing it into the text.
                _stream.Seek(0, SeekOrigin.Begin);
                switch (args[0].ToUpper())
                {
                    case "#COPIER#":
                        copier(args);
                        break;
                    case "#DEBUT#":
                        debut(args);
                        break;

                    case "#FIN#":
                        fin(args);
                        break;

                    default:
                        remplace(args);
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private static void write(string content)
        {
            // Passing false truncates the file; the content goes out in the encoding found for the
            // input, or Encoding.Default when no BOM matched.
            using (var s = new StreamWriter(_filename, false, _encoding))
            {
                s.Write(content);
            }
        }

        private static void remplace(string[] args)
        {
            using (var r = new StreamReader(_stream, _encoding))
            {
                _text = r.ReadToEnd();
                if (args[0].ToUpper() == "#RIEN#")
                {
                    // Here args[1] is the pattern and each match is deleted.
                    var regex = new Regex(args[1], RegexOptions.IgnoreCase);
                    _builder.Append(regex.Replace(_text, string.Empty));
                }
                else
                {
                    // Replacement text may use substitutions: pattern a(b) with x$1 turns "AB"
                    // into "xB", since case is ignored.
                    var regex = new Regex(args[0], RegexOptions.IgnoreCase);
                    _builder.Append(regex.Replace(_text, args[1]));
                }
            }
            // Runs after the using block disposes the reader and its stream; that read handle
            // shares only Read, so opening the writer before then would fail.
            write(_builder.ToString());
        }

        private static void fin(string[] args)
        {
            using (var r = new StreamReader(_stream, _encoding))
            {
                // AppendLine ends each line with Environment.NewLine, so original line endings are
                // replaced and a final newline is always added.
                while ((_text = r.ReadLine()) != null)
                    _builder.AppendLine(string.Format("{0}{1}", _text, args[1]));
            }
            write(_builder.ToString());
        }

        private static void debut(string[] args)
        {
            using (var r = new StreamReader(_stream, _encoding))
            {
                while ((_text = r.ReadLine()) != null)
                    _builder.AppendLine(string.Format("{0}{1}", args[1], _text));
            }
            write(_builder.ToString());
        }

        private static void copier(string[] args)
        {
            using (var r = new StreamReader(_stream, _encoding))
            {
                while ((_text = r.ReadLine()) != null)
                {
                    // Each line becomes itself, ###, then itself again: "ab" gives "ab###ab".
                    _builder.AppendLine(string.Format("{0}###{0}", _text));
                }
            }
            write(_builder.ToString());
        }
    }
}
