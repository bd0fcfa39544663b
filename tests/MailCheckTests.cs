using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using NUnit.Framework;

namespace com.ZensaRo.MailCheckIt.Tests
{
	/// <summary>The mail check jobs of the tray program against Dovecot, driven through MainForm and its popup.</summary>
	[TestFixture]
	public class MailCheckTests
	{
		[SetUp]
		public void SetUp() { TestEnv.Fresh(); }

		static string Jis(string s) { return "=?ISO-2022-JP?B?" + Convert.ToBase64String(Encoding.GetEncoding("iso-2022-jp").GetBytes(s)) + "?="; }

		static ArrayList Column(NotifyDialog popup, int column)
		{
			ArrayList l = new ArrayList();
			foreach (ListViewItem i in popup.mailListView.Items) l.Add(i.SubItems[column].Text);
			return l;
		}

		static ListViewItem Select(NotifyDialog popup, string subject)
		{
			ListViewItem found = null;
			foreach (ListViewItem i in popup.mailListView.Items) {
				i.Selected = i.SubItems[4].Text == subject;
				if (i.Selected) found = i;
			}
			return found;
		}

		static int ClosedPort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		[Test]
		public void CheckAtLaunchNotifiesDeletesLogsAndReportsFailedAccounts()
		{
			using (Pop3Server server = new Pop3Server()) {
				Account apop = server.AddUser("apop", "bob", "secret2", true);
				apop.IsSoundPlay = true;
				apop.SoundFilePath = "/tmp/ring.wav";
				apop.IsDeleteLog = true;
				Account plain = server.AddUser("plain", "alice", "secret1", false);
				plain.IsDeleteLog = true;
				plain.IsDeleteLogHeaderOnly = true;
				Account bad = server.AddUser("bad", "alice", "wrong", false);
				Account closed = server.AddUser("closed", "alice", "secret1", false);
				closed.Port = ClosedPort().ToString();
				MailFilterManager bobFilters = new MailFilterManager();
				bobFilters.NotifyFilterList.Add(TestEnv.Group("boss", 0, TestEnv.Rule("Subject", "会議", 0, false, false, false)));
				bobFilters.DeleteFilterList.Add(TestEnv.Group("spam", 0, TestEnv.Rule("From", "@spam.example", 5, false, false, false)));
				MailFilterManager aliceFilters = new MailFilterManager();
				aliceFilters.DeleteFilterList.Add(TestEnv.Group("spam", 0, TestEnv.Rule("From", "@spam.example", 5, false, false, false)));
				aliceFilters.NotNotifyFilterList.Add(TestEnv.Group("list", 0, TestEnv.Rule("Subject", "[list]", 4, false, false, false)));
				TestEnv.SaveAccounts(new Account[] { apop, plain, bad, closed },
					new MailFilterManager[] { bobFilters, aliceFilters, new MailFilterManager(), new MailFilterManager() });
				TestEnv.DeliverBytes(server, "bob", Encoding.GetEncoding("iso-2022-jp").GetBytes("From: boss@example.com\r\nSubject: " + Jis("会議のお知らせ")
					+ "\r\nContent-Type: text/plain; charset=ISO-2022-JP\r\nContent-Transfer-Encoding: 7bit\r\n\r\n明日は十時から会議です\r\n"));
				server.Deliver("bob", "From: x@spam.example", "Subject: buy now", "", "cheap pills");
				server.Deliver("bob", "From: friend@example.com", "Subject: hello", "", "hi");
				server.Deliver("alice", "From: y@spam.example", "Subject: win big", "", "lottery body");
				server.Deliver("alice", "From: ml@example.com", "Subject: [list] digest", "", "digest");
				TestEnv.Settings("CheckAtLaunch=True", "ErrorDialog=True", "PopupAtReceive=True");

				MainForm form = null;
				string boxes = null;
				string stderr = TestEnv.Stderr(delegate {
					boxes = TestEnv.Start(out form);
					TestEnv.WaitFor(5, delegate { return File.ReadAllText(TestEnv.Dir + "stderr.txt").Contains("PlaySound"); });
				});
				NotifyDialog popup = (NotifyDialog)TestEnv.Get(form, "notifyDialog");
				NotifyIcon icon = (NotifyIcon)TestEnv.Get(form, "notifyIcon");
				try {
					// One box for each failed account, once: the load path does not run again.
					string[] texts = boxes.Split('|');
					Assert.AreEqual(2, texts.Length, boxes);
					StringAssert.StartsWith("(bad) ログインに失敗しました", texts[0]);
					StringAssert.StartsWith("(closed) ", texts[1]);
					StringAssert.Contains("PlaySound: /tmp/ring.wav", stderr);

					Assert.IsTrue(popup.Visible);
					Assert.AreEqual("2通|1通|2通", popup.notifyCountLabel.Text + "|" + popup.notNotifyCountLabel.Text + "|" + popup.deleteCountLabel.Text);
					Assert.AreEqual("エラー内容: (bad)サーバ接続に失敗 / (closed)サーバ接続に失敗", popup.subMessageLabel.Text);
					StringAssert.StartsWith("通知 2/非通知 1/削除 2 ", icon.Text);
					Assert.AreSame(TestEnv.Get(form, "errorIcon"), icon.Icon);
					ArrayList subjects = Column(popup, 4);
					subjects.Sort();
					Assert.AreEqual("[list] digest|buy now|hello|win big|会議のお知らせ", string.Join("|", (string[])subjects.ToArray(typeof(string))));
					Assert.AreEqual("通知", Select(popup, "会議のお知らせ").SubItems[2].Text);

					Assert.AreEqual(2, server.Count("bob"));
					Assert.AreEqual(1, server.Count("alice"));
					string log = TestEnv.TodaysLog();
					StringAssert.Contains(" Deleted (spam(削除)) -----", log);
					StringAssert.Contains("Subject: buy now\r\n\r\ncheap pills\r\n", log);
					StringAssert.Contains("Subject: win big\r\n", log);
					StringAssert.DoesNotContain("lottery body", log);

					// Details of the selected mail show its decoded body.
					TestEnv.Click(popup, "deitailMenuItem");
					Form detail = null;
					foreach (Form f in Application.OpenForms) if (f is MailDetailDialog) detail = f;
					StringAssert.Contains("明日は十時から会議です", ((RichTextBox)TestEnv.Get(detail, "richTextBox")).Text);
					detail.Close();
				} finally { TestEnv.Exit(form); }
			}
		}
	}
}
