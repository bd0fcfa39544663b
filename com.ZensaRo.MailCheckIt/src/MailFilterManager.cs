/*
 * Keeps three separate lists of conditions: mail to notify, mail not to notify and mail to delete.
 * They are exposed as public read-write properties, with a public parameterless constructor, so
 * XML serialization can read and write them.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace com.ZensaRo.MailCheckIt
{
	[Serializable()]
	public class MailFilterManager
	{
		// 通知する条件
		private ArrayList notifyFilterList = new ArrayList();
		// 通知しない条件
		private ArrayList notNotifyFilterList = new ArrayList();
		// 削除する条件
		private ArrayList deleteFilterList = new ArrayList();

		public MailFilterManager()
		{
		}
		
		/// <summary>
		/// The getters return the live lists, so callers who edit them change this manager
		/// directly.
		/// </summary>
		public ArrayList NotifyFilterList
		{
			get
			{
				return notifyFilterList;
			}
			set
			{
				notifyFilterList = value;
			}
		}

		public ArrayList NotNotifyFilterList
		{
			get
			{
				return notNotifyFilterList;
			}
			set
			{
				notNotifyFilterList = value;
			}
		}

		public ArrayList DeleteFilterList
		{
			get
			{
				return deleteFilterList;
			}
			set
			{
				deleteFilterList = value;
			}
		}
	}
}
