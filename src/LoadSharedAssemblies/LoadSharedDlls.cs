using System;
using System.IO;
using System.Reflection;

namespace LoadSharedAssemblies
{
    public static class LoadSharedDlls
    {
        /// <summary>
        /// Lets the domain find the shared assemblies that lie in the folder of the given assembly
        /// when its own probing fails.
        /// </summary>
        public static void Patch(AppDomain domain, Assembly assembly)
        {
            string folder = Path.GetDirectoryName(assembly.Location);
            domain.AssemblyResolve += (sender, args) =>
            {
                string path = Path.Combine(folder, new AssemblyName(args.Name).Name + ".dll");
                return File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };
        }
    }
}
