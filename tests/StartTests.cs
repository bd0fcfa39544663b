/*
 * Drives the mail checker's start-up through its trial gate, and checks that its popup and log
 * viewer reopen at their saved size. The TestEnv helpers click menu items, read private fields and
 * answer message boxes. The trial record is the "l" entry of MailCheckIt.resources in TestEnv.Dir.
 * It holds a day stamp: the yyyyMMdd number times 24, which the two helpers below read and forge.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using NUnit.Framework;

namespace com.ZensaRo.MailCheckIt.Tests
{
	[TestFixture]
	public class StartTests
	{
		[SetUp]
		public void SetUp() { TestEnv.Fresh(); }

		/// <summary>
		/// Scans every entry for the key "l" and returns its value, or null when the file has none;
		/// the reader is closed even if a cast throws.
		/// </summary>
		static string ReadTrialRecord()
		{
			ResourceReader r = new ResourceReader(TestEnv.Dir + "MailCheckIt.resources");
			try {
				IDictionaryEnumerator e = r.GetEnumerator();
				while (e.MoveNext()) if ((string)e.Key == "l") return (string)e.Value;
				return null;
			} finally { r.Close(); }
		}

		/// <summary>
		/// Rewrites the whole resource file with only the trial record, so any other saved entries
		/// are dropped.
		/// </summary>
		static void WriteTrialRecord(DateTime first)
		{
			ResourceWriter w = new ResourceWriter(TestEnv.Dir + "MailCheckIt.resources");
			w.AddResource("l", (int.Parse(first.ToString("yyyyMMdd")) * 24).ToString());
			w.Close();
		}

		[Test]
		public void FreshInstallStartsAndRecordsTodayAtExit()
		{
			// The reset environment holds "-1", meaning no first-start day; exiting then stores
			// today's stamp.
			Assert.AreEqual("-1", ReadTrialRecord());
			MainForm form = new MainForm();
			// AnswerBoxes returns the text of any message boxes raised while the delegate ran, so
			// an empty string means the start showed none.
			string boxes = TestEnv.AnswerBoxes(DialogResult.OK, delegate { form.Show(); });
			Assert.AreEqual("", boxes);
			Assert.IsFalse(form.IsDisposed);
			Assert.AreEqual("メールチェック未実行", ((NotifyIcon)TestEnv.Get(form, "notifyIcon")).Text);
			TestEnv.Click(form, "exitMenuItem");
			Assert.IsTrue(form.IsDisposed);
			Assert.AreEqual((int.Parse(DateTime.Today.ToString("yyyyMMdd")) * 24).ToString(), ReadTrialRecord());
		}

		[Test]
		public void TrialStillRunsOnTheSeventhDayAndRefusesTheEighth()
		{
			// A first start seven days back still runs, but eight days back is refused.
			WriteTrialRecord(DateTime.Today.AddDays(-7));
			MainForm form = new MainForm();
			Assert.AreEqual("", TestEnv.AnswerBoxes(DialogResult.OK, delegate { form.Show(); }));
			TestEnv.Click(form, "exitMenuItem");

			WriteTrialRecord(DateTime.Today.AddDays(-8));
			form = new MainForm();
			// The box is left open as long as a reader would, past the check timer's first interval.
			string boxes = TestEnv.AnswerBoxes(DialogResult.OK, delegate { try { form.Show(); } catch (ObjectDisposedException) {} }, 500);
			Assert.AreEqual("起動制限日数を超えました。\nライセンスを購入して下さい。", boxes);
			Assert.IsTrue(form.IsDisposed);
			// A refused start leaves the stored stamp as it was.
			Assert.AreEqual((int.Parse(DateTime.Today.AddDays(-8).ToString("yyyyMMdd")) * 24).ToString(), ReadTrialRecord());
		}

		[Test]
		public void MissingTrialRecordRefusesTheStart()
		{
			ResourceWriter w = new ResourceWriter(TestEnv.Dir + "MailCheckIt.resources");
			w.AddResource("width", "400");
			w.Close();
			MainForm form = new MainForm();
			Assert.AreEqual("起動制限日数を超えました。\nライセンスを購入して下さい。", TestEnv.AnswerBoxes(DialogResult.OK, delegate { form.Show(); }, 500));
			// The start is refused before the settings list is built, so that field stays null.
			Assert.IsNull(TestEnv.Get(form, "settingList"));
			TestEnv.Click(form, "exitMenuItem");
		}

		[Test]
		public void PopupAndViewerStartAgainAtTheirSavedSize()
		{
			System.Drawing.Size first = System.Drawing.Size.Empty;
			// The first run records the popup size and the second must match it.
			for (int i = 0; i < 2; i++) {
				MainForm form = TestEnv.StartMain();
				TestEnv.Click(form, "confirmMenuItem");
				Form popup = (Form)TestEnv.Get(form, "notifyDialog");
				if (i == 0) first = popup.Size; else Assert.AreEqual(first, popup.Size);
				TestEnv.Exit(form);
			}
			LogViewer.MainForm viewer = new LogViewer.MainForm();
			viewer.Show();
			first = viewer.ClientSize;
			viewer.Close();
			viewer = new LogViewer.MainForm();
			viewer.Show();
			Assert.AreEqual(first, viewer.ClientSize);
			viewer.Close();
		}

		[Test]
		public void ViewerAboutBoxOpens()
		{
			LogViewer.MainForm viewer = new LogViewer.MainForm();
			viewer.Show();
			Form about = null;
			// The click does not return while the About box is open, so this timer finds the box
			// among the open forms and closes it.
			Timer t = new Timer();
			t.Interval = 50;
			t.Tick += delegate {
				foreach (Form f in Application.OpenForms) if (f is AboutDialog) { about = f; f.Close(); break; }
			};
			t.Start();
			TestEnv.Click(viewer, "aboutMenuItem");
			t.Stop();
			Assert.IsNotNull(about);
			StringAssert.Contains("試用版", ((Label)TestEnv.Get(about, "versionLabel")).Text);
			viewer.Close();
		}
	}
}
