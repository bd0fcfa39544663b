using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("Mail Check It!")]
[assembly: AssemblyProduct("Mail Check It!")]
[assembly: AssemblyVersion("1.0.0.0")]
// LogViewer uses ProcessDialog, ListViewColumComparer, MailDecodeManager and AboutDialog.
[assembly: InternalsVisibleTo("LogViewer")]
[assembly: InternalsVisibleTo("MailCheckIt.Tests")]
