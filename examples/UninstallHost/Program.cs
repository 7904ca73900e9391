// Example of the installer host's uninstall step (Mono's installutil /u never calls Installer.Uninstall):
// loads the assembly named on the command line and uninstalls each [RunInstaller(true)] installer in it.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;

static class Program
{
    static int Main(string[] args)
    {
        foreach (Type type in Assembly.LoadFrom(args[0]).GetTypes())
        {
            if (type.GetCustomAttribute<RunInstallerAttribute>()?.RunInstaller != true)
                continue;
            try
            {
                ((Installer)Activator.CreateInstance(type)).Uninstall(new Hashtable());
                Console.WriteLine(type.FullName + ": Uninstall returned");
            }
            catch (InstallException e)
            {
                Console.WriteLine(type.FullName + ": " + e.Message);
                return 1;
            }
        }
        return 0;
    }
}
