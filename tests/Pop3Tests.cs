/*
 * Logs in once with USER/PASS and once with APOP against the local server and lists each mailbox.
 */
using System;
using System.Collections;
using NUnit.Framework;

namespace com.ZensaRo.MailCheckIt.Tests
{
	[TestFixture]
	public class Pop3Tests
	{
		[Test]
		public void UserPassAndApopLogInAndList()
		{
			using (Pop3Server server = new Pop3Server()) {
				Account plain = server.AddUser("plain", "alice", "secret1", false);
				Account apop = server.AddUser("apop", "bob", "secret2", true);
				server.Deliver("alice", "From: a@example.com", "Subject: one", "Message-ID: <1@example.com>", "", "body");
				foreach (Account a in new Account[] { plain, apop }) {
					POP3Manager m = new POP3Manager();
					m.Account = a;
					m.DoConnect();
					if (a.IsAPOP) m.DoAPOPLogin(); else m.DoLogin();
					ArrayList list = m.DoList();
					// Only alice received a mail, so bob's APOP session lists none.
					Assert.AreEqual(a.IsAPOP ? 0 : 1, list.Count);
					m.DoQuit();
					m.DoDisConnect();
				}
			}
		}
	}
}
