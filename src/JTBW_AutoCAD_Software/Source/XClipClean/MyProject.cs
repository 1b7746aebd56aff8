using Microsoft.VisualBasic;
using Microsoft.VisualBasic.ApplicationServices;

namespace BellaVio.My
{
    /// <summary>
    /// The VB "My" project of the plug-in: My.Application.Info describes the plug-in's own assembly.
    /// </summary>
    [HideModuleName]
    internal static class MyProject
    {
        internal static class Application
        {
            internal static readonly AssemblyInfo Info = new AssemblyInfo(typeof(MyProject).Assembly);
        }
    }
}
