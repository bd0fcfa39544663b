/*
 * Checks the rules the mail check depends on, without the tray program. Filter conditions and
 * group combination codes are tested by calling POP3Manager's private DoMailFilterCheck on one
 * fixed mail. The list row test builds a MailListViewItem from parsed headers under a set time
 * zone. The decoding test delivers raw byte mails in several charsets and transfer encodings to a
 * local server, fetches them in one POP3 session and compares the decoded subjects and bodies.
 */
using System;
using System.Collections;
using System.Text;
using NUnit.Framework;

namespace com.ZensaRo.MailCheckIt.Tests
{
	/// <summary>The rules the mail check rests on: filter conditions, combination codes, decoding of fetched mail.</summary>
	[TestFixture]
	public class MailRuleTests
	{
		/// <summary>
		/// The header name the filter dialog uses for the body entry; a filter with this name is
		/// tested against the content, not a header.
		/// </summary>
		static readonly string BODY = FilterInputDialog.CONTENT_FILTER_NAME;

		static bool Check(MailFilterGroup group)
		{
			MailInfo mail = new MailInfo();
			mail.Header = "From: Alice <alice@example.com>\r\nSubject: Hello World\r\n\r\n";
			// The filter check reads headers from the parsed hash, so it must be filled from
			// Header.
			mail.MailInfoHash = MailDecodeManager.DoParseHeader(mail.Header);
			mail.Content = "本文 body text\r\n";
			// A fresh POP3Manager works here because the check uses only the group and mail passed
			// in.
			return (bool)TestEnv.Call(new POP3Manager(), "DoMailFilterCheck", group, mail);
		}

		[Test]
		public void EachFilterConditionMatches()
		{
			// header, value, condition (0 contains .. 5 ends), case-free, regex, header absent, expected
			object[,] rows = {
				{ "Subject", "World", 0, false, false, false, true }, { "Subject", "world", 0, false, false, false, false },
				{ "Subject", "world", 0, true, false, false, true }, { "subject", "Hello", 0, false, false, false, true },
				{ "Subject", "World", 1, false, false, false, false }, { "Subject", "xyz", 1, false, false, false, true },
				{ "Subject", "Hello World", 2, false, false, false, true }, { "Subject", "Hello", 2, false, false, false, false },
				{ "Subject", "hello world", 2, true, false, false, true }, { "Subject", "Hello", 3, false, false, false, true },
				{ "Subject", "Hello World", 3, false, false, false, false }, { "Subject", "Hello", 4, false, false, false, true },
				{ "Subject", "World", 4, false, false, false, false }, { "From", "@example.com>", 5, false, false, false, true },
				{ "From", "Alice", 5, false, false, false, false }, { "Subject", "^H.*d$", 0, false, true, false, true },
				{ "Subject", "^W", 0, false, true, false, false }, { "Subject", "^W", 1, false, true, false, true },
				{ "Subject", "^hello\\sw", 0, true, true, false, true },
				{ "X-Spam", "", 0, false, false, true, true }, { "Subject", "", 0, false, false, true, false },
				{ "X-Spam", "a", 1, false, false, false, false },
				{ BODY, "本文", 0, false, false, false, true }, { BODY, "BODY", 0, false, false, false, false },
				{ BODY, "BODY", 0, true, false, false, true }, { BODY, "b.dy", 0, false, true, false, true },
				{ BODY, "本文", 1, false, false, false, false }, { BODY, "xyz", 1, false, false, false, true },
			};
			// Failing row indexes are gathered so one assertion reports every wrong row.
			string failed = "";
			for (int i = 0; i < rows.GetLength(0); i++) {
				MailFilter f = TestEnv.Rule((string)rows[i, 0], (string)rows[i, 1], (int)rows[i, 2], (bool)rows[i, 3], (bool)rows[i, 4], (bool)rows[i, 5]);
				// Each rule is wrapped in a group with combination 0, which EachCombinationCode
				// shows uses filter A alone.
				if (Check(TestEnv.Group("g", 0, f)) != (bool)rows[i, 6]) failed += " row" + i;
			}
			Assert.AreEqual("", failed);
		}

