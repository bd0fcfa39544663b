/*
 * Carries what is known about one received message, from its header text and body to its
 * Message-ID, along with the filter outcome in FilterState and the name of the condition behind
 * it. Each property only reads or writes its field.
 */
using System.Collections;

namespace com.ZensaRo.MailCheckIt
{
	internal class MailInfo
	{
		// フィルタ状態を設定するためのフィールド
		/// <summary>通知する状態</summary>
		internal static readonly int NOTIFY_MAIL = 0;
		/// <summary>通知しない状態</summary>
		internal static readonly int NOT_NOTIFY_MAIL = 1;
		/// <summary>削除する状態</summary>
		internal static readonly int DELETE_MAIL = 2;
		/// <summary>通知した状態</summary>
		internal static readonly int NOTIFYED_MAIL = 3;

		/// <summary>
		/// The number, account name and length are kept as text and stay null until set; nothing
		/// here parses them.
		/// </summary>
		private string mailNo = null;
		private string accountName = null;
		private string mailLength = null;

		// メールの状態
		private int filterState = MailInfo.NOTIFY_MAIL;

		/// <summary>
		/// Starts null and no table is created here, so MailInfoHash returns null until one is
		/// assigned.
		/// </summary>
		private Hashtable mailInfoHash = null;

		// 送信元と件名が入る
		private string header = null;
		// メールの本文
		private string content = null;

		// 添付ファイルの有無
		private bool attachment = false;

		// 削除を行うかどうか
		private bool isDoDelete = false;

		// フィルタ条件名
		private string filterCondition = "なし";

		// 受信したメールのMessage-ID
		private string messageID = null;

		internal MailInfo()
		{
		}

		internal string Header
		{
			get { return header; }
			set { header = value; }
		}

		internal string Content
		{
			get { return content; }
			set { content = value; }
		}
		/// <summary>
		/// Accepts any int; the four static values above run from 0 to 3. Because they are static
		/// readonly rather than const, they can't be used as switch case labels.
		/// </summary>
		internal int FilterState
		{
			get { return filterState; }
			set { filterState = value; }
		}
		internal string MailNo
		{
			get { return mailNo; }
			set { mailNo = value; }
		}
		internal string MailLength
		{
			get { return mailLength; }
			set { mailLength = value; }
		}
		internal Hashtable MailInfoHash
		{
			get { return mailInfoHash; }
			set { mailInfoHash = value; }
		}
		internal bool Attachment
		{
			get { return attachment; }
			set { attachment = value; }
		}

		internal string AccountName
		{
			set { accountName = value; }
			get { return accountName; }
		}

		internal bool IsDoDelete
		{
			get { return isDoDelete; }
			set { isDoDelete = value; }
		}

		internal string FilterCondition
		{
			get { return filterCondition; }
			set { filterCondition = value; }
		}

		internal string MessageID
		{
			get { return messageID; }
			set { messageID = value; }
		}
	}
}
