/*
 * Holds one part as three strings (header, content and footer), each read or replaced through a
 * property without checks.
 */
using Encoding = System.Text.Encoding;

namespace com.ZensaRo.MailCheckIt
{
	/// <summary>
	/// MultiPart の概略の説明です。
	/// </summary>
	internal class MultiPart
	{
		internal string Header
		{
			get
			{
				return header;
			}
			set
			{
				header = value;
			}
		}
		internal string Content
		{
			get
			{
				return content;
			}
			set
			{
				content = value;
			}
		}
		internal string Footer
		{
			get
			{
				return footer;
			}
			set
			{
				footer = value;
			}
		}

		/// <summary>
		/// Each field starts empty, so an unset property returns an empty string, not null.
		/// </summary>
		private string header = "";
		private string content = "";
		private string footer = "";

		internal MultiPart()
		{
		}
	}
}
