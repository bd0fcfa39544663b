/*
 * Holds one mail cut out of a log file as settable fields: the account name, an attachment flag, a
 * header table, and the separator, header and body text. Every field starts empty, false or as an
 * empty table, so nothing reads as null until a caller assigns null.
 */
using System.Collections;

namespace com.ZensaRo.MailCheckIt.LogViewer
{
	/// <summary>
	/// ログファイルから切り出した1通分のメール
	/// </summary>
	class Mail
	{
		// アカウント名 (区切り行から取得できない場合は空)
		private string account = "";
		// 添付ファイルの有無
		private bool attachment = false;
		// ヘッダ名 (大文字) をキーとしたヘッダ値の一覧
		private Hashtable headerHash = new Hashtable();
		// 区切り行、ヘッダ、本文 (ヘッダのみのログでは本文は空)
		private string splitText = "";
		private string headerText = "";
		private string contentText = "";

		internal string Account
		{
			get { return account; }
			set { account = value; }
		}
		internal bool Attachment
		{
			get { return attachment; }
			set { attachment = value; }
		}
		internal Hashtable HeaderHash
		{
			get { return headerHash; }
			// Assigning replaces the whole table rather than merging into it.
			set { headerHash = value; }
		}
		internal string SplitText
		{
			get { return splitText; }
			set { splitText = value; }
		}
		internal string HeaderText
		{
			get { return headerText; }
			set { headerText = value; }
		}
		internal string ContentText
		{
			get { return contentText; }
			set { contentText = value; }
		}
	}
}