		[Test]
		public void EachCombinationCode()
		{
			// Expected result of each code for A, B, C = (bit 4, bit 2, bit 1) of 0..7.
			string[] codes = { "0:00001111", "10:00000011", "11:00111111", "20:00000101", "21:01011111",
				"30:00000001", "31:01010111", "32:00010101", "33:01111111", "12:00000000" };
			// Each entry is the code, a colon and eight results for abc = 0..7. For example,
			// "31:01010111" is true at 1, 3, 5, 6 and 7, which is (A and B) or C; "12" matches
			// nothing.
			foreach (string code in codes) {
				string got = "";
				for (int abc = 0; abc < 8; abc++) {
					MailFilter[] f = new MailFilter[3];
					// Filter k gets the matching value "Hello" when bit 4 >> k of abc is set, so
					// abc 5 (binary 101) makes A and C match and B fail.
					for (int k = 0; k < 3; k++) f[k] = TestEnv.Rule("Subject", (abc & (4 >> k)) != 0 ? "Hello" : "xyz", 0, false, false, false);
					got += Check(TestEnv.Group("g", int.Parse(code.Split(':')[0]), f)) ? "1" : "0";
				}
				// The code is kept in the compared string so that a failure shows which code
				// broke.
				Assert.AreEqual(code, code.Split(':')[0] + ":" + got);
			}
		}

		[Test]
		public void ListRowsMarkCopiedSendersAndShowDatesInTheLocalTimeOfTheirDay()
		{
			string rows = "";
			// The zone is pinned so that the expected local times do not depend on the machine
			// running the test.
			TestEnv.InZone("Europe/Berlin", delegate {
				// The first mail has an empty From and a Cc; the second has a plain From. Both are
				// sent at 12:00 UTC, one in summer and one in winter.
				foreach (string head in new string[] { "From: \r\nCc: b@example.com\r\nDate: Wed, 1 Jul 2026 12:00:00 +0000\r\n", "From: a@example.com\r\nDate: Mon, 14 Dec 2026 12:00:00 +0000\r\n" }) {
					MailInfo mail = new MailInfo();
					mail.MailInfoHash = MailDecodeManager.DoParseHeader(head + "\r\n");
					// Set so that the item has a size to show as well.
					mail.MailLength = "1";
					MailListViewItem item = new MailListViewItem();
					item.MailInfo = mail;
					// SubItems 3 and 4 are the sender and date columns; the copied sender shows as
					// "* ".
					rows += item.SubItems[3].Text + "," + item.SubItems[4].Text + "|";
				}
			});
			// Summer time in Berlin is +0200, winter time +0100.
			Assert.AreEqual("* ,2026/07/01 14:00:00|a@example.com,2026/12/14 13:00:00|", rows);
		}

		/// <summary>
		/// Builds the raw mail bytes: an ASCII header with a From line and Message-ID &lt;id@t&gt;,
		/// a blank line, and then the body in the given encoding, with every LF turned into CRLF.
		/// </summary>
		static byte[] Mail(string id, string head, Encoding enc, string body)
		{
			// head.Replace adds the CR to the test's LF-joined header lines.
			byte[] h = Encoding.ASCII.GetBytes("From: t@example.com\r\nMessage-ID: <" + id + "@t>\r\n" + head.Replace("\n", "\r\n") + "\r\n\r\n");
			// Encoded separately from the header, because only the body may contain non-ASCII
			// bytes such as ISO-2022-JP or Shift_JIS.
			byte[] b = enc.GetBytes(body.Replace("\n", "\r\n") + "\r\n");
			byte[] all = new byte[h.Length + b.Length];
			h.CopyTo(all, 0);
			b.CopyTo(all, h.Length);
			return all;
		}

