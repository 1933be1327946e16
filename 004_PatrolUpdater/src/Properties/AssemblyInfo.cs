using System.Reflection;

// The updater's version, the same as the client's it ships with. The version it compares with
// the server's is the client's (FileVersionInfo.FileVersion of PatrolClient.exe, AutoUpdater.GetClientVersion).
[assembly: AssemblyTitle("PatrolUpdater")]
[assembly: AssemblyVersion("2.2.300.1705")]
[assembly: AssemblyFileVersion("2.2.300.1705")]
