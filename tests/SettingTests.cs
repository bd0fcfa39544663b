/*
 * Drives the settings dialogs the way a user would and checks what they save. The TestEnv helpers
 * start the tray program, open the modeless settings dialog, type into controls by field name, and
 * use Drive to run a chain of modal dialogs, one step per dialog as each comes to the top. The
 * tests then read back what was saved through AccountManager, the raw .resources files and
 * ExtHeader.xml, often after ending and restarting the program. TearDown disposes any form a
 * failed test left open, so the next test starts clean.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using NUnit.Framework;

namespace com.ZensaRo.MailCheckIt.Tests
{
	internal static partial class TestEnv
	{
		internal static MainForm StartMain()
		{
			MainForm form;
			// Start returns the text of every message box shown at startup; empty means none
			// appeared.
			Assert.AreEqual("", Start(out form));
			return form;
		}

		/// <summary>The tray menu's 設定: MainForm.DoSetting shows the modeless dialog.</summary>
		internal static SettingDialog OpenSetting(MainForm form)
		{
			// DoSetting shows the dialog modelessly, so it is found among the open forms instead
			// of being returned; d stays null if none is open.
			form.DoSetting();
			SettingDialog d = null;
			foreach (Form f in Application.OpenForms) if (f is SettingDialog) d = (SettingDialog)f;
			return d;
		}

		/// <summary>Enters a value into a control as a user does.</summary>
		internal static void Set(Form form, string name, object value)
		{
			object c = Get(form, name);
			// The value must match the control type: bool for check boxes, a number for up-downs,
			// int for tabs, and an int index or a string for combo boxes; any other control is
			// given the string as its Text.
			if (c is CheckBox) ((CheckBox)c).Checked = (bool)value;
			else if (c is NumericUpDown) ((NumericUpDown)c).Value = Convert.ToDecimal(value);
			else if (c is TabControl) ((TabControl)c).SelectedIndex = (int)value;
			else if (c is ComboBox && value is int) ((ComboBox)c).SelectedIndex = (int)value;
			else {
				// A key typed into a list box's text leaves no item selected, with no change event.
				if (c is ComboBox) Call(Get(c, "textbox_ctrl"), "OnKeyPress", new KeyPressEventArgs(((string)value)[0]));
				((Control)c).Text = (string)value;
			}
		}

		/// <summary>
		/// Runs action; each time another modal form comes on top, the next step acts on it. Steps
		/// run from the form's message loop, so a step may open a further modal form.
		/// </summary>
		internal static void Drive(Action action, params Action<Form>[] steps)
		{
			int next = 0;
			// start is the form already on top before action runs; it and last are skipped, so
			// each step acts on a newly raised form only once.
			Form start = Top(), last = start;
			Exception error = null;
			// A Windows Forms timer ticks inside the modal message loop that action enters, which
			// is what lets steps run while ShowDialog blocks.
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate {
				Form top = Top();
				if (top == null || top == last || top == start) return;
				// When a step's dialog closes, the dialog beneath it becomes the top again and
				// differs from last, so the next step acts on it. Steps therefore alternate
				// between a parent and the child it opened.
				last = top;
				// After a failed step, or past the last one, each new modal form is closed.
				if (error != null || next >= steps.Length) { top.Close(); return; }
				Action<Form> step = steps[next++];
				// BeginInvoke runs the step from the top form's message loop after the tick
				// returns, so a step may itself open another modal form.
				top.BeginInvoke((MethodInvoker)delegate {
					try { step(top); } catch (Exception e) { error = e; top.Close(); }
				});
			};
			timer.Start();
			// action returns only after every modal form it opened has been closed; any step error
			// is rethrown here.
			try { action(); } finally { timer.Stop(); timer.Dispose(); }
			if (error != null) throw error;
			// Fails when fewer modal forms came up than there are steps.
			Assert.AreEqual(steps.Length, next, "steps run");
		}

		static Form Top()
		{
			Form top = null;
			// Application.OpenForms lists forms in opening order, so the last visible one is the
			// newest; message boxes are left to AnswerBoxes.
			foreach (Form f in Application.OpenForms) if (f.Visible && f.GetType().Name != "MessageBoxForm") top = f;
			return top;
		}

		internal static Hashtable ReadResources(string path)
		{
			Hashtable h = new Hashtable();
			// Dir + path is a .resources file the program wrote; every value is turned into its
			// string form.
			ResourceReader r = new ResourceReader(Dir + path);
			try {
				IDictionaryEnumerator e = r.GetEnumerator();
				while (e.MoveNext()) h[e.Key] = e.Value.ToString();
			} finally { r.Close(); }
			return h;
		}

		/// <summary>
		/// Fills the three filter slots a group always has: the first is used with the given header
		/// and value, and the other two are unused body entries with empty values.
		/// </summary>
		internal static MailFilterGroup Group(string name, string header, string value)
		{
			MailFilterGroup g = new MailFilterGroup();
			g.GroupName = name;
			g.IsUse = true;
			for (int i = 0; i < 3; i++) {
				MailFilter f = new MailFilter();
				f.IsUse = i == 0;
				f.HeaderName = i == 0 ? header : FilterInputDialog.CONTENT_FILTER_NAME;
				f.HeaderValue = i == 0 ? value : "";
				g.FilterList.Add(f);
			}
			return g;
		}

		/// <summary>Saves accounts named as given, each with one notify group named after it.</summary>
		internal static void SaveAccounts(params string[] names)
		{
			ArrayList accounts = new ArrayList();
			ArrayList managers = new ArrayList();
			foreach (string n in names) {
				Account a = new Account();
				a.IsUse = true;
				a.DisplayName = n;
				a.ServerName = "127.0.0.1";
				// User "u" + name and password "p" give each account a distinct entry; no test
				// connects with them.
				a.User = "u" + n;
				a.Password = "p";
				accounts.Add(a);
				MailFilterManager m = new MailFilterManager();
				// Each group is named "f" + account name, so a later test can tell which filter
				// list followed which account.
				m.NotifyFilterList.Add(Group("f" + n, "From", n + "@example.com"));
				managers.Add(m);
			}
			AccountManager am = new AccountManager();
			// Both lists are written in the same order, which is how accounts and filter managers
			// are paired.
			am.DoAccountListWrite(accounts);
			am.DoMailFilterManagerListWrite(managers);
		}

		internal static string Row(CheckedListBox list, int i)
		{
			// "+" marks a ticked row and "-" an unticked one, for example "ホーム+".
			return list.Items[i] + (list.GetItemChecked(i) ? "+" : "-");
		}
	}

	[TestFixture]
	public class SettingTests
	{
		[SetUp]
		public void SetUp() { TestEnv.Fresh(); }

		/// <summary>A failed test leaves no form behind for the next one.</summary>
		[TearDown]
		public void TearDown()
		{
			// Copied first, because disposing a form changes OpenForms; other forms go before
			// MainForm exits.
			foreach (Form f in new ArrayList(Application.OpenForms)) if (!(f is MainForm)) f.Dispose();
			foreach (Form f in new ArrayList(Application.OpenForms)) if (f is MainForm && !f.IsDisposed) TestEnv.Click(f, "exitMenuItem");
		}

		[Test]
		public void GeneralOptionsAreSavedRestartTheTimerAndReadBackAfterARestart()
		{
			// A file that exists in the test directory, so the mailer path is accepted and the
			// mailer menu is enabled.
			string mailer = TestEnv.Dir + "LogViewer.exe";
			MainForm form = TestEnv.StartMain();
			SettingDialog d = TestEnv.OpenSetting(form);
			TestEnv.Set(d, "intervalNumericUpDown", 5);
			TestEnv.Set(d, "checkAtLaunchCheckBox", true);
			TestEnv.Set(d, "popupCheckBox", true);
			TestEnv.Set(d, "autoHideCheckBox", true);
			TestEnv.Set(d, "autoHideNumericUpDown", 30);
			TestEnv.Set(d, "notifyedCheckBox", true);
			TestEnv.Set(d, "deleteMailNotNotifyCheckBox", true);
			TestEnv.Set(d, "errorDialogCheckBox", true);
			TestEnv.Set(d, "mailerPathTextBox", mailer);
			TestEnv.Click(d, "okButton");
			Assert.IsTrue(d.IsDisposed);
			Timer timer = (Timer)TestEnv.Get(form, "checkTimer");
			// The minute setting becomes milliseconds: 5 × 60000 = 300000, and OK restarts the
			// timer with it.
			Assert.AreEqual(5 * 60000, timer.Interval);
			Assert.IsTrue(timer.Enabled);
			Assert.IsTrue(((MenuItem)TestEnv.Get(form, "mailerMenuItem")).Enabled);
			// Values are written as strings, so numbers and flags are compared as text.
			Hashtable file = TestEnv.ReadResources("MailCheckIt_Setting.resources");
			Assert.AreEqual("5", file["TimerIntervalMin"]);
			Assert.AreEqual("30", file["AutoHidePopupSec"]);
			Assert.AreEqual("True", file["ErrorDialog"]);
			// Separators are stored doubled.
			Assert.AreEqual(mailer.Replace("/", "//"), file["MailerPath"]);

			// Run 0 reopens the dialog in the same program; run 1 reopens it after the restart at
			// the end of run 0.
			for (int run = 0; run < 2; run++) {
				d = TestEnv.OpenSetting(form);
				Assert.AreEqual(5, ((NumericUpDown)TestEnv.Get(d, "intervalNumericUpDown")).Value);
				Assert.AreEqual(30, ((NumericUpDown)TestEnv.Get(d, "autoHideNumericUpDown")).Value);
				// The seconds box is enabled only while auto-hide is ticked.
				Assert.IsTrue(((NumericUpDown)TestEnv.Get(d, "autoHideNumericUpDown")).Enabled);
				foreach (string box in new string[] { "checkAtLaunchCheckBox", "popupCheckBox", "autoHideCheckBox", "notifyedCheckBox", "deleteMailNotNotifyCheckBox", "errorDialogCheckBox" })
					Assert.IsTrue(((CheckBox)TestEnv.Get(d, box)).Checked, box);
				// The doubled separators are undone on reading, giving back the path as typed.
				Assert.AreEqual(mailer, ((TextBox)TestEnv.Get(d, "mailerPathTextBox")).Text);
				TestEnv.Click(d, "cancelButton");
				// The program is ended and started again for the second look.
				TestEnv.Click(form, "exitMenuItem");
				form = TestEnv.StartMain();
			}
			// After the second restart the timer is still built from the saved minutes.
			Assert.AreEqual(5 * 60000, ((Timer)TestEnv.Get(form, "checkTimer")).Interval);
			TestEnv.Click(form, "exitMenuItem");
		}

		[Test]
		public void CancelWritesNothingAndAMailerPathNamingNoFileIsRefused()
		{
			TestEnv.SaveAccounts("A");
			// Saving accounts also writes the settings file, whose bytes are the baseline for
			// checking that cancel and refused OKs write nothing.
			byte[] before = File.ReadAllBytes(TestEnv.Dir + "MailCheckIt_Setting.resources");
			MainForm form = TestEnv.StartMain();
			SettingDialog d = TestEnv.OpenSetting(form);
			TestEnv.Set(d, "intervalNumericUpDown", 3);
			TestEnv.Set(d, "tabControl", 1);
			((CheckedListBox)TestEnv.Get(d, "accountCheckedListBox")).SetItemChecked(0, false);
			TestEnv.Click(d, "cancelButton");
			Assert.AreEqual(before, File.ReadAllBytes(TestEnv.Dir + "MailCheckIt_Setting.resources"));
			// Still 10 minutes, the interval in force before the dialog opened, since cancel
			// applies nothing.
			Assert.AreEqual(10 * 60000, ((Timer)TestEnv.Get(form, "checkTimer")).Interval);
			Assert.IsTrue(new AccountManager().GetAccount(0).IsUse);

			d = TestEnv.OpenSetting(form);
			TestEnv.Set(d, "tabControl", 1);
			TestEnv.Set(d, "mailerPathTextBox", TestEnv.Dir + "nothing.exe");
			// A path naming no file is refused with one box.
			Assert.AreEqual("メーラーのパスが不正です。", TestEnv.AnswerBoxes(DialogResult.OK, delegate { TestEnv.Click(d, "okButton"); }));
			Assert.IsFalse(d.IsDisposed);
			// The refusal switches back to tab 0, where the mailer path is, and keeps the dialog
			// open.
			Assert.AreEqual(0, ((TabControl)TestEnv.Get(d, "tabControl")).SelectedIndex);
			Assert.AreEqual(before, File.ReadAllBytes(TestEnv.Dir + "MailCheckIt_Setting.resources"));
			// An empty path is no mailer at all and is accepted.
			TestEnv.Set(d, "mailerPathTextBox", "");
			TestEnv.Click(d, "okButton");
			Assert.IsTrue(d.IsDisposed);
			TestEnv.Click(form, "exitMenuItem");
		}

		[Test]
		public void AccountWithFilterGroupsIsAddedSavedReopenedEditedAndReadBackAfterARestart()
		{
			string wav = TestEnv.Dir + "ding.wav", layout = "";
			// An empty file is enough, since the sound path only has to name an existing file.
			File.WriteAllText(wav, "");
			MainForm form = TestEnv.StartMain();
			SettingDialog d = TestEnv.OpenSetting(form);
			TestEnv.Set(d, "tabControl", 1);
			// The steps run in order on: the account dialog, the filter dialog, the notify group
			// input, the filter dialog again, the delete group input, then the filter dialog and
			// the account dialog to press OK.
			TestEnv.Drive(delegate { TestEnv.Click(d, "accountAddButton"); },
				delegate(Form a) {
					TestEnv.Set(a, "nameTextBox", "ホーム");
					TestEnv.Set(a, "popTextBox", "127.0.0.1");
					TestEnv.Set(a, "portTextBox", "1110");
					TestEnv.Set(a, "apopCheckBox", true);
					TestEnv.Set(a, "userTextBox", "alice");
					TestEnv.Set(a, "passTextBox", "secret");
					TestEnv.Set(a, "tabControl", 1);
					TestEnv.Set(a, "deleteLogCheckBox", true);
					TestEnv.Set(a, "deleteLogHeaderOnlyCheckBox", true);
					TestEnv.Set(a, "soundCheckBox", true);
					TestEnv.Set(a, "soundPathTextBox", wav);
					TestEnv.Click(a, "filterButton");
				},
				delegate(Form f) {
					// Each tab's list and buttons lie inside its page, the buttons below the list.
					foreach (string tab in new string[] { "notify", "notNotify", "del" }) {
						Control list = (Control)TestEnv.Get(f, tab + "ListView");
						foreach (string b in new string[] { "AddButton", "EditButton", "DelButton" }) {
							Control c = (Control)TestEnv.Get(f, tab + b);
							// Adds a button's name when it lies outside its page together with the
							// list, or above the list's bottom edge.
							if (!c.Parent.ClientRectangle.Contains(Rectangle.Union(c.Bounds, list.Bounds)) || list.Bottom > c.Top) layout += tab + b + " ";
						}
					}
					TestEnv.Click(f, "notifyAddButton");
				},
				delegate(Form i) {
					TestEnv.Set(i, "filterNameTextBox", "上司");
					// Typed instead of picked, so the name becomes a user-added header that is
					// saved to ExtHeader.xml.
					TestEnv.Set(i, "nameComboBoxA", "X-Boss");
					TestEnv.Set(i, "valueTextBoxA", "yes");
					TestEnv.Set(i, "useCheckBoxB", true);
					TestEnv.Set(i, "nameComboBoxB", 1);
					TestEnv.Set(i, "valueTextBoxB", "urgent");
					TestEnv.Set(i, "equationCheckBoxB", true);
					// Combination index 1 is saved as code 11, which EachCombinationCode shows
					// means A or B.
					TestEnv.Set(i, "combiComboBox", 1);
					TestEnv.Click(i, "okButton");
				},
				delegate(Form f) { TestEnv.Set(f, "tabControl1", 2); TestEnv.Click(f, "delAddButton"); },
				delegate(Form i) {
					TestEnv.Set(i, "filterNameTextBox", "Spam");
					// Filter A keeps its default body entry, so this regex is tested against the
					// body.
					TestEnv.Set(i, "valueTextBoxA", "cas+ino");
					TestEnv.Set(i, "regexCheckBoxA", true);
					TestEnv.Click(i, "okButton");
				},
				delegate(Form f) { TestEnv.Click(f, "okButton"); },
				delegate(Form a) { TestEnv.Click(a, "okButton"); });
			TestEnv.Click(d, "okButton");
			Assert.AreEqual("", layout);

			AccountManager am = new AccountManager();
			Account acc = am.GetAccount(0);
			// Every field typed on both tabs comes back from the saved account.
			Assert.AreEqual("ホーム 127.0.0.1 1110 True alice secret True True True " + wav,
				string.Join(" ", new object[] { acc.DisplayName, acc.ServerName, acc.Port, acc.IsAPOP, acc.User, acc.Password, acc.IsDeleteLog, acc.IsDeleteLogHeaderOnly, acc.IsSoundPlay, acc.SoundFilePath }));
			// The password is not written as it is typed.
			Assert.AreNotEqual("secret", TestEnv.ReadResources("ACCOUNT/Account0/setting.resources")["Password"]);
			// Describe prints True for a regex filter in place of IsEquation. The empty part
			// between the two " | " is the not-notify list, which got no group.
			Assert.AreEqual("上司 True 11: True X-Boss yes 0 False, True Subject urgent 0 True, False ※メール本文※  0 False" +
				" |  | Spam True 0: True ※メール本文※ cas+ino 0 True, False ※メール本文※  0 False, False ※メール本文※  0 False", Describe(am.GetMailFilterManager(0)));
			StringAssert.Contains("<Header>X-Boss</Header>", File.ReadAllText(TestEnv.Dir + "ExtHeader.xml"));

			// Reopened, the group is edited and the delete group unticked.
			string loaded = null;
			d = TestEnv.OpenSetting(form);
			TestEnv.Set(d, "tabControl", 1);
			((CheckedListBox)TestEnv.Get(d, "accountCheckedListBox")).SelectedIndex = 0;
			TestEnv.Drive(delegate { TestEnv.Click(d, "accountEditButton"); },
				delegate(Form a) { TestEnv.Set(a, "tabControl", 1); TestEnv.Click(a, "filterButton"); },
				delegate(Form f) { ((ListView)TestEnv.Get(f, "notifyListView")).Items[0].Selected = true; TestEnv.Click(f, "notifyEditButton"); },
				delegate(Form i) {
					FilterInputDialog fi = (FilterInputDialog)i;
					// The input dialog's properties show what it loaded from the saved group.
					loaded = fi.FilterName + " " + fi.HeaderNameA + " " + fi.HeaderValueA + " " + fi.IsUseB + " " + fi.HeaderNameB + " " + fi.IsEquationB + " " + fi.Combination;
					TestEnv.Set(i, "filterNameTextBox", "上司2");
					TestEnv.Click(i, "okButton");
				},
				delegate(Form f) {
					TestEnv.Set(f, "tabControl1", 2);
					((ListView)TestEnv.Get(f, "delListView")).Items[0].Checked = false;
					TestEnv.Click(f, "okButton");
				},
				delegate(Form a) { TestEnv.Click(a, "okButton"); });
			Assert.AreEqual("上司 X-Boss yes True Subject True 11", loaded);
			TestEnv.Click(d, "okButton");
			TestEnv.Click(form, "exitMenuItem");

			// Read after the program has exited, so these are the saved files.
			StringAssert.StartsWith("上司2 True 11:", Describe(am.GetMailFilterManager(0)));
			StringAssert.Contains("| Spam False 0:", Describe(am.GetMailFilterManager(0)));
			form = TestEnv.StartMain();
			d = TestEnv.OpenSetting(form);
			Assert.AreEqual("ホーム+", TestEnv.Row((CheckedListBox)TestEnv.Get(d, "accountCheckedListBox"), 0));
			TestEnv.Click(d, "cancelButton");
			TestEnv.Click(form, "exitMenuItem");
		}

		/// <summary>The three lists: "name use combination: filters" per group, lists joined by " | ".</summary>
		static string Describe(MailFilterManager m)
		{
			string s = "";
			foreach (ArrayList list in new ArrayList[] { m.NotifyFilterList, m.NotNotifyFilterList, m.DeleteFilterList }) {
				if (list != m.NotifyFilterList) s += " | ";
				foreach (MailFilterGroup g in list) {
					// Each group reads as name, IsUse and combination code, then its filters as
					// use, header, value, condition and regex-or-equation, separated by ", ".
					s += g.GroupName + " " + g.IsUse + " " + g.Combination + ":";
					for (int i = 0; i < g.FilterList.Count; i++) {
						MailFilter f = (MailFilter)g.FilterList[i];
						s += (i > 0 ? ", " : " ") + f.IsUse + " " + f.HeaderName + " " + f.HeaderValue + " " + f.Condition + " " + (f.IsRegex ? "True" : f.IsEquation.ToString());
					}
				}
			}
			return s;
		}

		[Test]
		public void AccountDialogRefusesEachBadEntryOnItsTabAndKeepsAnEditedName()
		{
			string wav = TestEnv.Dir + "ding.wav";
			File.WriteAllText(wav, "");
			TestEnv.SaveAccounts("A");
			MainForm form = TestEnv.StartMain();
			SettingDialog d = TestEnv.OpenSetting(form);
			TestEnv.Set(d, "tabControl", 1);
			string seen = "";
			TestEnv.Drive(delegate { TestEnv.Click(d, "accountAddButton"); },
				delegate(Form a) {
					// OK is pressed from the other tab each time; a refusal shows the entry's tab.
					Func<int, string> ok = delegate(int other) {
						TestEnv.Set(a, "tabControl", other);
						string box = TestEnv.AnswerBoxes(DialogResult.OK, delegate { TestEnv.Click(a, "okButton"); });
						return box + "@" + ((TabControl)TestEnv.Get(a, "tabControl")).SelectedIndex + "\n";
					};
					// Each step fills one more field, so each refusal below is for the first entry
					// still wrong; an empty name comes first.
					seen += ok(1);
					// "A" already belongs to the saved account, so this is refused as a duplicate.
					TestEnv.Set(a, "nameTextBox", "A");
					seen += ok(1);
					TestEnv.Set(a, "nameTextBox", "B");
					seen += ok(1);
					TestEnv.Set(a, "popTextBox", "127.0.0.1");
					TestEnv.Set(a, "portTextBox", "11x");
					seen += ok(1);
					// An empty port gets the same message as a non-digit one.
					TestEnv.Set(a, "portTextBox", "");
					seen += ok(1);
					TestEnv.Set(a, "portTextBox", "110");
					seen += ok(1);
					TestEnv.Set(a, "userTextBox", "u");
					seen += ok(1);
					TestEnv.Set(a, "passTextBox", "p");
					TestEnv.Set(a, "soundCheckBox", true);
					// The sound entries are on tab 1, so OK is pressed from tab 0 to show that the
					// refusal switches tabs.
					seen += ok(0);
					TestEnv.Set(a, "soundPathTextBox", wav + ".missing");
					seen += ok(0);
					// The play button gives the same refusal for a missing file, followed by a
					// plain "\n" because it has no tab to record.
					seen += TestEnv.AnswerBoxes(DialogResult.OK, delegate { TestEnv.Click(a, "soundPlayButton"); }) + "\n";
					TestEnv.Set(a, "soundPathTextBox", wav);
					// Valid now, so the dialog closes with no box and the line reads "@0".
					seen += ok(0);
				});
			Assert.AreEqual("表示名が入力されていません。@0\n入力した表示名はすでに登録されています。@0\n" +
				"POP3サーバが指定されていません。@0\nPOP3サーバのポートに半角数字以外の文字が使用されています。@0\n" +
				"POP3サーバのポートに半角数字以外の文字が使用されています。@0\nユーザー名が入力されていません。@0\n" +
				"パスワードが入力されていません。@0\nサウンドファイルが指定されていません。@1\nサウンドファイルのパスが不正です。@1\n" +
				"サウンドファイルのパスが不正です。\n@0\n", seen);

			// Editing an account under its own name is no duplicate.
			((CheckedListBox)TestEnv.Get(d, "accountCheckedListBox")).SelectedIndex = 0;
			Assert.AreEqual("", TestEnv.AnswerBoxes(DialogResult.OK, delegate {
				// The edited account keeps its own name "A", and no duplicate box appears.
				TestEnv.Drive(delegate { TestEnv.Click(d, "accountEditButton"); }, delegate(Form a) { TestEnv.Click(a, "okButton"); });
			}));
			TestEnv.Click(d, "okButton");
			TestEnv.Click(form, "exitMenuItem");
			// B was added after A, so it is saved at index 1.
			Account b = new AccountManager().GetAccount(1);
			Assert.AreEqual("B 110 u p True " + wav, b.DisplayName + " " + b.Port + " " + b.User + " " + b.Password + " " + b.IsSoundPlay + " " + b.SoundFilePath);
		}

		[Test]
		public void FilterInputRefusesBadConditionsAndDeleteDropsATypedHeaderName()
		{
			// Two user-added headers; X-Old is deleted below and X-Keep must survive the rewrite.
			File.WriteAllText(TestEnv.Dir + "ExtHeader.xml", "<?xml version=\"1.0\"?><ExtendHeaders><Header>X-Old</Header><Header>X-Keep</Header></ExtendHeaders>");
			MailFilterManager m = new MailFilterManager();
			m.NotifyFilterList.Add(TestEnv.Group("Boss", "From", "boss@"));
			// A group ticked off and then cancelled stays as it was.
			FilterSettingDialog fd = new FilterSettingDialog();
			fd.MailFilterManager = m;
			// Shown modelessly, so the test can press its buttons directly.
			fd.Show();
			((ListView)TestEnv.Get(fd, "notifyListView")).Items[0].Checked = false;
			TestEnv.Click(fd, "cancelButton");
			fd.Dispose();
			// Cancel does not apply the unticked box to the group.
			Assert.IsTrue(((MailFilterGroup)m.NotifyFilterList[0]).IsUse);
			fd = new FilterSettingDialog();
			fd.MailFilterManager = m;
			fd.Show();
			string seen = "";
			TestEnv.Drive(delegate { TestEnv.Click(fd, "notifyAddButton"); },
				delegate(Form i) {
					Func<string> ok = delegate {
						// Only the first line of the box text is kept for each refusal.
						return TestEnv.AnswerBoxes(DialogResult.OK, delegate { TestEnv.Click(i, "okButton"); }).Split('\n')[0] + "\n";
					};
					seen += ok();
					TestEnv.Set(i, "filterNameTextBox", "Boss");
					// "Boss" is the existing group's name, so it is refused as a duplicate.
					seen += ok();
					TestEnv.Set(i, "filterNameTextBox", "New");
					seen += ok();
					TestEnv.Set(i, "valueTextBoxA", "x");
					// Index 2 is the equals condition, which the body entry does not allow.
					TestEnv.Set(i, "conditionComboBoxA", 2);
					seen += ok();
					// A header name typed over the body entry is a header: the refusal is the regex one.
					TestEnv.Set(i, "nameComboBoxA", "X-Typed");
					// The condition is set again after typing the header name, with regex then
					// ticked, to reach the regex-specific refusal.
					TestEnv.Set(i, "conditionComboBoxA", 2);
					TestEnv.Set(i, "regexCheckBoxA", true);
					seen += ok();
					TestEnv.Set(i, "conditionComboBoxA", 0);
					// "(" is not a valid regular expression.
					TestEnv.Set(i, "valueTextBoxA", "(");
					seen += ok();
					TestEnv.Set(i, "valueTextBoxA", "x");
					// Switching B on makes its empty value a refusal of its own.
					TestEnv.Set(i, "useCheckBoxB", true);
					seen += ok();
					// Delete on a header name a user added removes it; on a built-in one it does nothing.
					TestEnv.Set(i, "nameComboBoxA", FilterInputDialog.HEADER_NAMES.Length);
					// The index right after the built-in names holds the first header from the
					// file, X-Old, so Delete removes it.
					TestEnv.Call(i, "nameComboBoxA_KeyDown", i, new KeyEventArgs(Keys.Delete));
					TestEnv.Set(i, "nameComboBoxA", 1);
					// Index 1 is a built-in name, so this Delete changes nothing.
					TestEnv.Call(i, "nameComboBoxA_KeyDown", i, new KeyEventArgs(Keys.Delete));
					// One item fewer than before: the built-in names plus X-Keep, which gives
					// HEADER_NAMES.Length + 1.
					seen += ((ComboBox)TestEnv.Get(i, "nameComboBoxA")).Items.Count;
					TestEnv.Click(i, "cancelButton");
				});
			Assert.AreEqual("フィルタ名が入力されていません\n同名のフィルタが存在します\nヘッダー値が入力されていません(条件A)\n" +
				"本文に選択したフィルタの条件を指定することはできません(条件A)\n正規表現使用時には選択したフィルタの条件を指定することはできません(条件A)\n" +
				"ヘッダー値が不正です(条件A)\nヘッダー値が入力されていません(条件B)\n" + (FilterInputDialog.HEADER_NAMES.Length + 1), seen);
			ListView groups = (ListView)TestEnv.Get(fd, "notifyListView");
			groups.Items[0].Selected = true;
			// Answered Yes, so the group leaves the list.
			Assert.AreEqual("選択したフィルタを削除しますか？", TestEnv.AnswerBoxes(DialogResult.Yes, delegate { TestEnv.Click(fd, "notifyDelButton"); }));
			Assert.AreEqual(0, groups.Items.Count);
			TestEnv.Click(fd, "okButton");
			// The group is removed from the manager only on OK.
			Assert.AreEqual(0, m.NotifyFilterList.Count);
			fd.Dispose();
			// Dropping the typed header is saved to ExtHeader.xml; the cancelled X-Typed was never
			// added.
			string ext = File.ReadAllText(TestEnv.Dir + "ExtHeader.xml");
			Assert.IsFalse(ext.Contains("X-Old"));
			StringAssert.Contains("<Header>X-Keep</Header>", ext);
		}

		[Test]
		public void AccountsMovedTickedEditedAndDeletedAreSavedWithTheirFilters()
		{
			TestEnv.SaveAccounts("A", "B", "C");
			MainForm form = TestEnv.StartMain();
			SettingDialog d = TestEnv.OpenSetting(form);
			TestEnv.Set(d, "tabControl", 1);
			CheckedListBox list = (CheckedListBox)TestEnv.Get(d, "accountCheckedListBox");
			// A, B, C; moving C up gives A, C, B, and moving A down then gives C, A, B.
			list.SelectedIndex = 2;
			TestEnv.Click(d, "accountUpButton");
			list.SelectedIndex = 0;
			TestEnv.Click(d, "accountDownButton");
			// Row 0 is now C, which becomes unticked; row 1 is A, renamed to A2 below.
			list.SetItemChecked(0, false);
			list.SelectedIndex = 1;
			TestEnv.Drive(delegate { TestEnv.Click(d, "accountEditButton"); },
				delegate(Form a) { TestEnv.Set(a, "nameTextBox", "A2"); TestEnv.Click(a, "okButton"); });
			Assert.AreEqual("C- A2+ B+", TestEnv.Row(list, 0) + " " + TestEnv.Row(list, 1) + " " + TestEnv.Row(list, 2));
			list.SelectedIndex = 2;
			// No keeps all three rows; the second click, answered Yes, removes B.
			Assert.AreEqual("選択したアカウントを削除しますか？", TestEnv.AnswerBoxes(DialogResult.No, delegate { TestEnv.Click(d, "accountDelButton"); }));
			Assert.AreEqual(3, list.Items.Count);
			TestEnv.AnswerBoxes(DialogResult.Yes, delegate { TestEnv.Click(d, "accountDelButton"); });
			Assert.AreEqual(2, list.Items.Count);
			TestEnv.Click(d, "okButton");
			TestEnv.Click(form, "exitMenuItem");

			AccountManager am = new AccountManager();
			ArrayList accounts = am.GetAccountList();
			ArrayList managers = am.GetMailFilterManagerList();
			Assert.AreEqual(2, accounts.Count);
			// With one account fewer, the third account folder is removed, not left behind.
			Assert.IsFalse(Directory.Exists(TestEnv.Dir + "ACCOUNT/Account2"));
			// Filter managers followed their accounts through the moves: C keeps fC and A2 keeps
			// fA.
			string[] expect = { "C False fC", "A2 True fA" };
			for (int i = 0; i < 2; i++) {
				Account a = (Account)accounts[i];
				MailFilterGroup g = (MailFilterGroup)((MailFilterManager)managers[i]).NotifyFilterList[0];
				Assert.AreEqual(expect[i], a.DisplayName + " " + a.IsUse + " " + g.GroupName);
			}
		}
	}
}
