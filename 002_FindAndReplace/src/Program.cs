/*
 * Rewrites a UTF-8 text file in place, based on command-line arguments. With two arguments whose
 * first is #COPIER#, it doubles the file's content. With three arguments, the third is the file
 * and the first selects one of three actions: prepend (#DEBUT#), append (#FIN#), or, for any other
 * value, a case-insensitive regex replacement. The whole file is read and its reader closed before
 * the file is overwritten.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace FindAndReplace
{
    class Program
    {
        static void Main(string[] args)
        {
            // Length is checked first so args[0] is never read when no arguments are given.
            // ToUpper makes the keyword match in any case.
            if (args.Length == 2 && args[0].ToUpper() == "#COPIER#")
            {
                string fichier = args[1];

                if (File.Exists(fichier))
                {
                    try
                    {
                        string fileContent;
                        using (var sr = new StreamReader(fichier, System.Text.Encoding.UTF8))
                        {
                            fileContent = sr.ReadToEnd();
                        }
                        // Example: a file containing "ab" becomes "ab###ab".
                        fileContent = fileContent + "###" + fileContent;
                        // The false argument makes the writer truncate the file rather than append
                        // to it.
                        using (var sw = new StreamWriter(fichier, false, System.Text.Encoding.UTF8))
                        {
                            sw.Write(fileContent);
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Le processus a échoué: " + e.Message);
                    }
                }
                else
                {
                    Console.WriteLine("Fichier introuvable");
                    return;
                }
            }
            else if (args.Length == 3)
            {
                string fichier = args[2];

                if (File.Exists(fichier))
                {
                    try
                    {
                        string text;
                        using (var sr = new StreamReader(fichier, System.Text.Encoding.UTF8))
                        {
                            text = sr.ReadToEnd();
                        }

                        string resultat;
                        string ordre = args[0].ToUpper();
                        if (ordre == "#DEBUT#")
                        {
                            resultat = args[1] + text;
                        }
                        else if (ordre == "#FIN#")
                        {
                            resultat = text + args[1];
                        }
                        else
                        {
                            // An invalid pattern throws ArgumentException here, which the catch
                            // below reports before anything has been written.
                            Regex reg = new Regex(args[0], RegexOptions.IgnoreCase);
                            // Every match is replaced, and $1-style group references in args[1]
                            // are expanded. Example: pattern "a+" with "x" turns "Baaa" into "Bx".
                            resultat = reg.Replace(text, args[1]);
                        }

                        using (var sw = new StreamWriter(fichier, false, System.Text.Encoding.UTF8))
                        {
                            sw.Write(resultat);
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Le processus a échoué: " + e.Message);
                    }
                }
                else
                {
                    Console.WriteLine("Fichier introuvable");
                    return;
                }
            }
            else
            {
                // Also reached when there are two arguments but the first is not #COPIER#.
                Console.WriteLine("Nombre d'arguments incorrect");
            }
        }
    }
}
