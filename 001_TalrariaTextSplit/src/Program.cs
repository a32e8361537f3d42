/*
 * Copies lines from the input file (first argument) to the output file (last argument), starting
 * at the 1-based line in the second argument and running to end of file or to the line in the
 * third argument.
 */
using System.IO;
using System.Text;

namespace Talraria.TextSplit {
    class Program {
        static void Main(string[] args) {
            string inputFile = args[0];
            string outputFile = args[args.Length - 1];
            int beginline = int.Parse(args[1]) - 1;
            int i = 0;

            using (StreamReader sr = new StreamReader(inputFile, Encoding.Default))
            using (StreamWriter sw = new StreamWriter(outputFile, false)) {
                for (; i < beginline; i++) {
                    sr.ReadLine();
                }
                if (args.Length == 3) {
                    while (sr.Peek() > -1) {
                        sw.WriteLine(sr.ReadLine());
                    }
                } else {
                    int endline = int.Parse(args[2]);
                    for (string l = sr.ReadLine(); l != null && i < endline; i++) {
                        sw.WriteLine(l);
                        l = sr.ReadLine();
                    }
                }
            }
        }
    }
}