		[Test]
		public void FetchedMailsAreDecoded()
		{
			// Mails whose Content-Transfer-Encoding is base64 or quoted-printable already have an
			// ASCII body; the others are stored in the charset their header names.
			Encoding jis = Encoding.GetEncoding("iso-2022-jp");
			Encoding ascii = Encoding.ASCII;
			using (Pop3Server server = new Pop3Server()) {
				Account a = server.AddUser("dec", "carol", "pw", false);
				// The subject is built at run time as an ISO-2022-JP base64 encoded word, and the
				// body is sent as 7bit.
				TestEnv.DeliverBytes(server, "carol", Mail("jis", "Subject: =?ISO-2022-JP?B?" + Convert.ToBase64String(jis.GetBytes("日本語の件名")) + "?=\nContent-Type: text/plain; charset=ISO-2022-JP\nContent-Transfer-Encoding: 7bit",
					jis, "こんにちは 世界\n二行目です"));
				TestEnv.DeliverBytes(server, "carol", Mail("b64", "Subject: base64\nContent-Type: text/plain; charset=UTF-8\nContent-Transfer-Encoding: base64",
					ascii, Convert.ToBase64String(Encoding.UTF8.GetBytes("ユニコード本文"))));
				// Each "=" at a line end is a soft line break to be joined, and =3D and =E9 are
				// hex escapes.
				TestEnv.DeliverBytes(server, "carol", Mail("qp", "Subject: =?ISO-8859-1?Q?caf=E9_cr=E8me?=\nContent-Type: text/plain; charset=ISO-8859-1\nContent-Transfer-Encoding: quoted-printable",
					ascii, "a long line that =\ncontinues =3D here caf=E9"));
				// A multipart mail with a text part and a base64 attachment part; the outer header
				// names the boundary XYZ.
				TestEnv.DeliverBytes(server, "carol", Mail("multi", "Subject: attached\nMIME-Version: 1.0\nContent-Type: multipart/mixed; boundary=\"XYZ\"",
					jis, "--XYZ\nContent-Type: text/plain; charset=ISO-2022-JP\nContent-Transfer-Encoding: 7bit\n\n添付のテスト\n--XYZ\n"
					+ "Content-Type: application/octet-stream; name=\"a.bin\"\nContent-Transfer-Encoding: base64\nContent-Disposition: attachment; filename=\"a.bin\"\n\nAAECAw==\n--XYZ--"));
				TestEnv.DeliverBytes(server, "carol", Mail("sjis", "Subject: sjis\nContent-Type: text/plain; charset=Shift_JIS\nContent-Transfer-Encoding: 8bit",
					Encoding.GetEncoding("Shift_JIS"), "テスト 本文 です"));

				// One session: connect, log in, list, then RETR each mail; QUIT with nothing
				// deleted leaves the mailbox as it was.
				POP3Manager m = new POP3Manager();
				m.Account = a;
				m.DoConnect();
				m.DoLogin();
				Hashtable byId = new Hashtable();
				foreach (MailInfo mail in m.DoList()) {
					m.DoRetr4Content(mail);
					// Parsed header names are upper-case keys with a list of values; the first
					// Message-ID is used as the key.
					byId[((ArrayList)mail.MailInfoHash["MESSAGE-ID"])[0]] = mail;
				}
				m.DoQuit();
				m.DoDisConnect();

				MailInfo j = (MailInfo)byId["<jis@t>"];
				Assert.AreEqual("日本語の件名", ((ArrayList)j.MailInfoHash["SUBJECT"])[0]);
				// Line breaks are CRLF after decoding, and the body ends with one.
				Assert.AreEqual("こんにちは 世界\r\n二行目です\r\n", j.Content);
				// StartsWith, since only the start of the decoded base64 text is checked.
				StringAssert.StartsWith("ユニコード本文", ((MailInfo)byId["<b64@t>"]).Content);
				MailInfo q = (MailInfo)byId["<qp@t>"];
				Assert.AreEqual("café crème", ((ArrayList)q.MailInfoHash["SUBJECT"])[0]);
				// The soft break joins "that " and "continues", =3D becomes "=" and =E9 becomes é.
				Assert.AreEqual("a long line that continues = here café\r\n", q.Content);
				MailInfo multi = (MailInfo)byId["<multi@t>"];
				// The attachment part sets the flag while the text part still reaches Content.
				Assert.IsTrue(multi.Attachment);
				StringAssert.Contains("添付のテスト", multi.Content);
				Assert.AreEqual("テスト 本文 です\r\n", ((MailInfo)byId["<sjis@t>"]).Content);
			}
		}
	}
}
