/*
 * Runs the tray program's MainForm in the test process against a local Pop3Server started for each
 * test, with accounts, filters and settings written through TestEnv before the form starts. Tests
 * deliver mails to server mailboxes and trigger checks through launch settings or menu clicks.
 * They then read the NotifyDialog popup's list and count labels, the tray icon, the mails left on
 * the server and today's delete log. Each test exits the form in finally. The last one instead
 * starts the built executable under mono as its own process and watches its standard error for
 * sound playback.
 */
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


		/// <summary>
		/// Collects one sub-item column in current list order so sorting can be compared; column 4
		/// holds the subject and column 2 the notify state.
		/// </summary>
		static ArrayList Column(NotifyDialog popup, int column)
		{
			ArrayList l = new ArrayList();
			foreach (ListViewItem i in popup.mailListView.Items) l.Add(i.SubItems[column].Text);
			return l;
		}

		/// <summary>
		/// Leaves exactly the rows with the given subject selected, so a following key or menu
		/// command acts on them only; returns the last match, or null when none matches.
		/// </summary>
		static ListViewItem Select(NotifyDialog popup, string subject)
		{
			ListViewItem found = null;
			foreach (ListViewItem i in popup.mailListView.Items) {
				i.Selected = i.SubItems[4].Text == subject;
				if (i.Selected) found = i;
			}
			return found;
		}

		/// <summary>
		/// Port 0 asks the OS for a free port, and stopping the listener at once leaves a loopback
		/// port nothing listens on, so connecting to it fails.
		/// </summary>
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
				apop.IsDeleteLog = true;
				Account plain = server.AddUser("plain", "alice", "secret1", false);
				plain.IsDeleteLog = true;
				// With header-only logging, this account's deleted spam is logged with its Subject
				// line but without "lottery body".
				plain.IsDeleteLogHeaderOnly = true;
				Account bad = server.AddUser("bad", "alice", "wrong", false);
				// Same login as the working account but on the unused port, so it fails at
				// connection rather than at login.
				Account closed = server.AddUser("closed", "alice", "secret1", false);
				closed.Port = ClosedPort().ToString();
				MailFilterManager bobFilters = new MailFilterManager();
				bobFilters.NotifyFilterList.Add(TestEnv.Group("boss", 0, TestEnv.Rule("Subject", "会議", 0, false, false, false)));
				bobFilters.DeleteFilterList.Add(TestEnv.Group("spam", 0, TestEnv.Rule("From", "@spam.example", 5, false, false, false)));
				MailFilterManager aliceFilters = new MailFilterManager();
				aliceFilters.DeleteFilterList.Add(TestEnv.Group("spam", 0, TestEnv.Rule("From", "@spam.example", 5, false, false, false)));
				aliceFilters.NotNotifyFilterList.Add(TestEnv.Group("list", 0, TestEnv.Rule("Subject", "[list]", 4, false, false, false)));
				// Accounts and filter managers are paired by position.
				TestEnv.SaveAccounts(new Account[] { apop, plain, bad, closed },
					new MailFilterManager[] { bobFilters, aliceFilters, new MailFilterManager(), new MailFilterManager() });
				// DeliverBytes is used so the body reaches the server as ISO-2022-JP bytes, which
				// the detail dialog must decode later.
				TestEnv.DeliverBytes(server, "bob", Encoding.GetEncoding("iso-2022-jp").GetBytes("From: boss@example.com\r\nSubject: " + TestEnv.Jis("会議のお知らせ")
					+ "\r\nContent-Type: text/plain; charset=ISO-2022-JP\r\nContent-Transfer-Encoding: 7bit\r\n\r\n明日は十時から会議です\r\n"));
				server.Deliver("bob", "From: x@spam.example", "Subject: buy now", "", "cheap pills");
				server.Deliver("bob", "From: friend@example.com", "Subject: hello", "", "hi");
				server.Deliver("alice", "From: y@spam.example", "Subject: win big", "", "lottery body");
				server.Deliver("alice", "From: ml@example.com", "Subject: [list] digest", "", "digest");
				// With ErrorDialog, each failed account raises a box, and Start returns their
				// texts joined by "|".
				TestEnv.Settings("CheckAtLaunch=True", "ErrorDialog=True", "PopupAtReceive=True");

				MainForm form;
				string boxes = TestEnv.Start(out form);
				NotifyDialog popup = (NotifyDialog)TestEnv.Get(form, "notifyDialog");
				NotifyIcon icon = (NotifyIcon)TestEnv.Get(form, "notifyIcon");
				try {
					// One box for each failed account, once: the load path does not run again.
					string[] texts = boxes.Split('|');
					// Exactly two boxes, wrong login then closed port, each reported once.
					Assert.AreEqual(2, texts.Length, boxes);
					StringAssert.StartsWith("(bad) ログインに失敗しました", texts[0]);
					StringAssert.StartsWith("(closed) ", texts[1]);

					Assert.IsTrue(popup.Visible);
					Assert.IsFalse(popup.mailerButton.Enabled);
					// Notify 2 (the meeting mail and "hello"), not-notify 1 (the list digest),
					// delete 2 (one spam in each mailbox).
					Assert.AreEqual("2通|1通|2通", popup.notifyCountLabel.Text + "|" + popup.notNotifyCountLabel.Text + "|" + popup.deleteCountLabel.Text);
					Assert.AreEqual("エラー内容: (bad)サーバ接続に失敗 / (closed)サーバ接続に失敗", popup.subMessageLabel.Text);
					StringAssert.StartsWith("通知 2/非通知 1/削除 2 ", icon.Text);
					// One failed account is enough to switch the tray icon to the error icon, even
					// though others were checked.
					Assert.AreSame(TestEnv.Get(form, "errorIcon"), icon.Icon);
					ArrayList subjects = Column(popup, 4);
					subjects.Sort();
					Assert.AreEqual("[list] digest|buy now|hello|win big|会議のお知らせ", string.Join("|", (string[])subjects.ToArray(typeof(string))));
					Assert.AreEqual("通知", Select(popup, "会議のお知らせ").SubItems[2].Text);

					// One mail deleted from each mailbox leaves 2 and 1 on the server.
					Assert.AreEqual(2, server.Count("bob"));
					Assert.AreEqual(1, server.Count("alice"));
					string log = TestEnv.TodaysLog();
					// The heading names the filter group that deleted the mail; the full-logging
					// account's entry keeps its body, the header-only one does not.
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

		[Test]
		public void PopupSortsMarksAndTheMarkedMailIsDeletedAtTheNextCheck()
		{
			using (Pop3Server server = new Pop3Server()) {
				Account plain = server.AddUser("plain", "alice", "secret1", false);
				plain.IsDeleteLog = true;
				TestEnv.SaveAccounts(new Account[] { plain }, new MailFilterManager[] { new MailFilterManager() });
				// Only b-two has a Message-ID: the others are told by their whole header.
				foreach (string s in new string[] { "b-two", "a-one", "c-three" })
					server.Deliver("alice", "From: f@example.com", "Subject: " + s, s == "b-two" ? "Message-ID: <b-two@t>" : "X-Mailer: t", "", "body of " + s);
				// With NotifyedMailNotNotify, mails already shown come back as 既通知 at the next
				// check, and the one-second auto hide is checked at the end.
				TestEnv.Settings("NotifyedMailNotNotify=True", "AutoHidePopup=True", "AutoHidePopupSec=1");
				MainForm form;
				TestEnv.Start(out form);
				NotifyDialog popup = (NotifyDialog)TestEnv.Get(form, "notifyDialog");
				try {
					TestEnv.Click(form, "checkMenuItem");
					Assert.IsTrue(popup.Visible);
					// Column 4 is the subject: the first click sorts ascending, the second
					// descending.
					TestEnv.Call(popup, "mailListView_ColumnClick", popup.mailListView, new ColumnClickEventArgs(4));
					Assert.AreEqual("a-one|b-two|c-three", string.Join("|", (string[])Column(popup, 4).ToArray(typeof(string))));
					TestEnv.Call(popup, "mailListView_ColumnClick", popup.mailListView, new ColumnClickEventArgs(4));
					Assert.AreEqual("c-three|b-two|a-one", string.Join("|", (string[])Column(popup, 4).ToArray(typeof(string))));
					TestEnv.Click(popup, "selectAllMenuItem");
					Assert.AreEqual(3, popup.mailListView.SelectedItems.Count);

					// a-one marked with Delete; b-two marked from the menu, then unmarked with Shift+Delete.
					ListViewItem a = Select(popup, "a-one");
					TestEnv.Call(popup, "mailListView_KeyDown", popup.mailListView, new KeyEventArgs(Keys.Delete));
					ListViewItem b = Select(popup, "b-two");
					TestEnv.Click(popup, "deleteOnMenuItem");
					// ImageIndex 1 marks a row for deletion and 0 clears the mark, as the next
					// assertion shows.
					Assert.AreEqual(1, b.ImageIndex);
					TestEnv.Call(popup, "mailListView_KeyDown", popup.mailListView, new KeyEventArgs(Keys.Delete | Keys.Shift));
					Assert.AreEqual("1/0", a.ImageIndex + "/" + b.ImageIndex);
					// OK hides the popup while the marks are kept for the next check.
					TestEnv.Click(popup, "okButton");
					Assert.IsFalse(popup.Visible);

					// 今すぐチェック from the popup: the marked mail is deleted and logged, the others were already
					// shown, and a new mail without a Message-ID is neither of them.
					server.Deliver("alice", "From: f@example.com", "Subject: d-new", "X-Mailer: t", "", "new");
					// confirmMenuItem brings up the popup, whose own check command then runs a
					// check.
					TestEnv.Click(form, "confirmMenuItem");
					TestEnv.Click(popup, "checkMenuItem");
					// Four mails were delivered and only the marked a-one was removed, leaving 3.
					Assert.AreEqual(3, server.Count("alice"));
					// The heading line ends with \n while the logged mail keeps its CRLFs, and the
					// reason is 削除予約.
					StringAssert.Contains(" Deleted (削除予約) -----\nFrom: f@example.com\r\nSubject: a-one\r\n", TestEnv.TodaysLog());
					// b-two, c-three and d-new count as notify, a-one as deleted.
					Assert.AreEqual("3通|0通|1通", popup.notifyCountLabel.Text + "|" + popup.notNotifyCountLabel.Text + "|" + popup.deleteCountLabel.Text);
					// b-two is recognised by its Message-ID and c-three by its whole header, while
					// d-new's header is new.
					Assert.AreEqual("既通知|既通知|通知", Select(popup, "b-two").SubItems[2].Text + "|" + Select(popup, "c-three").SubItems[2].Text + "|" + Select(popup, "d-new").SubItems[2].Text);
					Assert.IsTrue(popup.Visible);
					// Right after the check the popup is showing; with a one-second setting it
					// must hide within three seconds.
					Assert.IsTrue(TestEnv.WaitFor(3, delegate { return !popup.Visible; }), "AutoHidePopup");
				} finally { TestEnv.Exit(form); }
			}
		}

		[Test]
		public void MailerAndLogViewerAreLaunched()
		{
			using (Pop3Server server = new Pop3Server()) {
				Account plain = server.AddUser("plain", "alice", "secret1", false);
				plain.IsDeleteLog = true;
				MailFilterManager filters = new MailFilterManager();
				filters.DeleteFilterList.Add(TestEnv.Group("spam", 0, TestEnv.Rule("Subject", "spam", 0, false, false, false)));
				TestEnv.SaveAccounts(new Account[] { plain }, new MailFilterManager[] { filters });
				server.Deliver("alice", "From: x@spam.example", "Subject: " + TestEnv.Jis("迷惑 spam"), "Content-Type: text/plain; charset=ISO-2022-JP", "", "cheap pills");
				MainForm form;
				TestEnv.Start(out form);
				try {
					// No MailerPath is set yet, so the mailer item starts disabled.
					Assert.IsFalse(((MenuItem)TestEnv.Get(form, "mailerMenuItem")).Enabled);
					TestEnv.Click(form, "checkMenuItem");
					TestEnv.Click(form, "logMenuItem");
					// The expected arguments are the viewer's path then the log path, each ended
					// by NUL; EndsWith ignores whatever comes before the executable path.
					string cmd = TestEnv.Dir + "LogViewer.exe\0" + TestEnv.TodaysLogPath + "\0";
					Process viewer = null;
					// The launch is asynchronous, so the process list is polled for up to ten
					// seconds, with viewer assigned inside the predicate.
					TestEnv.WaitFor(10, delegate { return (viewer = Array.Find(Process.GetProcesses(), p => TestEnv.CommandLine(p).EndsWith(cmd))) != null; });
					Assert.IsNotNull(viewer, "LogViewer with today's log");
					viewer.Kill();
				} finally { TestEnv.Exit(form); }

				// The viewer shows the log as the check wrote it.
				LogViewer.MainForm view = new LogViewer.MainForm();
				view.Show();
				((OpenFileDialog)TestEnv.Get(view, "openFileDialog1")).FileName = TestEnv.TodaysLogPath;
				// DoOpenProc reads the dialog's FileName directly, without the command-line setup
				// that LogViewerTests.Open does.
				TestEnv.Call(view, "DoOpenProc");
				ListViewItem item = ((ListView)TestEnv.Get(view, "listView1")).Items[0];
				// The subject, sent as ISO-2022-JP, appears decoded.
				Assert.AreEqual("plain|迷惑 spam|x@spam.example", item.Text + "|" + item.SubItems[2].Text + "|" + item.SubItems[3].Text);
				StringAssert.Contains("cheap pills", ((RichTextBox)TestEnv.Get(view, "richTextBox1")).Text);
				view.Dispose();
				File.Delete(TestEnv.Dir + "LogViewer.resources");

				string script = TestEnv.Dir + "mailer.sh";
				// The script only creates a marker file, so running it shows as the marker
				// appearing.
				File.WriteAllText(script, "#!/bin/sh\ntouch " + TestEnv.Dir + "mailer-ran\n");
				Process.Start("chmod", "+x " + script).WaitForExit();
				// The marker is removed first so a file left from an earlier run cannot pass the
				// wait.
				File.Delete(TestEnv.Dir + "mailer-ran");
				TestEnv.Settings("MailerPath=" + script);
				// The form starts again after MailerPath is written, and the mailer item is now
				// enabled.
				TestEnv.Start(out form);
				try {
					Assert.IsTrue(((MenuItem)TestEnv.Get(form, "mailerMenuItem")).Enabled);
					TestEnv.Click(form, "mailerMenuItem");
					Assert.IsTrue(TestEnv.WaitFor(5, delegate { return File.Exists(TestEnv.Dir + "mailer-ran"); }));
				} finally { TestEnv.Exit(form); }
			}
		}

		[Test]
		public void SoundPlaysWhenNotifyMailArrives()
		{
			// MailCheckIt.exe runs in a process of its own, as a user starts it; the sound stand-in reports on its stderr.
			using (Pop3Server server = new Pop3Server()) {
				Account a = server.AddUser("sound", "dave", "pw", true);
				a.IsSoundPlay = true;
				a.SoundFilePath = "/tmp/ring.wav";
				TestEnv.SaveAccounts(new Account[] { a }, new MailFilterManager[] { new MailFilterManager() });
				server.Deliver("dave", "From: f@example.com", "Subject: hi", "", "body");
				TestEnv.Settings("CheckAtLaunch=True");
				// The working directory is the test directory, so the process reads the accounts
				// and settings written there.
				ProcessStartInfo psi = new ProcessStartInfo("mono", "MailCheckIt.exe");
				psi.WorkingDirectory = TestEnv.Dir;
				psi.UseShellExecute = false;
				psi.RedirectStandardError = true;
				Process app = Process.Start(psi);
				StringBuilder err = new StringBuilder();
				// The handler runs on another thread, so the lock guards the builder shared with
				// the polling predicate.
				app.ErrorDataReceived += delegate(object o, DataReceivedEventArgs e) { lock (err) err.Append(e.Data + "\n"); };
				app.BeginErrorReadLine();
				bool played = TestEnv.WaitFor(20, delegate { lock (err) return err.ToString().Contains("PlaySound: /tmp/ring.wav"); });
				// The process is killed and awaited before asserting, so it never outlives the
				// test; the collected stderr becomes the failure message.
				app.Kill();
				app.WaitForExit();
				Assert.IsTrue(played, err.ToString());
			}
		}
	}
}
