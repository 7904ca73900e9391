using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnInstallUI;
using Xunit;

// Runs the installer in the test output folder, where the build puts CameraExap.zip and the uninstall tool's stand-in.
public class InstallerTests
{
    static readonly string CameraExap = Path.Combine(Path.GetDirectoryName(typeof(Installer).Assembly.Location), "CameraExap");

    // Mono's installutil calls OnAfterInstall itself after Install; this does the same.
    static void Install()
    {
        if (Directory.Exists(CameraExap))
            Directory.Delete(CameraExap, true);
        typeof(Installer).GetMethod("OnAfterInstall", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(new Installer(), new object[] { new Hashtable() });
    }

    [Fact]
    public void InstallExtractsCameraExap()
    {
        Install();
        Assert.True(File.Exists(Path.Combine(CameraExap, "readme.txt")));
    }

    [Theory]
    [InlineData("0", false)]
    [InlineData("2", true)]
    public void UninstallToolsExitCodeDecidesRemoval(string exitCode, bool kept)
    {
        Install();
        Environment.SetEnvironmentVariable("UNINSTALL_EXIT_CODE", exitCode);
        new Installer().Uninstall(new Hashtable());
        Assert.Equal(kept, Directory.Exists(CameraExap));
    }
}
