// Stand-in for the uninstall tool that Installer.cs runs with -u: it only exits with the code
// that the environment variable UNINSTALL_EXIT_CODE gives (0 when it is unset).
using System;

static class Program
{
    static int Main()
    {
        int.TryParse(Environment.GetEnvironmentVariable("UNINSTALL_EXIT_CODE"), out int code);
        return code;
    }
}
