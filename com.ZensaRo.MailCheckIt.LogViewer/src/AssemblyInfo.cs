using System.Reflection;

[assembly: AssemblyTitle("LogViewer")]
[assembly: AssemblyProduct("LogViewer")]
[assembly: AssemblyVersion("1.0.0.0")]
