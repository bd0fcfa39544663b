/*
 * Drives the LogViewer main form inside the test process against delete logs written by the tray
 * program's own delete-log routine, so each test checks that the writer and the reader agree.
 * WriteLog feeds a mail through POP3Manager into today's log, and Open imitates a launch with a
 * path on the command line. The remaining helpers read the list rows and the text pane back out
 * through private fields. Modal message boxes and file dialogs are answered by TestEnv or by a
 * timer, so the tests run unattended, and TearDown disposes any viewer still open.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using NUnit.Framework;

namespace com.ZensaRo.MailCheckIt.Tests
{
	/// <summary>LogViewer.exe reading the delete logs that the tray program writes.</summary>
	[TestFixture]
	public class LogViewerTests
	{
		/// <summary>
		/// A line of dashes placed inside a mail body, to show that a body line looking like the
		/// log's separator does not split the entry.
		/// </summary>
		static readonly string Dashes = "-------------------------------------------------";
		/// <summary>
		/// The body is encoded as ISO-2022-JP and read back as ASCII; that encoding is 7-bit, so
		/// the log receives the raw escape sequences that the viewer must decode, and the closing
		/// "." line ends the mail as a POP3 server sends it.
		/// </summary>
		static readonly string JisMail = "From: boss@example.com\r\nSubject: " + TestEnv.Jis("会議のお知らせ")
			+ "\r\nContent-Type: text/plain; charset=ISO-2022-JP\r\n\r\n" + Encoding.ASCII.GetString(Encoding.GetEncoding("iso-2022-jp").GetBytes("明日十時から")) + "\r\n.\r\n";
		/// <summary>
		/// The quoted-printable part decodes caf=E9 in ISO-8859-1 to "café", and the base64 part
		/// with a filename is what makes the viewer show "有" in the attachment column.
		/// </summary>
		static readonly string AttachedMail = "From: ann@example.com\r\nSubject: report\r\nContent-Type: multipart/mixed; boundary=\"XX\"\r\n\r\n"
			+ "--XX\r\nContent-Type: text/plain; charset=iso-8859-1\r\nContent-Transfer-Encoding: quoted-printable\r\n\r\nsee the caf=E9 file\r\n"
			+ "--XX\r\nContent-Type: application/octet-stream; name=\"a.bin\"\r\nContent-Transfer-Encoding: base64\r\nContent-Disposition: attachment; filename=\"a.bin\"\r\n\r\nAAECAw==\r\n--XX--\r\n.\r\n";
		/// <summary>
		/// The subject is an RFC 2047 B-encoded UTF-8 word, expected to appear decoded in the
		/// Subject column.
		/// </summary>
		static readonly string PlainMail = "From: spam@example.com\r\nSubject: =?UTF-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes("格安")) + "?=\r\n\r\nbuy now\r\n.\r\n";

		/// <summary>
		/// Path of today's log, the file WriteLog appends to and most tests open.
		/// </summary>
		string log;
		LogViewer.MainForm view;

		[SetUp]
		public void SetUp()
		{
			TestEnv.Fresh();
			log = TestEnv.TodaysLogPath;
		}

		[TearDown]
		public void TearDown()
		{
			// Closing a viewer with an unsaved deletion raises the save question; answering No
			// lets it close without writing, and the IsDisposed check skips viewers that a test
			// already closed.
			if (view != null && !view.IsDisposed) TestEnv.AnswerBoxes(DialogResult.No, delegate { view.Dispose(); });
			view = null;
		}

		/// <summary>Logs a mail (its text after the +OK line, as the server sends it) through the tray program's delete path.</summary>
		static void WriteLog(string account, bool headerOnly, string mail)
		{
			Account a = new Account();
			a.DisplayName = account;
			POP3Manager pop = new POP3Manager();
			pop.Account = a;
			// Header-only logging keeps the text up to the first blank line plus one CRLF: for
			// "A\r\n\r\nB" the blank line is found at index 1, so Substring(0, 3) keeps "A\r\n".
			if (headerOnly) mail = mail.Substring(0, mail.IndexOf("\r\n\r\n") + 2);
			// The second argument is the deletion reason, which the log heading shows as "Deleted
			// (件名に spam を含む)".
			TestEnv.Call(pop, "DoWriteDeleteLog", mail, "件名に spam を含む");
		}

		/// <summary>Starts the viewer as the tray program does, with the path on its command line.</summary>
		LogViewer.MainForm Open(string path)
		{
			LogViewer.MainForm v = new LogViewer.MainForm();
			// Show runs Load first, so the field set next overrides what Load decided from the
			// test runner's arguments.
			v.Show();
			// Load has read the test runner's own command line; the path is given as Load gives it.
			v.GetType().GetField("hasCommandLineArgs", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(v, true);
			// DoFileOpen reads this FileName, and it stays the viewer's current file afterwards,
			// which the save tests check through Dialog.
			Dialog(v).FileName = path;
			TestEnv.Call(v, "DoFileOpen");
			return v;
		}

		static OpenFileDialog Dialog(LogViewer.MainForm v) { return (OpenFileDialog)TestEnv.Get(v, "openFileDialog1"); }

		static ListView List(LogViewer.MainForm v) { return (ListView)TestEnv.Get(v, "listView1"); }

		/// <summary>
		/// CRLF becomes LF so expected text can be written with \n only.
		/// </summary>
		static string Text(LogViewer.MainForm v) { return ((RichTextBox)TestEnv.Get(v, "richTextBox1")).Text.Replace("\r\n", "\n"); }

		/// <summary>Account, attachment, subject and sender of each row, rows joined by "|".</summary>
		static string Rows(LogViewer.MainForm v)
		{
			ArrayList rows = new ArrayList();
			// The columns are account, attachment marker, subject and sender; the date in sub-item
			// 4 is read separately where a test needs it.
			foreach (ListViewItem i in List(v).Items) rows.Add(i.Text + "," + i.SubItems[1].Text + "," + i.SubItems[2].Text + "," + i.SubItems[3].Text);
			return string.Join("|", (string[])rows.ToArray(typeof(string)));
		}

		/// <summary>Runs action, answering its open or save dialog with path.</summary>
		static void AnswerFileDialog(string path, Action action)
		{
			// A WinForms timer ticks on the UI thread, which keeps pumping messages while the
			// modal dialog is open, so the tick can fill in and confirm the dialog that action is
			// blocked in.
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate {
				foreach (Form f in Application.OpenForms) {
					// A visible form with an accept button is taken as the dialog, and its
					// editable drop-down combo box as the file name field.
					if (!(f.AcceptButton is Button) || !f.Visible) continue;
					foreach (Control c in f.Controls)
						if (c.GetType() == typeof(ComboBox) && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown) c.Text = path;
					((Button)f.AcceptButton).PerformClick();
					// One form is answered per tick; if the dialog is not up yet, the next tick 50
					// ms later tries again.
					break;
				}
			};
			timer.Start();
			// Disposing in finally stops the timer so it cannot click through forms opened by
			// later steps.
			try { action(); } finally { timer.Dispose(); }
		}

		[Test]
		public void ReadsTheTrayProgramsLogDecodedAndMovesThroughIt()
		{
			WriteLog("alice", false, AttachedMail);
			WriteLog("bob", false, JisMail);
			WriteLog("carol", true, PlainMail);
			// A path with no file leaves the viewer showing its no-log message rather than
			// failing.
			view = Open(TestEnv.Dir + "LOGS/none.log");
			Assert.AreEqual("本日のログはありません", Text(view));
			AnswerFileDialog(log, delegate { TestEnv.Click(view, "openMenuItem"); });
			// Rows keep the order of writing; only the multipart mail is marked "有", the others
			// show a full-width space.
			Assert.AreEqual("alice,有,report,ann@example.com|bob,　,会議のお知らせ,boss@example.com|carol,　,格安,spam@example.com", Rows(view));
			StringAssert.StartsWith("----- (alice) ", Text(view));
			StringAssert.Contains("see the café file", Text(view));

			TestEnv.Click(view, "nextMenuItem");
			StringAssert.Contains("Subject: 会議のお知らせ\nContent-Type: text/plain; charset=ISO-2022-JP\n\n明日十時から", Text(view));
			TestEnv.Click(view, "endMenuItem");
			// The header-only entry ends with its header and a blank line, with no body, and at
			// the last mail the next command is disabled.
			StringAssert.EndsWith(" Deleted (件名に spam を含む) -----\nFrom: spam@example.com\nSubject: 格安\n\n", Text(view));
			Assert.IsFalse(((MenuItem)TestEnv.Get(view, "nextMenuItem")).Enabled);
			TestEnv.Click(view, "prevMenuItem");
			StringAssert.Contains("明日十時から", Text(view));
			TestEnv.Click(view, "topMenuItem");
			StringAssert.Contains("report", Text(view));

			// Subject column: a click sorts it ascending, a second click reverses it.
			TestEnv.Call(view, "listView1_ColumnClick", view, new ColumnClickEventArgs(2));
			Assert.AreEqual("report", List(view).Items[0].SubItems[2].Text);
			TestEnv.Call(view, "listView1_ColumnClick", view, new ColumnClickEventArgs(2));
			Assert.AreEqual("格安", List(view).Items[0].SubItems[2].Text);
		}

		[Test]
		public void DeletedMailsAreSavedAndOpenAgain()
		{
			WriteLog("alice", false, AttachedMail);
			WriteLog("bob", false, JisMail);
			WriteLog("carol", true, PlainMail);
			view = Open(log);
			TestEnv.Click(view, "nextMenuItem");
			// nextMenuItem selects the second entry, which is removed once the confirmation is
			// answered Yes; AnswerBoxes returns the text of the box it answered.
			Assert.AreEqual("選択しているメールを削除しますか？", TestEnv.AnswerBoxes(DialogResult.Yes, delegate { TestEnv.Click(view, "deleteMenuItem"); }));
			TestEnv.Click(view, "saveMenuItem");
			string rest = "alice,有,report,ann@example.com|carol,　,格安,spam@example.com";
			Assert.AreEqual(rest, Rows(view));
			view.Dispose();
			view = Open(log);
			Assert.AreEqual(rest, Rows(view));
			StringAssert.Contains("see the café file", Text(view));

			// 名前を付けて保存: the new file becomes the current one.
			string copy = TestEnv.Dir + "LOGS/copy.log";
			AnswerFileDialog(copy, delegate { TestEnv.Click(view, "saveAsMenuItem"); });
			// Save As makes the copy the current file, and both files match because nothing
			// changed between the save and the copy.
			Assert.AreEqual(copy, Dialog(view).FileName);
			Assert.AreEqual(File.ReadAllText(log), File.ReadAllText(copy));

			// メールに名前を付けて保存: only the selected mail.
			string one = TestEnv.Dir + "LOGS/one.log";
			TestEnv.Click(view, "endMenuItem");
			AnswerFileDialog(one, delegate { TestEnv.Click(view, "mailSaveMenuItem"); });
			// endMenuItem selected the last entry, and saving that one mail writes only it while
			// the copy stays the current file.
			Assert.AreEqual(copy, Dialog(view).FileName);

			// Closing with a deletion not yet saved asks, and Yes writes the current file.
			TestEnv.AnswerBoxes(DialogResult.Yes, delegate { TestEnv.Click(view, "deleteMenuItem"); });
			// The last entry is deleted here, so answering Yes at close leaves the copy with the
			// first entry alone, while the single-mail file still holds the last one.
			Assert.AreEqual("開いているファイルを保存しますか？", TestEnv.AnswerBoxes(DialogResult.Yes, delegate { view.Close(); }));
			view = Open(copy);
			Assert.AreEqual("alice,有,report,ann@example.com", Rows(view));
			view.Dispose();
			view = Open(one);
			Assert.AreEqual("carol,　,格安,spam@example.com", Rows(view));
			StringAssert.EndsWith("Subject: 格安\n\n", Text(view));
		}

		[Test]
		public void FileDeleteRemovesTheLogAfterItsConfirmation()
		{
			WriteLog("bob", false, JisMail);
			view = Open(log);
			// No keeps the file; Yes then removes it, empties the list and disables the command,
			// since the viewer has no file left to delete.
			TestEnv.AnswerBoxes(DialogResult.No, delegate { TestEnv.Click(view, "logDeleteMenuItem"); });
			Assert.IsTrue(File.Exists(log));
			Assert.AreEqual("開いているファイルを削除しますか？", TestEnv.AnswerBoxes(DialogResult.Yes, delegate { TestEnv.Click(view, "logDeleteMenuItem"); }));
			Assert.IsFalse(File.Exists(log));
			Assert.AreEqual(0, List(view).Items.Count);
			Assert.IsFalse(((MenuItem)TestEnv.Get(view, "logDeleteMenuItem")).Enabled);
		}

		[Test]
		public void ALogWrittenByAnotherProgramIsReloadedWhenTheWindowIsActivated()
		{
			WriteLog("bob", false, JisMail);
			view = Open(log);
			WriteLog("carol", true, PlainMail);
			// An entry appended after opening must raise isFileChanged within five seconds;
			// activation then asks about reloading, and Yes reads both entries.
			Assert.IsTrue(TestEnv.WaitFor(5, delegate { return (bool)TestEnv.Get(view, "isFileChanged"); }));
			StringAssert.Contains("再読込", TestEnv.AnswerBoxes(DialogResult.Yes, delegate { TestEnv.Call(view, "MainForm_Activated", view, EventArgs.Empty); }));
			Assert.AreEqual(2, List(view).Items.Count);
		}
			[Test]
		public void ABodyHoldingTheEndLineStaysOneMailAndASaveOpensAgainTheSame()
		{
			WriteLog("bob", false, "From: a@example.com\r\nSubject: quoted\r\n\r\nbefore\r\n" + Dashes + "\r\n\r\nafter\r\n.\r\n");
			WriteLog("carol", true, PlainMail);
			view = Open(log);
			string rows = Rows(view), text = Text(view);
			Assert.AreEqual("bob,　,quoted,a@example.com|carol,　,格安,spam@example.com", rows);
			// The dash line and the closing "." line stay in the body of one entry instead of
			// starting another.
			StringAssert.EndsWith("\n\nbefore\n" + Dashes + "\n\nafter\n.\n\n", text);
			// A deletion answered No leaves the list as it was to save.
			TestEnv.AnswerBoxes(DialogResult.No, delegate { TestEnv.Click(view, "deleteMenuItem"); });
			TestEnv.Click(view, "saveMenuItem");
			view.Dispose();
			view = Open(log);
			Assert.AreEqual(rows, Rows(view));
			Assert.AreEqual(text, Text(view));
		}

		[Test]
		public void RowsMarkCopiedSendersAndShowDatesInTheLocalTimeOfTheirDay()
		{
			// From is empty while Cc is set, and the date is 12:00 at offset +0000.
			WriteLog("bob", false, "From: \r\nCc: b@example.com\r\nDate: Wed, 1 Jul 2026 12:00:00 +0000\r\nSubject: summer\r\n\r\nbody\r\n.\r\n");
			string boxes = null, date = null;
			// Open runs with Berlin as the local zone, so the date column converts 12:00 UTC to
			// 14:00; the boxes it answers are collected, and none are expected.
			TestEnv.InZone("Europe/Berlin", delegate {
				boxes = TestEnv.AnswerBoxes(DialogResult.OK, delegate { view = Open(log); });
				date = List(view).Items.Count > 0 ? List(view).Items[0].SubItems[4].Text : "";
			});
			Assert.AreEqual("", boxes);
			// An empty From with a Cc gives "* " in the sender column.
			Assert.AreEqual("bob,　,summer,* ", Rows(view));
			// Summer time in Berlin is +0200.
			Assert.AreEqual("2026/07/01 14:00:00", date);
		}

		[Test]
		public void SelectAllCopyAndExitKeepWhatTheUserDid()
		{
			WriteLog("bob", false, JisMail);
			view = Open(log);
			// Select all makes copy available, and the clipboard then holds the decoded body.
			TestEnv.Click(view, "selectAllCMenuItem");
			Assert.IsTrue(((MenuItem)TestEnv.Get(view, "copyMenuItem")).Enabled);
			TestEnv.Click(view, "copyMenuItem");
			StringAssert.Contains("明日十時から", Clipboard.GetText());

			((ColumnHeader)TestEnv.Get(view, "subjectColumnHeader")).Width = 321;
			TestEnv.Click(view, "exitMenuItem");
			Assert.IsTrue(view.IsDisposed);
			view = Open(log);
			Assert.AreEqual(321, ((ColumnHeader)TestEnv.Get(view, "subjectColumnHeader")).Width);
		}
	}
}
