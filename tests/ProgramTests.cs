/*
 * Tests three console programs end to end. Each test launches a built assembly through dotnet in a
 * fresh temporary folder that holds one input file. It then checks both the printed output and the
 * file's resulting contents. The cases cover copying a line range to a second file, whole-file and
 * per-line regex rewriting driven by marker arguments, byte order mark handling, and the messages
 * printed on bad input.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class ProgramTests
{
    /// <summary>
    /// The expected invalid-pattern text comes from the runtime's own exception for "(", so the
    /// assertions match whatever message the installed runtime produces.
    /// </summary>
    private static readonly string InvalidPattern = Assert.ThrowsAny<ArgumentException>(() => new Regex("(")).Message;

    // Starts the built program as its own process in a fresh folder holding FILE, and returns what it printed.
    private static string Run(string program, string content, out string file, params string[] args)
    {
        // A new unique folder per run keeps "file.txt" and "out.txt" from colliding between tests.
        var folder = Directory.CreateTempSubdirectory().FullName;
        file = Path.Combine(folder, "file.txt");
        File.WriteAllText(file, content);
        // Only standard output is redirected, so anything written to standard error is not in the
        // returned text.
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, program + ".dll"));
        foreach (var arg in args) start.ArgumentList.Add(arg);
        using var process = Process.Start(start);
        // Reading all output before waiting for exit keeps a full output pipe from blocking the
        // child process.
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    /// <summary>
    /// Each line gets a trailing "\n", so Lines("a", "b") gives "a\nb\n".
    /// </summary>
    private static string Lines(params string[] lines) => string.Concat(lines.Select(l => l + "\n"));

    [Theory]
    [InlineData(5, 8, "5", "8")]
    [InlineData(8, 10, "8")]
    public void TextSplitCopiesTheRange(int first, int last, params string[] range)
    {
        string Numbered(int from, int count) => Lines(Enumerable.Range(from, count).Select(n => "line " + n).ToArray());
        Run("TalrariaTextSplit", Numbered(1, 10), out var file, range.Prepend("file.txt").Append("out.txt").ToArray());
        Assert.Equal(Numbered(first, last - first + 1), File.ReadAllText(Path.Combine(Path.GetDirectoryName(file), "out.txt")));
    }

    [Theory]
    [InlineData("abc", "abc###abc", "#COPIER#")]
    [InlineData("abc", ">abc", "#DEBUT#", ">")]
    [InlineData("abc", "abc<", "#fin#", "<")]
    [InlineData("Hello", "Hell[o]", "(O)", "[$1]")]
    public void FindAndReplaceRewritesTheWholeFile(string content, string expected, params string[] args)
    {
        Assert.Equal("", Run("FindAndReplace", content, out var file, args.Append("file.txt").ToArray()));
        // The rewritten file must begin with a UTF-8 byte order mark even though the input had
        // none.
        Assert.Equal("\uFEFF" + expected, Encoding.UTF8.GetString(File.ReadAllBytes(file)));
    }

    [Theory]
    [InlineData("Fichier introuvable", "#DEBUT#", ">", "missing.txt")]
    [InlineData("Nombre d'arguments incorrect", "#DEBUT#", "file.txt")]
    [InlineData(null, "(", "x", "file.txt")]
    public void FindAndReplacePrintsItsErrorsAndLeavesTheFile(string message, params string[] args)
    {
        var output = Run("FindAndReplace", "abc", out var file, args);
        // A null message selects the invalid-pattern case, whose expected line is the fixed prefix
        // plus the runtime's regex message.
        Assert.Equal((message ?? "Le processus a échoué: " + InvalidPattern) + Environment.NewLine, output);
        Assert.Equal("abc", File.ReadAllText(file));
    }

    [Theory]
    [InlineData("abc###abc|Def###Def", "#COPIER#")]
    [InlineData("- abc|- Def", "#DEBUT#", "- ")]
    [InlineData("abc;|Def;", "#FIN#", ";")]
    [InlineData("ac|Def", "#RIEN#", "B")]
    [InlineData("abc|[e]f", "d(E)", "[$1]")]
    public void RemplaceRewritesEachLine(string expected, params string[] args)
    {
        Assert.Equal("", Run("Remplace", "abc\nDef\n", out var file, args.Append("file.txt").ToArray()));
        // "|" separates expected lines, so "abc;|Def;" becomes "abc;\nDef;\n".
        Assert.Equal(Lines(expected.Split('|')), File.ReadAllText(file));
    }

    [Fact]
    public void RemplaceWritesTheFileBackInTheEncodingOfItsByteOrderMark()
    {
        // The leading U+FEFF is written as UTF-8 bytes, so the input file starts with a UTF-8
        // mark.
        Run("Remplace", "\uFEFFé\n", out var file, "#FIN#", ";", "file.txt");
        Assert.Equal("\uFEFFé;\n", Encoding.UTF8.GetString(File.ReadAllBytes(file)));
    }

    [Fact]
    public void RemplacePrintsAnInvalidPatternAndLeavesTheFile()
    {
        Assert.Equal(InvalidPattern + Environment.NewLine, Run("Remplace", "abc\n", out var file, "(", "x", "file.txt"));
        Assert.Equal("abc\n", File.ReadAllText(file));
    }
}
