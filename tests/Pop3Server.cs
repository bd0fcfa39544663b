/*
 * Runs a Dovecot POP3 server of the tests' own as a child process, on a free loopback port, with
 * its configuration, passwd file and maildirs under the test directory. The constructor wipes the
 * directory, writes the config and an empty passwd file, starts the server and waits until its
 * port accepts connections. AddUser and Deliver then write the passwd lines and maildir files that
 * the server reads, and Count lets tests see how many mails remain after POP3 deletes. Dispose
 * kills the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace com.ZensaRo.MailCheckIt.Tests
{
	/// <summary>A Dovecot POP3 server of the tests' own on 127.0.0.1 (tests/dovecot.conf).</summary>
	internal class Pop3Server : IDisposable
	{
		/// <summary>
		/// Removed and rebuilt by every constructor, so no mail or user is left over from an
		/// earlier server.
		/// </summary>
		internal readonly string Dir = Path.GetFullPath(TestEnv.Dir + "dovecot");
		internal readonly int Port;
		Process process;
		/// <summary>
		/// Increases with each delivery, so every mail file name is unique.
		/// </summary>
		int mailNo = 0;

		internal Pop3Server()
		{
			if (Directory.Exists(Dir)) Directory.Delete(Dir, true);
			Directory.CreateDirectory(Dir + "/mail");
			// Binding to port 0 lets the system pick a free port; the listener is stopped again so
			// that Dovecot can take the port.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			Port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			// The template's @DIR@ and @PORT@ placeholders are filled in for this instance.
			string conf = File.ReadAllText(TestEnv.Dir + "../dovecot.conf").Replace("@DIR@", Dir).Replace("@PORT@", Port.ToString());
			File.WriteAllText(Dir + "/dovecot.conf", conf);
			File.WriteAllText(Dir + "/passwd", "");
			// -F keeps Dovecot in the foreground, so the started process is the server itself and
			// Kill stops it.
			process = Process.Start(new ProcessStartInfo("dovecot", "-F -c " + Dir + "/dovecot.conf") { UseShellExecute = false });
			// Polls up to 100 times at 100 ms, about ten seconds; the first connection that
			// succeeds means the server is listening.
			for (int i = 0; i < 100; i++) {
				try { new TcpClient("127.0.0.1", Port).Close(); return; } catch (SocketException) { Thread.Sleep(100); }
			}
			// The server's own log is included so that a failed start shows its cause.
			throw new Exception("dovecot did not start: " + File.ReadAllText(Dir + "/dovecot.log"));
		}

		internal Account AddUser(string name, string user, string password, bool apop)
		{
			// One passwd line per user with a plain-scheme password; the maildir gets the new, cur
			// and tmp folders Dovecot expects.
			File.AppendAllText(Dir + "/passwd", user + ":{PLAIN}" + password + "\n");
			foreach (string d in new string[] { "new", "cur", "tmp" }) Directory.CreateDirectory(Dir + "/mail/" + user + "/" + d);
			Chown();
			Account a = new Account();
			a.IsUse = true;
			a.DisplayName = name;
			a.ServerName = "127.0.0.1";
			// Account keeps the port as text.
			a.Port = Port.ToString();
			a.IsAPOP = apop;
			a.User = user;
			a.Password = password;
			return a;
		}

		/// <summary>Puts a mail (lines joined with CRLF) in the user's maildir.</summary>
		internal void Deliver(string user, params string[] lines)
		{
			mailNo++;
			// A unique name in the user's new folder, so the mail appears unread on the next
			// login.
			string path = Dir + "/mail/" + user + "/new/" + (1000000 + mailNo) + ".M" + mailNo + ".test";
			File.WriteAllBytes(path, Encoding.ASCII.GetBytes(string.Join("\r\n", lines) + "\r\n"));
			Chown();
		}

		internal int Count(string user)
		{
			// Mails moved from new to cur still count; only a committed POP3 delete lowers the
			// total.
			return Directory.GetFiles(Dir + "/mail/" + user + "/new").Length + Directory.GetFiles(Dir + "/mail/" + user + "/cur").Length;
		}

		void Chown()
		{
			// Hands the whole mail tree to mail:mail after every change and waits, so ownership is
			// set before the server next reads it.
			Process.Start(new ProcessStartInfo("chown", "-R mail:mail " + Dir + "/mail") { UseShellExecute = false }).WaitForExit();
		}

		public void Dispose()
		{
			// Errors are swallowed so that a process that has already exited cannot fail a test's
			// cleanup.
			try { process.Kill(); process.WaitForExit(5000); } catch (Exception) {}
		}
	}
}
