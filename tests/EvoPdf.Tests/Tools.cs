using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using EvoPdf;
using Xunit;

// what the tests share: running the command-line tools that look at a saved PDF
internal static class Tools
{
    // runs a tool and returns what it printed, standard output then standard error
    public static string Run(string tool, string arguments, out int exitCode)
    {
        ProcessStartInfo info = new ProcessStartInfo(tool, arguments);
        info.UseShellExecute = false;
        info.RedirectStandardOutput = true;
        info.RedirectStandardError = true;
        using (Process process = Process.Start(info))
        {
            // Standard error is read asynchronously while standard output is read in full. This
            // way neither pipe can fill up and block the tool.
            var error = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            exitCode = process.ExitCode;
            return output + error.Result;
        }
    }

    // the objects of the saved document, uncompressed by qpdf, after qpdf --check accepted it
    public static string[] Objects(Document document)
    {
        string path = Path.Combine(Path.GetTempPath(), "evopdf-" + Guid.NewGuid().ToString("N"));
        document.Save(path + ".pdf");
        try
        {
            int exitCode;
            string check = Run("qpdf", "--check \"" + path + ".pdf\"", out exitCode);
            Assert.True(exitCode == 0, check);
            // --qdf with object streams disabled writes every object uncompressed, each ending in
            // "endobj". The exit code is not checked here.
            Run("qpdf", "--qdf --object-streams=disable \"" + path + ".pdf\" \"" + path + ".qdf\"", out exitCode);
            string text = Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(path + ".qdf"));
            // The last element holds what follows the final object, such as the cross-reference
            // table and trailer.
            return Regex.Split(text, @"\nendobj\n");
        }
        finally
        {
            File.Delete(path + ".pdf");
            File.Delete(path + ".qdf");
        }
    }
}
