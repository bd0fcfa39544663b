using System;
using System.Collections;
using System.IO;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace com.ZensaRo.MailCheckIt.Tests
{
	/// <summary>Helpers of the mail check tests: accounts, filters, settings and the running MainForm.</summary>
	internal static partial class TestEnv
	{
		/// <summary>A filter as FilterInputDialog fills it in.</summary>
		internal static MailFilter Rule(string header, string value, int condition, bool caseFree, bool regex, bool absent)
		{
			MailFilter f = new MailFilter();
			f.IsUse = true;
			f.HeaderName = header;
			f.HeaderValue = value;
			f.Condition = condition;
			f.IsEquation = caseFree;
			f.IsRegex = regex;
			f.IsNotContainName = absent;
			return f;
		}

		/// <summary>A group of conditions A, B and C as FilterSettingDialog builds it (B and C unused when not given).</summary>
		internal static MailFilterGroup Group(string name, int combination, params MailFilter[] filters)
		{
			MailFilterGroup g = new MailFilterGroup();
			g.GroupName = name;
			g.IsUse = true;
			g.Combination = combination;
			g.FilterList.AddRange(filters);
			while (g.FilterList.Count < 3) g.FilterList.Add(new MailFilter());
			return g;
		}

		/// <summary>Saves accounts and their filters through AccountManager, as the settings dialog does.</summary>
		internal static void SaveAccounts(Account[] accounts, MailFilterManager[] filters)
		{
			AccountManager m = new AccountManager();
			m.DoAccountListWrite(new ArrayList(accounts));
			m.DoMailFilterManagerListWrite(new ArrayList(filters));
		}

		/// <summary>Changes keys of MailCheckIt_Setting.resources ("key=value").</summary>
		internal static void Settings(params string[] pairs)
		{
			Hashtable h = new Hashtable();
			ResourceReader r = new ResourceReader(Dir + "MailCheckIt_Setting.resources");
			foreach (DictionaryEntry e in r) h[e.Key] = e.Value;
			r.Close();
			foreach (string p in pairs) h[p.Substring(0, p.IndexOf('='))] = p.Substring(p.IndexOf('=') + 1);
			ResourceWriter w = new ResourceWriter(Dir + "MailCheckIt_Setting.resources");
			foreach (DictionaryEntry e in h) w.AddResource((string)e.Key, (string)e.Value);
			w.Close();
		}

		/// <summary>Starts MainForm as Main does; returns the texts of the boxes its start opened.</summary>
		internal static string Start(out MainForm form)
		{
			MainForm f = new MainForm();
			MainForm.MainOwnerForm = f;
			form = f;
			// Guard: should the boxes repeat without end, the accounts are taken away after four.
			ArrayList seen = new ArrayList();
			System.Windows.Forms.Timer guard = new System.Windows.Forms.Timer();
			guard.Interval = 20;
			guard.Tick += delegate {
				foreach (Form b in Application.OpenForms) if (b.GetType().Name == "MessageBoxForm" && !seen.Contains(b)) seen.Add(b);
				if (seen.Count > 4 && Directory.Exists(Dir + "ACCOUNT")) Directory.Delete(Dir + "ACCOUNT", true);
			};
			guard.Start();
			try { return AnswerBoxes(DialogResult.OK, delegate { f.Show(); }); } finally { guard.Dispose(); }
		}

		/// <summary>Ends MainForm through its exit item (the popup is hidden first).</summary>
		internal static void Exit(MainForm form)
		{
			Form popup = (Form)Get(form, "notifyDialog");
			popup.Hide();
			Click(form, "exitMenuItem");
		}

		/// <summary>Puts a mail of raw bytes in the user's maildir (CRLF line ends).</summary>
		internal static void DeliverBytes(Pop3Server server, string user, byte[] mail)
		{
			server.Deliver(user, "x");
			string[] files = Directory.GetFiles(server.Dir + "/mail/" + user + "/new");
			Array.Sort(files);
			File.WriteAllBytes(files[files.Length - 1], mail);
		}

		/// <summary>The delete log POP3Manager writes today.</summary>
		internal static string TodaysLogPath { get { return Dir + "LOGS/delete_" + DateTime.Today.ToString("yyyyMMdd") + ".log"; } }

		internal static string TodaysLog()
		{
			return File.Exists(TodaysLogPath) ? File.ReadAllText(TodaysLogPath, Encoding.Default) : "";
		}

		/// <summary>A header value as an ISO-2022-JP encoded word.</summary>
		internal static string Jis(string s) { return "=?ISO-2022-JP?B?" + Convert.ToBase64String(Encoding.GetEncoding("iso-2022-jp").GetBytes(s)) + "?="; }

		/// <summary>Runs the message loop until done() or the seconds pass.</summary>
		internal static bool WaitFor(double seconds, Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!done() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(20); }
			return done();
		}

		internal static string CommandLine(System.Diagnostics.Process p)
		{
			try { return File.ReadAllText("/proc/" + p.Id + "/cmdline"); } catch (Exception) { return ""; }
		}
	}
}
