using System.Collections;

namespace com.ZensaRo.MailCheckIt
{
	/// <summary>
	/// A group starts unused with an empty filter list; the list is created up front so callers can
	/// add to it without a null check.
	/// </summary>
	internal class MailFilterGroup
	{
		// デフォルトだと対象としない
		private bool isUse = false;

		// 条件組み合わせ名
		private string groupName = "";

		// 条件ﾌｨﾙﾀﾘｽﾄ
		private ArrayList filterList = new ArrayList();

		// 条件
		// 0 : すべての条件に合致した場合は対象とする
		// 1 : どれか一つでも合致した場合は対象とする
		private int combination = 0;

		internal MailFilterGroup()
		{
		}

		internal bool IsUse
		{
			get { return isUse; }
			set { isUse = value; }
		}

		internal string GroupName
		{
			get { return groupName; }
			set { groupName = value; }
		}

		/// <summary>
		/// The list is untyped, so nothing stops non-filter items from being added.
		/// </summary>
		internal ArrayList FilterList
		{
			get { return filterList; }
			set { filterList = value; }
		}

		/// <summary>
		/// Any int is accepted; only 0 and 1 are described above.
		/// </summary>
		internal int Combination
		{
			get { return combination; }
			set { combination = value; }
		}

		/// <summary>
		/// A copy with copies of its filters, to be edited without touching this group.
		/// </summary>
		internal MailFilterGroup Clone()
		{
			MailFilterGroup group = (MailFilterGroup)MemberwiseClone();
			group.filterList = new ArrayList();
			foreach (MailFilter filter in filterList)
			{
				group.filterList.Add(filter.Clone());
			}
			return group;
		}
	}
}
