using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace com.ZensaRo.MailCheckIt.Tests
{
	/// <summary>The programs' folder (Application.StartupPath = tests/bin) and helpers to drive their forms.</summary>
	internal static partial class TestEnv
	{
		internal static readonly string Dir = Application.StartupPath + Path.DirectorySeparatorChar;

		/// <summary>Puts the folder back to the state of a fresh install.</summary>
		internal static void Fresh()
		{
			foreach (string f in Directory.GetFiles(Dir + "fresh"))
				File.Copy(f, Dir + Path.GetFileName(f), true);
			if (Directory.Exists(Dir + "ACCOUNT")) Directory.Delete(Dir + "ACCOUNT", true);
			foreach (string f in Directory.GetFiles(Dir + "LOGS")) File.Delete(f);
			File.Delete(Dir + "ExtHeader.xml");
			File.Delete(Dir + "LogViewer.resources");
		}

		internal static object Get(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
		}

		internal static object Call(object o, string name, params object[] args)
		{
			return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
		}

		/// <summary>Clicks a button or menu item of a form the way a user does.</summary>
		internal static void Click(object o, string name)
		{
			object c = Get(o, name);
			if (c is Button) ((Button)c).PerformClick(); else ((MenuItem)c).PerformClick();
		}

		/// <summary>
		/// Runs action; every message box it opens is answered with the given result and its
		/// text is returned (boxes joined by "|").
		/// </summary>
		internal static string AnswerBoxes(DialogResult answer, Action action, int afterMs = 50)
		{
			string texts = "";
			Timer timer = new Timer();
			timer.Interval = afterMs;
			timer.Tick += delegate {
				foreach (Form f in Application.OpenForms) {
					if (f.GetType().Name == "MessageBoxForm" && f.Visible) {
						texts += (texts.Length > 0 ? "|" : "") + BoxText(f);
						f.DialogResult = answer;
						break;
					}
				}
			};
			timer.Start();
			try { action(); } finally { timer.Stop(); timer.Dispose(); }
			return texts;
		}

		/// <summary>Runs action with the local time zone set to zone (Mono keeps the zone it read first).</summary>
		internal static void InZone(string zone, Action action)
		{
			string old = Environment.GetEnvironmentVariable("TZ");
			SetZone(zone);
			try { action(); } finally { SetZone(old); }
		}

		static void SetZone(string zone)
		{
			Environment.SetEnvironmentVariable("TZ", zone);
			TimeZoneInfo.ClearCachedData();
			typeof(TimeZone).GetField("currentTimeZone", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		static string BoxText(Form box)
		{
			return (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
		}
	}
}
