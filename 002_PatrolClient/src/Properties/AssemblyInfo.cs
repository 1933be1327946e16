using System.Reflection;
using System.Runtime.CompilerServices;

// The version the client sends at login and compares with the server's latest version
// (FileVersionInfo.FileVersion of PatrolClient.exe).
[assembly: AssemblyTitle("PatrolClient")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("PatrolTests")]
