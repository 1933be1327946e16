using System.Reflection;
using System.Runtime.CompilerServices;

// The version the client sends at login and compares with the server's latest version
// (FileVersionInfo.FileVersion of PatrolClient.exe).
[assembly: AssemblyTitle("PatrolClient")]
[assembly: AssemblyVersion("2.2.300.1705")]
[assembly: AssemblyFileVersion("2.2.300.1705")]
[assembly: InternalsVisibleTo("PatrolTests")]
