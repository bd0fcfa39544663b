/*
 * Compares ListView rows for column sorting, using the column and direction held in its three
 * properties, which must be set before each sort. When HasCheckBox is set and ColumIndex is 0,
 * rows are ordered by their Checked state; otherwise they are ordered by the text of subitem
 * ColumIndex.
 */
using System.Collections;
using System.Windows.Forms;
using System;

namespace com.ZensaRo.MailCheckIt
{
	/// <summary>
	/// Summary description for ListViewColumComparer.
	/// </summary>
	internal class ListViewColumComparer:IComparer
	{
		#region プロパティ

		// CheckBoxがついているかどうかのプロパティ
		internal bool HasCheckBox
		{
			set{ this.hasCheckBox = value; }
			get{ return hasCheckBox; }
		}

		// 昇順 か 降順 かのプロパティ
		internal bool IsAscending
		{
			set{ this.isAscending = value; }
			get{ return isAscending; }
		}

		// ソートするIndexのプロパティ
		internal int ColumIndex
		{
			set{ this.columIndex = value; }
			get{ return columIndex; }
		}

		#endregion

		#region プライベート変数

		private bool	isAscending		= true;
		private int		columIndex		= 0;
		private bool	hasCheckBox		= false;

		#endregion

		#region コンストラクタ

		internal ListViewColumComparer(){}

		#endregion
		public int Compare(Object x, Object y)
		{

			ListViewItem item1 = (ListViewItem)x;
			ListViewItem item2 = (ListViewItem)y;

			// In ascending order a checked row compares greater than an unchecked one, so
			// unchecked rows come first; descending reverses this, and rows with the same state
			// compare equal.
			if( hasCheckBox && columIndex == 0 )
			{
				if( isAscending )
				{
					if( item1.Checked )
					{
						if( item2.Checked )
						{
							return 0;
						}
						else
						{
							return 1;
						}
					}
					else
					{
						if( item2.Checked )
						{
							return -1;
						}
						else
						{
							return 0;
						}
					}
				}
				else
				{
					if( item1.Checked )
					{
						if( item2.Checked )
						{
							return 0;
						}
						else
						{
							return -1;
						}
					}
					else
					{
						if( item2.Checked )
						{
							return 1;
						}
						else
						{
							return 0;
						}
					}
				}
			}
			else
			{
				// ColumIndex must be below each item's SubItems count; descending order swaps the
				// operands instead of negating the result.
				ListViewItem.ListViewSubItem subItem1 = item1.SubItems[ columIndex ];
				ListViewItem.ListViewSubItem subItem2 = item2.SubItems[ columIndex ];

				if( isAscending )
				{
					return subItem1.Text.CompareTo( subItem2.Text );
				}
				else
				{
					return subItem2.Text.CompareTo( subItem1.Text );
				}
			}
		}
	}
}
