using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("QualaFen")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Dalvifen AB")]
[assembly: AssemblyProduct("QualaFen")]
[assembly: AssemblyCopyright("Copyright © Dalvifen AB 2025")]
[assembly: AssemblyTrademark("")]
[assembly: ComVisible(false)]

[assembly: AssemblyVersion("2026.12.1.0")]
[assembly: AssemblyFileVersion("2026.12.1.0")]
