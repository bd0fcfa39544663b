/*
 * Holds one header-matching rule as plain settings: whether it applies, which header to test, the
 * value sought, the mode in Condition, and whether that value is literal or a regular expression.
 * It does no matching itself; MailFilterGroup keeps these in its FilterList.
 */
using System;

namespace com.ZensaRo.MailCheckIt
{
	[Serializable()]
	internal class MailFilter
	{
		// デフォルトでは、対象としない
		private bool isUse = false;

		// ヘッダー名
		private string headerName = "";
		// この値が含まれていない場合に対象とする
		private bool isNotContainName = false;

		// ヘッダーの内容
		private string headerValue = "";

		// 対象とする条件
		// 0 : 含む
		// 1 : 含まない
		// 2 : 全て
		private int condition = 0;

		// 値そのものか
		private bool isEquation = false;
		// 正規表現か
		private bool isRegex = false;

		internal MailFilter()
		{
		}

		internal bool IsUse
		{
			get { return isUse; }
			set { isUse = value; }
		}
		internal string HeaderName
		{
			get { return headerName; }
			set { headerName = value; }
		}
		internal bool IsNotContainName
		{
			get { return isNotContainName; }
			set { isNotContainName = value; }
		}
		internal string HeaderValue
		{
			get { return headerValue; }
			set { headerValue = value; }
		}
		internal int Condition
		{
			get { return condition; }
			set { condition = value; }
		}
		internal bool IsEquation
		{
			get { return isEquation; }
			set { isEquation = value; }
		}
		internal bool IsRegex
		{
			get { return isRegex; }
			set { isRegex = value; }
		}

		/// <summary>
		/// A shallow copy is enough because every field is a bool, int or immutable string, so the
		/// copy shares nothing editable with the original.
		/// </summary>
		internal MailFilter Clone()
		{
			return (MailFilter)MemberwiseClone();
		}
	}
}
