/*
 * Stores account settings and per-account mail filters in numbered folders Account0, Account1 and
 * so on under the ACCOUNT folder beside the application, each holding setting.resources and
 * filter.xml. The list readers scan folder numbers from 0 up to the first missing folder, so list
 * index and folder number are the same, and an account list and a filter list read together line
 * up by index. DoAccountListWrite creates folders and removes surplus ones, and the filter writers
 * expect those folders to exist already, so account settings are written before filters. The
 * single-account and single-file methods rethrow failures as a generic exception with a fixed
 * message, dropping the original cause.
 */
using System;
using System.Collections;
using System.IO;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace com.ZensaRo.MailCheckIt
{
    internal class AccountManager
    {
        /// <summary>
        /// Folder name under Application.StartupPath that holds all the numbered account folders.
        /// </summary>
        private const string ACCOUNT_PATH       = "ACCOUNT";
        /// <summary>
        /// Exact text the reader requires in the version attribute of the Filters element; the
        /// writer stamps the same value, so files written here pass the check.
        /// </summary>
        private const string FILTER_FILE_VERSION   = "1.6";


        #region コンストラクタ

        internal AccountManager()
        {
        }

        #endregion


        // アカウント

        /// <summary>
        /// アカウント一覧を取得します。
        /// </summary>
        /// <returns>アカウント一覧</returns>
        internal ArrayList GetAccountList()
        {
            // Scans Account0, Account1 and so on and stops at the first number with no folder; for
            // example with folders Account0, Account1 and Account3 the result has two entries and
            // Account3 is never read.
            ArrayList accountList = new ArrayList();
            try 
            {
                for(int i = 0; ;i++)
                {
                    DirectoryInfo di = new DirectoryInfo(Application.StartupPath + Path.DirectorySeparatorChar + ACCOUNT_PATH + Path.DirectorySeparatorChar + "Account" + i);
                    if (!di.Exists) break;

                    // A folder without a readable setting.resources makes GetAccount throw, which
                    // aborts the whole list rather than skipping that account.
                    accountList.Add(GetAccount(i));
                }
            } 
            catch (Exception)
            {
                throw;
            }
            return accountList;
        }
        
        /// <summary>
        /// 指定した Account 番号のアカウント情報を取得します。
        /// </summary>
        /// <param name="accountNo">Account 番号</param>
        /// <returns>アカウント</returns>
        internal Account GetAccount(int accountNo)
        {
            Account account = null;

            IResourceReader rr = null;
            // Collects every key/value pair in the resource file as text before any property is
            // set, so the order of entries in the file does not matter.
            Hashtable info = new Hashtable();
            try 
            {
                FileInfo fi = new FileInfo(Application.StartupPath + Path.DirectorySeparatorChar + ACCOUNT_PATH + Path.DirectorySeparatorChar +
                        "Account" + accountNo + Path.DirectorySeparatorChar + "setting.resources");
                // A missing settings file is treated as an error, not as an empty account.
                if (fi.Exists)
                {
                    // リソースファイルより、必要な情報を取得しハッシュへ格納。
                    rr = new ResourceReader(fi.FullName);
                    IDictionaryEnumerator id = rr.GetEnumerator();
                    while (id.MoveNext())
                    {
                        // Values are converted with ToString, so IsSoundPlay, which DoAccountWrite
                        // stores as a bool object rather than as text, still arrives as "True" or
                        // "False".
                        string value = id.Value.ToString();
                        // A stored value consisting of a single carriage return reads back as an
                        // empty string; this check runs before the SoundFilePath branch, so such a
                        // value is not unescaped.
                        if (value.Equals("\r"))
                        {
                            value = "";
                        }
                        else if (id.Key.Equals("SoundFilePath"))
                        {
                            // Reverses the separator doubling done when SoundFilePath is written;
                            // the other values are stored as they are.
                            value = value.Replace(Path.DirectorySeparatorChar.ToString() + Path.DirectorySeparatorChar, Path.DirectorySeparatorChar.ToString());
                        }
                        // Add throws on a key that is already present, which would surface as the
                        // generic read error.
                        info.Add(id.Key, value);
                    }

                    // キーを元に、対応する情報をハッシュより取得し、オブジェクトへ設定。
                    account = new Account();

                    // A flag is true only when its stored text equals bool.TrueString ("True")
                    // exactly; "true" or "1" gives false. A key missing from the file makes the
                    // Hashtable indexer return null and ToString throw, so every key must be
                    // present.
                    account.IsUse               = (info["IsUse"].ToString().Equals(bool.TrueString) == true ? true : false);
                    account.DisplayName         = info["DisplayName"].ToString();
                    account.ServerName          = info["ServerName"].ToString();
                    account.Port                = info["Port"].ToString();
                    account.IsAPOP              = (info["IsAPOP"].ToString().Equals(bool.TrueString) == true ? true : false);
                    account.User                = info["User"].ToString();
                    account.Password            = info["Password"].ToString();
                    // If the stored text is not Base64 or cannot be decrypted for the current
                    // Windows user, the exception is swallowed and Password keeps the raw text
                    // read just above.
                    try
                    {
                        // The password is stored encrypted for this user (see DoAccountWrite).
                        account.Password = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(account.Password), null, DataProtectionScope.CurrentUser));
                    }
                    catch (Exception)
                    {
                        // A file written before that holds the password itself.
                    }
                    account.IsDeleteLog         = (info["IsDeleteLog"].ToString().Equals(bool.TrueString) == true ? true : false);
                    account.IsDeleteLogHeaderOnly   = (info["IsDeleteLogHeaderOnly"].ToString().Equals(bool.TrueString) == true ? true : false);
                    account.IsSoundPlay         = (info["IsSoundPlay"].ToString().Equals(bool.TrueString) == true ? true : false);
                    // Already unescaped in the read loop, so this is the ordinary path.
                    account.SoundFilePath       = info["SoundFilePath"].ToString();
                }
                else
                {
                    throw new Exception("アカウントの設定ファイル読込中に例外が発生しました。");;
                }
            } 
            catch (Exception)
            {
                // Every failure above, whether a missing file, a missing key or a bad value,
                // reaches the caller as this one message without the original exception.
                throw new Exception("アカウントの設定ファイル読込中に例外が発生しました。");
            }
            finally
            {
                // Closes the reader whether or not reading succeeded; an error while closing is
                // ignored so it cannot replace the exception already on its way out.
                if (rr != null)
                {
                    try 
                    {
                        rr.Close();
                        rr = null;
                    }
                    catch (Exception){}
                }
            }
            return account;
        }

        /// <summary>
        /// アカウント一覧を保存する
        /// </summary>
        /// <param name="accountList">アカウント一覧</param>
        internal void DoAccountListWrite(ArrayList accountList)
        {
            try 
            {
                // アカウント情報を出力
                for (int i = 0; i < accountList.Count; i++)
                {
                    // Account i is written to folder Account{i}, so list order becomes folder
                    // numbering; removing an entry from the middle shifts every later account down
                    // one folder. All writes happen before any surplus folder is deleted.
                    DoAccountWrite(i, (Account)accountList[i]);
                }

                // 出力した数より後に存在するフォルダを初期化する。
                for(int i = accountList.Count; ;i++)
                {
                    DirectoryInfo di = new DirectoryInfo(Application.StartupPath + Path.DirectorySeparatorChar + ACCOUNT_PATH + Path.DirectorySeparatorChar + "Account" + i);
                    if (!di.Exists) break;

                    di.Delete(true);
                }
            } 
            catch (Exception)
            {
                throw;
            }
        }
        
        // アカウント情報の出力
        internal void DoAccountWrite(int accountNo, Account account)
        {
            IResourceWriter rw = null;
            try
            {
                // 書込み対象のフォルダがない場合、フォルダを作る。
                DirectoryInfo di = new DirectoryInfo(Application.StartupPath + Path.DirectorySeparatorChar + ACCOUNT_PATH + Path.DirectorySeparatorChar + 
                                                                  "Account" + accountNo);
                // Creating the folder here is what lets the filter writer later open filter.xml
                // inside it.
                if (!di.Exists)
                {
                    di.Create();
                }

                // ResourceWriter replaces setting.resources as a whole; the key names written
                // below must match the ones GetAccount looks up.
                rw = new ResourceWriter(Application.StartupPath + Path.DirectorySeparatorChar + ACCOUNT_PATH + Path.DirectorySeparatorChar + 
                                                        "Account" + accountNo + Path.DirectorySeparatorChar +
                                                        "setting.resources");
                // Flags are stored as their ToString text, "True" or "False", which is what
                // GetAccount compares against.
                rw.AddResource("IsUse",                 account.IsUse.ToString());
                rw.AddResource("DisplayName",           account.DisplayName);
                rw.AddResource("ServerName",            account.ServerName);
                rw.AddResource("Port",                  account.Port);
                rw.AddResource("IsAPOP",                account.IsAPOP.ToString());
                rw.AddResource("User",                  account.User);
                // Encrypted for the current user, so the file does not reveal it.
                rw.AddResource("Password",              Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(account.Password), null, DataProtectionScope.CurrentUser)));
                rw.AddResource("IsDeleteLog",           account.IsDeleteLog.ToString());
                rw.AddResource("IsDeleteLogHeaderOnly", account.IsDeleteLogHeaderOnly.ToString());
                rw.AddResource("IsSoundPlay",           account.IsSoundPlay);
                // Doubles every directory separator and GetAccount halves them again; for example
                // a path with three separators is stored with six, and reading turns each pair
                // back into one.
                rw.AddResource("SoundFilePath",         account.SoundFilePath.Replace(Path.DirectorySeparatorChar.ToString(), Path.DirectorySeparatorChar.ToString() + Path.DirectorySeparatorChar));
                // The resource file is produced when the writer is closed, so an error while
                // generating it also lands in the catch below.
                rw.Close();
            } 
            catch (Exception)
            {
                // Any failure, such as an I/O error or a null Password or SoundFilePath rejected
                // by the encoding or Replace calls, is reported only with this message.
                throw new Exception("アカウントの設定ファイル書込み中に例外が発生しました。");
            }
            finally
            {
                // Covers an exception raised before the Close above; when Close already ran, any
                // error from closing again is ignored.
                if (rw != null)
                {
                    try 
                    {
                        rw.Close();
                        rw = null;
                    }
                    catch (Exception){}
                }
            }
        }


        // メールフィルタ

        internal ArrayList GetMailFilterManagerList()
        {
            ArrayList mailFilterManagerList = new ArrayList();
            try 
            {
                // Uses the same folder scan as GetAccountList, so entry i belongs to the account
                // at index i of that list.
                for(int i = 0; ;i++)
                {
                    DirectoryInfo di = new DirectoryInfo(Application.StartupPath + Path.DirectorySeparatorChar + ACCOUNT_PATH + Path.DirectorySeparatorChar + "Account" + i);
                    if (!di.Exists) break;
                    // A numbered folder without filter.xml makes GetMailFilterManager throw and
                    // aborts the whole list.
                    mailFilterManagerList.Add(GetMailFilterManager(i));
                }
            } 
            catch (Exception e)
            {
                throw e;
            }
            return mailFilterManagerList;
        }

        internal MailFilterManager GetMailFilterManager(int accountNo)
        {
            MailFilterManager mailFilterManager = null;
            try 
            {
                FileInfo fi = new FileInfo(Application.StartupPath + Path.DirectorySeparatorChar + ACCOUNT_PATH + Path.DirectorySeparatorChar +
                        "Account" + accountNo + Path.DirectorySeparatorChar + "filter.xml");

				// A missing filter.xml is an error, not an empty filter set.
				if (fi.Exists)
				{
					XmlTextReader xr = null;
					// Created before parsing so that groups can be added to its lists as they are
					// read.
					mailFilterManager = new MailFilterManager();

					try
					{
						FileStream fs = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read, FileShare.Read);
						// Read with the system default encoding, the same one
						// DoMailFilterManagerWrite uses, so non-ASCII names and header values come
						// back unchanged.
						StreamReader sr = new StreamReader(fs, Encoding.Default);
						xr = new XmlTextReader(sr);
						// With no resolver, external resources referenced by the document are not
						// fetched.
						xr.XmlResolver = null;

						// Parser state: group is the current FilterGroup, mailFilter the current
						// Filter, and n the section being read (0 NotifyFilter, 1 NotNotifyFilter,
						// 2 DeleteFilter).
						MailFilterGroup group = null;
                        MailFilter mailFilter = null;
                        int n = 0;
						while (xr.Read())
						{
                            // Only start elements are acted on; end elements and text are skipped,
                            // so nesting is inferred from the order of start tags rather than
                            // checked.
                            if (xr.IsStartElement())
                            {
                                switch (xr.Name)
                                {
                                    case "Filters":
                                    {
                                        string v = xr.GetAttribute("version");
                                        // The version must be exactly the constant; a missing or
                                        // different value stops the read, though the caller only
                                        // sees the generic message from the outer catch. A file
                                        // with no Filters element skips this check.
                                        if (v == null || !v.Equals(FILTER_FILE_VERSION)) throw new Exception("フィルタファイルを新バージョンに変換する必要があります。");
                                        break;
                                    }
                                    case "NotifyFilter":
                                    {
                                        // Entering a section clears group, so a Filter that comes
                                        // before the section's first FilterGroup is rejected
                                        // instead of joining the previous section's last group.
                                        n = 0;
                                        group = null;
                                        break;
                                    }
                                    case "NotNotifyFilter":
                                    {
                                        n = 1;
                                        group = null;
                                        break;
                                    }
                                    case "DeleteFilter":
                                    {
                                        n = 2;
                                        group = null;
                                        break;
                                    }
                                    case "FilterGroup":
                                    {
                                        group = new MailFilterGroup();
                                        group.GroupName = xr.GetAttribute("Name");
                                        // A missing Use or Combination attribute, or text that
                                        // does not parse, throws and ends the whole read.
                                        group.IsUse = bool.Parse(xr.GetAttribute("Use"));
                                        group.Combination = int.Parse(xr.GetAttribute("Combination"));

                                        // Adds the group to the current section's list; if no
                                        // section element has been seen yet, n is still 0 and the
                                        // group goes to NotifyFilterList.
                                        switch (n)
                                        {
                                            case 0: { mailFilterManager.NotifyFilterList.Add(group); break; }
                                            case 1: { mailFilterManager.NotNotifyFilterList.Add(group); break; }
                                            case 2: { mailFilterManager.DeleteFilterList.Add(group); break; }
                                        }
                                        break;
                                    }
                                    case "Filter":
                                    {
                                        if (group == null)
                                        {
                                            throw new Exception("アカウントの設定ファイル読込中に例外が発生しました。");
                                        }

                                        mailFilter = new MailFilter();
                                        group.FilterList.Add(mailFilter);

                                        // Reads the first attribute by position, not by name;
                                        // DoMailFilterManagerWrite writes Use as the Filter's only
                                        // attribute, so the two match.
                                        mailFilter.IsUse = bool.Parse(xr.GetAttribute(0));
                                        break;
                                    }
                                    case "HeaderName":
                                    {
                                        // ReadString returns the element's text; a child element
                                        // seen before any Filter is ignored.
                                        if (mailFilter != null) mailFilter.HeaderName = xr.ReadString();
                                        break;
                                    }
                                    case "HeaderValue":
                                    {
                                        if (mailFilter != null) mailFilter.HeaderValue = xr.ReadString();
                                        break;
                                    }
                                    case "Condition":
                                    {
                                        // Condition must be integer text; anything else throws and
                                        // ends the read.
                                        if (mailFilter != null) mailFilter.Condition = int.Parse(xr.ReadString());
                                        break;
                                    }
                                    case "NotContainHeader":
                                    {
                                        if (mailFilter != null) mailFilter.IsNotContainName = bool.Parse(xr.ReadString());
                                        break;
                                    }
                                    case "Equation":
                                    {
                                        if (mailFilter != null) mailFilter.IsEquation = bool.Parse(xr.ReadString());
                                        break;
                                    }
                                    case "Regex":
                                    {
                                        if (mailFilter != null) mailFilter.IsRegex = bool.Parse(xr.ReadString());
                                        break;
                                    }
                                }
							}
						}
					}
					catch (Exception) 
					{
						throw;
					}
					finally
					{
						// Closes the XML reader after success or failure; errors while closing are
						// ignored.
						if (xr != null)
						{
							try 
							{
								xr.Close();
								xr = null;
							}
							catch (Exception){}
						}
					}
				} 
				else 
				{
					throw new Exception("アカウントの設定ファイル読込中に例外が発生しました。");
				}
			} 
			catch (Exception) 
			{
				// Every failure in this method, including the version mismatch, reaches the caller
				// as this single generic message.
				throw new Exception("アカウントの設定ファイル読込中に例外が発生しました。");
			}
            return mailFilterManager;
        }

        internal void DoMailFilterManagerListWrite(ArrayList mailFilterManagerList)
        {
            try 
            {
                // Writes entry i into folder Account{i}; the folders must already exist, since
                // DoAccountWrite creates them, and nothing here removes filter files beyond the
                // list's length.
                for (int i = 0; i < mailFilterManagerList.Count; i++)
                {
                    DoMailFilterManagerWrite(i, (MailFilterManager)mailFilterManagerList[i]);
                }
            } 
            catch (Exception)
            {
                throw;
            }
        }

        #region メールフィルタを保存
        
        /// <summary>
        /// メールフィルタを保存
        /// </summary>
        /// @param	MailFilterManager	mailFilterManager
        internal void DoMailFilterManagerWrite(int accountNo, MailFilterManager mailFilterManager)
        {
            XmlTextWriter xw = null;
            try 
            {
                // FileMode.Create replaces any existing filter.xml; the folder is not created
                // here, so a missing folder makes this throw.
                FileStream fs = new FileStream(Application.StartupPath + Path.DirectorySeparatorChar + ACCOUNT_PATH + Path.DirectorySeparatorChar +
                        "Account" + accountNo + Path.DirectorySeparatorChar + "filter.xml", FileMode.Create, FileAccess.Write, FileShare.None);
                // System default encoding, matched by the reader.
                xw = new XmlTextWriter(fs, Encoding.Default);
                xw.Formatting = System.Xml.Formatting.Indented;
                // Writes the XML declaration with standalone set to no.
                xw.WriteStartDocument(false);
                xw.WriteStartElement("Filters");
                // Stamps the version GetMailFilterManager checks for.
                xw.WriteAttributeString("version", FILTER_FILE_VERSION);

                # region 通知者リスト

                // Sections are written in the fixed order NotifyFilter, NotNotifyFilter,
                // DeleteFilter, each possibly empty; the reader sorts groups into lists by the
                // section element they follow, so these element names must stay in step with its
                // switch.
                xw.WriteStartElement("NotifyFilter");
                for (int i = 0; i < mailFilterManager.NotifyFilterList.Count; i++)
                {
                    MailFilterGroup group = (MailFilterGroup)mailFilterManager.NotifyFilterList[i];
                    xw.WriteStartElement("FilterGroup");
                        xw.WriteAttributeString("Name",         group.GroupName);
                        xw.WriteAttributeString("Use",          group.IsUse.ToString());
                        // Written as decimal text that the reader parses back with int.Parse.
                        xw.WriteAttributeString("Combination",  group.Combination.ToString());
                        for (int j = 0; j < group.FilterList.Count; j++)
                        {
                            MailFilter mailFilter = (MailFilter)group.FilterList[j];
                            xw.WriteStartElement("Filter");
                                // Use must stay the Filter's first attribute, because the reader
                                // fetches it by index 0.
                                xw.WriteAttributeString("Use",  mailFilter.IsUse.ToString());
                                xw.WriteElementString("HeaderName",         mailFilter.HeaderName);
                                xw.WriteElementString("HeaderValue",        mailFilter.HeaderValue);
                                // XmlConvert gives culture-independent integer text, which
                                // int.Parse on the reading side accepts.
                                xw.WriteElementString("Condition",          XmlConvert.ToString(mailFilter.Condition));
                                xw.WriteElementString("NotContainHeader",   mailFilter.IsNotContainName.ToString());
                                xw.WriteElementString("Equation",           mailFilter.IsEquation.ToString());
                                xw.WriteElementString("Regex",              mailFilter.IsRegex.ToString());
                            xw.WriteEndElement();    // Filter
                            // Each finished element is flushed to the file at once, so after a
                            // failure the file holds everything up to the last flush.
                            xw.Flush();
                        }
                    xw.WriteEndElement();	// FilterGroup
                    xw.Flush();
                }
                xw.WriteEndElement(); // NotifyFilter
                xw.Flush();

                #endregion

                #region 非通知者リスト

                // Same layout as the NotifyFilter section, for NotNotifyFilterList.
                xw.WriteStartElement("NotNotifyFilter");
                for (int i = 0; i < mailFilterManager.NotNotifyFilterList.Count; i++)
                {
                    MailFilterGroup group = (MailFilterGroup)mailFilterManager.NotNotifyFilterList[i];
                    xw.WriteStartElement("FilterGroup");
                        xw.WriteAttributeString("Name",         group.GroupName);
                        xw.WriteAttributeString("Use",          group.IsUse.ToString());
                        xw.WriteAttributeString("Combination",  group.Combination.ToString());
                        for (int j = 0; j < group.FilterList.Count; j++)
                        {
                            MailFilter mailFilter = (MailFilter)group.FilterList[j];
                            xw.WriteStartElement("Filter");
                                xw.WriteAttributeString("Use",  mailFilter.IsUse.ToString());
                                xw.WriteElementString("HeaderName",         mailFilter.HeaderName);
                                xw.WriteElementString("HeaderValue",        mailFilter.HeaderValue);
                                xw.WriteElementString("Condition",          XmlConvert.ToString(mailFilter.Condition));
                                xw.WriteElementString("NotContainHeader",   mailFilter.IsNotContainName.ToString());
                                xw.WriteElementString("Equation",           mailFilter.IsEquation.ToString());
                                xw.WriteElementString("Regex",              mailFilter.IsRegex.ToString());
                            xw.WriteEndElement();    // Filter
                            xw.Flush();
                        }
                    xw.WriteEndElement();	// FilterGroup
                    xw.Flush();
                }
                xw.WriteEndElement(); // NotNotifyFilter
                xw.Flush();

                #endregion

                #region 削除フィルタ

                // Same layout again, for DeleteFilterList.
                xw.WriteStartElement("DeleteFilter");
                for (int i = 0; i < mailFilterManager.DeleteFilterList.Count; i++)
                {
                    MailFilterGroup group = (MailFilterGroup)mailFilterManager.DeleteFilterList[i];
                    xw.WriteStartElement("FilterGroup");
                        xw.WriteAttributeString("Name",         group.GroupName);
                        xw.WriteAttributeString("Use",          group.IsUse.ToString());
                        xw.WriteAttributeString("Combination",  group.Combination.ToString());
                        for (int j = 0; j < group.FilterList.Count; j++)
                        {
                            MailFilter mailFilter = (MailFilter)group.FilterList[j];
                            xw.WriteStartElement("Filter");
                                xw.WriteAttributeString("Use",  mailFilter.IsUse.ToString());
                                xw.WriteElementString("HeaderName",         mailFilter.HeaderName);
                                xw.WriteElementString("HeaderValue",        mailFilter.HeaderValue);
                                xw.WriteElementString("Condition",          XmlConvert.ToString(mailFilter.Condition));
                                xw.WriteElementString("NotContainHeader",   mailFilter.IsNotContainName.ToString());
                                xw.WriteElementString("Equation",           mailFilter.IsEquation.ToString());
                                xw.WriteElementString("Regex",              mailFilter.IsRegex.ToString());
                            xw.WriteEndElement();    // Filter
                            xw.Flush();
                        }
                    xw.WriteEndElement();	// FilterGroup
                    xw.Flush();
                }
                xw.WriteEndElement(); // DeleteFilter
                xw.Flush();

                #endregion

                // Closes the root element; the finally block then closes the writer and the file.
                xw.WriteEndElement(); // Filters
                xw.Flush();
            } 
            catch (Exception)
            {
                // Any failure, such as a missing folder or a null list or name, is reported with
                // this message only.
                throw new Exception("アカウントの設定ファイル書込み中に例外が発生しました。");
            }
            finally
            {
                // Runs after success or failure; errors while closing are ignored.
                if (xw != null)
                {
                    try 
                    {
                        xw.Close();
                        xw = null;
                    }
                    catch (Exception){}
                }
            }
        }

		#endregion
    }
}
