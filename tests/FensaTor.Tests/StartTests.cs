using System.Diagnostics;
using Xunit;

namespace FensaTor.Tests;

public class StartTests
{
    // Runs the program as the README starts it, with the stand-in window fed on standard input.
    internal static (int Exit, string Output) RunProgram(string input, string appData, string libraryRoot = null)
    {
        var psi = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "FensaTor.Desktop.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        psi.Environment["FENSATOR_APPDATA"] = appData;
        if (libraryRoot != null) psi.Environment["FENSATOR_LIBRARY_ROOT"] = libraryRoot;
        using var p = Process.Start(psi)!;
        var stderr = p.StandardError.ReadToEndAsync();
        p.StandardInput.Write(input);
        p.StandardInput.Close();
        var output = p.StandardOutput.ReadToEnd();
        Assert.True(p.WaitForExit(120_000), "the program did not end when its window closed");
        return (p.ExitCode, output + stderr.Result);
    }

    [Fact]
    public void Program_serves_the_page_to_its_window_and_ends_when_the_window_closes()
    {
        var appData = Directory.CreateTempSubdirectory().FullName;
        var (exit, output) = RunProgram("", appData);
        Assert.Matches(@"window: loaded http://127\.0\.0\.1:80\d\d -> 200", output);
        Assert.Contains("window: closed", output);
        Assert.Equal(0, exit);
    }
}
