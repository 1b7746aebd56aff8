// Stand-in for the parts of Microsoft.VisualBasic that the plug-in uses: Debian's Mono has no
// Microsoft.VisualBasic.dll, and NuGet serves none for .NET Framework.
using System;
using System.IO;
using System.Reflection;

namespace Microsoft.VisualBasic
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HideModuleNameAttribute : Attribute { }
}

namespace Microsoft.VisualBasic.ApplicationServices
{
    public class AssemblyInfo
    {
        readonly Assembly assembly;
        /// <summary>
        /// Null is not checked here, unlike the library, whose constructor throws
        /// ArgumentNullException.
        /// </summary>
        public AssemblyInfo(Assembly currentAssembly) { assembly = currentAssembly; }
        public string ProductName => assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? "";
        public string CompanyName => assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? "";
        public Version Version => assembly.GetName().Version;
        public string DirectoryPath => Path.GetDirectoryName(assembly.Location);
    }
}
