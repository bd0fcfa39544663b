/*
 * A list view row bound to a MailFilterGroup, showing IsUse as its check box and the group name in
 * its second column.
 */
using System.Windows.Forms;

namespace com.ZensaRo.MailCheckIt
{
	internal class FilterGroupListViewItem : ListViewItem
	{
		internal MailFilterGroup MailFilterGroup
		{
			get { return this.mailFilterGroup; }
			set
			{
				this.mailFilterGroup = value;
				this.Checked = mailFilterGroup.IsUse;
				// Assigning a group again rewrites column 1 rather than adding another column.
				if (this.SubItems.Count == 1)
				{
					this.SubItems.Add(this.mailFilterGroup.GroupName);
				}
				else
				{
					this.SubItems[1].Text = this.mailFilterGroup.GroupName;
				}
			}
		}

		internal FilterGroupListViewItem()
		{
		}

		private MailFilterGroup mailFilterGroup;
	}
}
