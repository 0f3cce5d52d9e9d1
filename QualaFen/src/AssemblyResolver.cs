/*
 * Resolves assembly loads the runtime could not satisfy by searching fixed locations under an
 * application folder. Initialize records that folder and fills two name-to-path maps from its
 * Modules and Libs subfolders. ResolveAssembly, shaped as an AppDomain resolve handler, reads
 * those maps and the folder, so Initialize must run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

public static class AssemblyResolver
{
    /// <summary>
    /// Maps a folder name to the DLL of the same name inside it. A module folder with a repeated
    /// name in a later category replaces the earlier path.
    /// </summary>
    private static readonly Dictionary<string, string> moduleAssemblies = new Dictionary<string, string>();
    private static readonly Dictionary<string, string> libraryFolders = new Dictionary<string, string>();
    private static string baseDirectory;
    
    public static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
    {
        var assemblyName = new AssemblyName(args.Name);
        var name = assemblyName.Name;
        // Any already loaded assembly with the same simple name is returned, whatever its version.
        var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(assembly => assembly.GetName().Name == name);
        if (loaded != null) return loaded;
        if (args.Name.StartsWith("CefSharp"))
        {
            name = args.Name.Split(new [] { ',' }, 2)[0] + ".dll";
            var cefPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, Environment.Is64BitProcess ? @"x64" : @"x86", name);
            if (File.Exists(cefPath)) return Assembly.LoadFrom(cefPath);
        }
        if (name.EndsWith("resources") || name.EndsWith("resources.dll")) return null; // Ignore satellite resources
        string versionedFolder;
        if (moduleAssemblies.TryGetValue(name, out var modulePath)) return Assembly.LoadFrom(modulePath);
        versionedFolder = string.Format("{0}_{1}", assemblyName.Name, assemblyName.Version);
        var libraryPath = Path.Combine(baseDirectory, "Libs", versionedFolder, assemblyName.Name + ".dll");
        if (assemblyName.Version == null && libraryFolders.TryGetValue(name, out var libraryFolder))
            libraryPath = Path.Combine(libraryFolder, assemblyName.Name + ".dll");
        if (File.Exists(libraryPath)) return Assembly.LoadFrom(libraryPath);
        return null;
    }

    public static void Initialize(string directory)
    {
        if (directory == null) directory = AppDomain.CurrentDomain.SetupInformation.ApplicationBase ?? "";
        baseDirectory = directory;
        ScanModules(Path.Combine(baseDirectory, "Modules", "Exchanges"));
        ScanModules(Path.Combine(baseDirectory, "Modules", "Orders"));
        ScanModules(Path.Combine(baseDirectory, "Modules", "Services"));
        // Requires the Libs folder to exist under the base directory.
        foreach (var folder in Directory.EnumerateDirectories(Path.Combine(baseDirectory, "Libs")))
        {
            var folderName = Path.GetFileName(folder);
            var libraryName = folderName.IndexOf('_') > 0
                ? folderName.Substring(0, folderName.IndexOf('_'))
                : folderName;
            libraryFolders[libraryName] = folder;
        }
    }

    private static void ScanModules(string modulesFolder)
    {
        if (!Directory.Exists(modulesFolder)) return;
        foreach (var folder in Directory.EnumerateDirectories(modulesFolder))
        {
            var info = new DirectoryInfo(folder);
            var assemblyPath = Path.Combine(folder, info.Name + ".dll");
            if (File.Exists(assemblyPath))
            {
                moduleAssemblies[info.Name] = assemblyPath;
            }
        }
    }
}
