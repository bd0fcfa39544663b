/*
 * Drives the mail list window from end to end against a real local POP3 server. Each test writes
 * accounts and filters through AccountManager, starts MainForm, opens the list from the tray menu,
 * then presses the dialog's buttons through TestEnv and reads its private controls by field name.
 * TestEnv.AnswerBoxes answers message boxes and returns their texts, so a test can check which
 * boxes appeared. SetUp gives every test a fresh environment and server. main is kept in a field
 * so that TearDown can close whatever a failed test left open before the server is stopped.
 */
using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace com.ZensaRo.MailCheckIt.Tests
{
	/// <summary>メール一覧取得 (MailListDialog) against the tests' Dovecot.</summary>
	[TestFixture]
	public class MailListTests
	{
		/// <summary>
		/// Recreated by SetUp for every test, so each test starts with empty mailboxes and a new
		/// port.
		/// </summary>
		Pop3Server server;
		/// <summary>
		/// Set by Open or by the test itself; TearDown uses it to close the window and exit the
		/// program.
		/// </summary>
		MainForm main;

		[SetUp]
		public void SetUp() { TestEnv.Fresh(); server = new Pop3Server(); }

		[TearDown]
		public void TearDown()
		{
			// A test that ended normally has already exited, so its form is disposed and this
			// block is skipped.
			if (main != null && !main.IsDisposed) {
				// A failed test leaves its list open: closing it ends its session too.
				Form d = (Form)TestEnv.Get(main, "mailListDialog");
				// AnswerBoxes wraps Close so that a box shown while the session ends cannot block
				// the teardown.
				if (d != null) TestEnv.AnswerBoxes(DialogResult.OK, delegate { d.Close(); });
				TestEnv.Click(main, "exitMenuItem");
			}
			main = null;
			// Stopped last, after the program has ended its session.
			server.Dispose();
		}

		/// <summary>Saves the accounts as the settings dialog does, starts the tray program and clicks メール一覧取得.</summary>
		MailListDialog Open(params Account[] accounts)
		{
			// AccountManager pairs filter managers with accounts by position, so every account
			// gets its own empty manager.
			ArrayList filters = new ArrayList();
			foreach (Account a in accounts) filters.Add(new MailFilterManager());
			return Open(accounts, filters);
		}

		MailListDialog Open(Account[] accounts, ArrayList filters)
		{
			// The same write calls the settings dialog makes; MainForm reads these files when it
			// is created.
			AccountManager m = new AccountManager();
			m.DoAccountListWrite(new ArrayList(accounts));
			m.DoMailFilterManagerListWrite(filters);
			main = new MainForm();
			MainForm.MainOwnerForm = main;
			// The empty string asserts that starting the program showed no message box.
			Assert.AreEqual("", TestEnv.AnswerBoxes(DialogResult.OK, delegate { main.Show(); }));
			TestEnv.Click(main, "mailListMenuItem");
			// The dialog is read back from the form's own field, which shows that the menu click
			// stored it there.
			return (MailListDialog)TestEnv.Get(main, "mailListDialog");
		}

		/// <summary>
		/// Column 2 holds the subject, column 0 the notify state, and 3 and 4 the sender and date.
		/// </summary>
		static ListView List(MailListDialog d) { return (ListView)TestEnv.Get(d, "mailListView"); }

		static string Button(MailListDialog d) { return ((Button)TestEnv.Get(d, "connectButton")).Text; }

		/// <summary>
		/// Sorted, so that comparisons do not depend on the order in which the server lists the
		/// mails.
		/// </summary>
		static ArrayList Subjects(MailListDialog d)
		{
			ArrayList s = new ArrayList();
			foreach (ListViewItem i in List(d).Items) s.Add(i.SubItems[2].Text);
			s.Sort();
			return s;
		}

		void DeliverThree(string user)
		{
			// All headers are ASCII, because Deliver writes ASCII bytes; the second subject is
			// therefore an encoded word.
			server.Deliver(user, "From: a@example.com", "Subject: Meeting tomorrow", "Date: Mon, 14 Dec 2026 09:15:00 +0900", "Message-ID: <1@example.com>", "", "See you at ten.");
			// 会議の議事録 in ISO-2022-JP, as a Japanese mailer sends the subject
			server.Deliver(user, "From: b@example.jp", "Subject: =?ISO-2022-JP?B?GyRCMnE1RCRONUQ7dk8/GyhC?=", "Date: Mon, 14 Dec 2026 10:30:00 +0900", "Message-ID: <2@example.jp>", "", "Minutes below.");
			server.Deliver(user, "From: shop@example.net", "Subject: Invoice December", "Date: Sun, 13 Dec 2026 18:00:00 +0000", "Message-ID: <3@example.net>", "", "Please pay.");
		}

		[Test]
		public void ConnectListsFiltersAndShowsDetails()
		{
			// false selects USER/PASS login; the delete test uses APOP.
			Account a = server.AddUser("taro", "taro", "pw1", false);
			DeliverThree("taro");
			// A not-notify filter on the subject: its mail shows the state and, in the detail, the condition.
			MailFilterManager f = new MailFilterManager();
			MailFilterGroup g = new MailFilterGroup();
			g.IsUse = true;
			g.GroupName = "請求";
			// A group always carries three filter slots; only the first is switched on here, so
			// the other two do not affect the match.
			for (int i = 0; i < 3; i++) g.FilterList.Add(new MailFilter());
			((MailFilter)g.FilterList[0]).IsUse = true;
			((MailFilter)g.FilterList[0]).HeaderName = "Subject";
			((MailFilter)g.FilterList[0]).HeaderValue = "Invoice";
			// Placed in the not-notify list, so a matching mail is listed as 非通知 rather than
			// dropped.
			f.NotNotifyFilterList.Add(g);
			MailListDialog d = Open(new Account[] { a }, new ArrayList(new object[] { f }));

			// The window is changed only from its own thread.
			string threads = "";
			Thread ui = Thread.CurrentThread;
			// Connecting sets the cursor and later restores it; "ui ui " below means exactly two
			// changes, both on the test's UI thread, even though the POP3 work may run elsewhere.
			d.CursorChanged += delegate { threads += Thread.CurrentThread == ui ? "ui " : "other "; };
			TestEnv.Click(d, "connectButton");
			Assert.AreEqual("ui ui ", threads);
			// The connect button doubles as the disconnect button, so its caption shows the
			// connection state.
			Assert.AreEqual("切断(&C)", Button(d));
			CollectionAssert.AreEqual(new string[] { "Invoice December", "Meeting tomorrow", "会議の議事録" }, Subjects(d));
			// Only the Invoice mail matches the Subject filter, so it alone shows 非通知.
			foreach (ListViewItem i in List(d).Items)
				Assert.AreEqual(i.SubItems[2].Text.StartsWith("Invoice") ? "非通知" : "通知", i.Text);

			TestEnv.Click(d, "selectAllButton");
			TestEnv.Click(d, "detailButton");
			// The list dialog keeps one detail window for each selected mail; all three are
			// selected.
			ArrayList details = (ArrayList)TestEnv.Get(d, "detailDialogList");
			Assert.AreEqual(3, details.Count);
			string texts = "";
			foreach (MailDetailDialog w in details)
				texts += ((RichTextBox)TestEnv.Get(w, "richTextBox")).Text + ((Label)TestEnv.Get(w, "filterConditionLabel")).Text + "|";
			// The header pane shows the decoded subject, not the raw encoded word.
			StringAssert.Contains("Subject: 会議の議事録\r\n", texts);
			// Each detail's text is followed by its condition label: なし for a mail that no group
			// matched, and the group name with its list for a match.
			StringAssert.Contains("\n\nMinutes below.\r\nなし|", texts);
			StringAssert.Contains("\n\nPlease pay.\r\n請求(非通知)|", texts);
			// The detail window is the screen height - 100 high (its rule), not scaled past the screen.
			MailDetailDialog first = (MailDetailDialog)details[0];
			Assert.AreEqual(Screen.GetWorkingArea(first).Height - 100, first.ClientSize.Height);

			// OK both disposes the dialog and clears main's reference to it.
			TestEnv.Click(d, "okButton");
			Assert.IsTrue(d.IsDisposed);
			Assert.IsNull(TestEnv.Get(main, "mailListDialog"));
		}

		[Test]
		public void DeleteAfterIdleTimeIsCommittedByDisconnect()
		{
			// APOP account, so this test also covers the list window's APOP path.
			Account a = server.AddUser("taro", "taro", "pw1", true);
			DeliverThree("taro");
			MailListDialog d = Open(a);
			// The POP3 session's one-minute reply timeout, shortened: the session then idles past it.
			((System.Timers.Timer)TestEnv.Get(TestEnv.Get(d, "pop3Manager"), "timeoutTimer")).Interval = 300;
			TestEnv.Click(d, "connectButton");
			Thread.Sleep(1000);

			// Selects only the Meeting mail and clears any other selection.
			foreach (ListViewItem i in List(d).Items) i.Selected = i.SubItems[2].Text == "Meeting tomorrow";
			Assert.AreEqual("選択したメールを削除しますか？", TestEnv.AnswerBoxes(DialogResult.Yes, delegate { TestEnv.Click(d, "deleteButton"); }));
			// The row leaves the list at once, but the server still holds all three mails until
			// the session ends.
			CollectionAssert.AreEqual(new string[] { "Invoice December", "会議の議事録" }, Subjects(d));
			Assert.AreEqual(3, server.Count("taro"));
			// Disconnecting sends QUIT, which commits the delete; the count drops to 2 only after
			// this.
			TestEnv.Click(d, "connectButton");
			Assert.AreEqual("接続(&C)", Button(d));
			Assert.AreEqual(2, server.Count("taro"));

			// Reconnecting shows that the mail was really removed on the server, not just hidden.
			TestEnv.Click(d, "connectButton");
			CollectionAssert.AreEqual(new string[] { "Invoice December", "会議の議事録" }, Subjects(d));

			// A session the server has dropped: 削除 fails on NOOP, says so and leaves the dialog disconnected.
			((System.Net.Sockets.TcpClient)TestEnv.Get(TestEnv.Get(d, "pop3Manager"), "tcpClient")).Close();
			// The socket is closed beneath POP3Manager, so its next command fails the way a
			// session dropped by the server would.
			List(d).Items[0].Selected = true;
			// AnswerBoxes joins box texts with "|": first the confirmation, answered Yes, then the
			// failure box.
			Assert.AreEqual("選択したメールを削除しますか？|サーバ接続に失敗しました。\n接続を切断します。", TestEnv.AnswerBoxes(DialogResult.Yes, delegate { TestEnv.Click(d, "deleteButton"); }));
			Assert.AreEqual("接続(&C)", Button(d));
			// A failed session clears the list and marks nothing deleted, so the server keeps both
			// mails.
			Assert.AreEqual(0, List(d).Items.Count);
			Assert.AreEqual(2, server.Count("taro"));

			// 切断 after the server dropped the session: QUIT fails, and the dialog is disconnected all the same.
			TestEnv.Click(d, "connectButton");
			((System.Net.Sockets.TcpClient)TestEnv.Get(TestEnv.Get(d, "pop3Manager"), "tcpClient")).Close();
			// Disconnecting with a dead socket still returns the button to 接続.
			TestEnv.Click(d, "connectButton");
			Assert.AreEqual("接続(&C)", Button(d));
			TestEnv.Click(d, "okButton");
		}

		[Test]
		public void NoAccountEmptyMailboxAndWrongPassword()
		{
			// Started before any account is saved, so the accounts files are still in the state
			// Fresh left them.
			main = new MainForm();
			MainForm.MainOwnerForm = main;
			TestEnv.AnswerBoxes(DialogResult.OK, delegate { main.Show(); });
			// With no account, the menu shows a box instead of opening the list.
			Assert.AreEqual("アカウントが設定されていません", TestEnv.AnswerBoxes(DialogResult.OK, delegate { TestEnv.Click(main, "mailListMenuItem"); }));
			TestEnv.Click(main, "exitMenuItem");

			Account empty = server.AddUser("empty", "hanako", "pw2", false);
			Account wrong = server.AddUser("wrong", "jiro", "pw3", false);
			// Changed only after the server's passwd line was written with pw3, so login to this
			// account fails.
			wrong.Password = "bad";
			MailListDialog d = Open(empty, wrong);
			Assert.AreEqual("", TestEnv.AnswerBoxes(DialogResult.OK, delegate { TestEnv.Click(d, "connectButton"); }));
			Assert.AreEqual("切断(&C)", Button(d));
			// An empty mailbox connects without a box and lists nothing.
			Assert.AreEqual(0, List(d).Items.Count);
			TestEnv.Click(d, "connectButton");

			((ComboBox)TestEnv.Get(d, "accountComboBox")).SelectedIndex = 1;
			// The first account is disconnected first; picking index 1 then connects with the
			// wrong password.
			Assert.AreEqual("サーバ接続に失敗しました。\n接続を切断します。", TestEnv.AnswerBoxes(DialogResult.OK, delegate { TestEnv.Click(d, "connectButton"); }));
			Assert.AreEqual("接続(&C)", Button(d));
			TestEnv.Click(d, "okButton");
		}
	}
}
