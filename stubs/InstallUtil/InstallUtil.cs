// Stand-in for the .NET Framework's InstallUtil.exe. Mono's installutil refuses /name=value
// parameters and leaves the installers' Context unset, so an installer that reads its parameters
// cannot run under it. Usage: InstallUtil.exe [/u] [/name=value ...] assembly...
// Runs each [RunInstaller(true)] installer of the assemblies: Install then Commit (Rollback when
// Install fails), or Uninstall with /u; the parameters reach them through Context.Parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;

static class InstallUtil
{
    static int Main(string[] args)
    {
        var context = new InstallContext();
        var uninstall = false;
        var assemblies = new List<string>();
        foreach (var arg in args)
        {
            if (File.Exists(arg))
            {
                assemblies.Add(arg);
            }
            else if (arg == "/u" || arg == "-u" || arg == "/uninstall")
            {
                uninstall = true;
            }
            else
            {
                var parameter = arg.TrimStart('/', '-').Split(new[] { '=' }, 2);
                context.Parameters[parameter[0]] = parameter.Length > 1 ? parameter[1] : "true";
            }
        }

        if (assemblies.Count == 0)
        {
            Console.WriteLine("Usage: InstallUtil.exe [/u] [/name=value ...] assembly...");
            return 1;
        }

        foreach (var path in assemblies)
        {
            var assembly = Assembly.LoadFrom(path);
            context.Parameters["assemblypath"] = assembly.Location;
            var installerTypes = assembly.GetTypes().Where(t => typeof(Installer).IsAssignableFrom(t) &&
                t.GetCustomAttributes(typeof(RunInstallerAttribute), false).Cast<RunInstallerAttribute>().Any(a => a.RunInstaller));
            foreach (var type in installerTypes)
            {
                var installer = (Installer)Activator.CreateInstance(type);
                installer.Context = context;
                var state = new Hashtable();
                try
                {
                    if (uninstall)
                    {
                        installer.Uninstall(state);
                    }
                    else
                    {
                        installer.Install(state);
                        installer.Commit(state);
                    }
                    Console.WriteLine("{0} of {1} completed.", uninstall ? "Uninstall" : "Install", type.FullName);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("{0} of {1} failed: {2}", uninstall ? "Uninstall" : "Install", type.FullName, ex.Message);
                    if (!uninstall)
                    {
                        installer.Rollback(state);
                    }
                    return 1;
                }
            }
        }
        return 0;
    }
}
