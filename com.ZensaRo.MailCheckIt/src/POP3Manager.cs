/*
 * Talks POP3 to one account's server over a raw TcpClient and sorts the retrieved mail into
 * notify, not-notify, delete and already-notified lists, with optional logging of deleted mail; a
 * small progress dialog class sits alongside. The Account and MailFilterManager properties must be
 * set first. The expected call order is DoConnect (which also captures the APOP challenge from the
 * greeting), DoLogin or DoAPOPLogin, DoList, DoMailFilter (which issues RETR for every listed
 * mail), the delete calls, DoQuit, and finally DoDisConnect. Every command goes through
 * DoSendCommand, which shares tcpClient, networkStream, isTimeouted and timeoutTimer with
 * OnTimedEvent. A minute without incoming data makes the timer close the socket, and the polling
 * loop then throws.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Drawing;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Timers;

namespace com.ZensaRo.MailCheckIt
{
	///
	/// POP3サーバとの通信とメールフィルタ処理を行います。
	///
	internal class POP3Manager
	{
		///ログ格納フォルダパス文字列
		internal const string LOG_DIR_PATH = "LOGS";

		///アカウント
		private Account account;
		///メールフィルタマネージャ
		private MailFilterManager mailFilterManager;
		///チャレンジ文字列
		private string challengeSt;
		///ＴＣＰクライアント
		private TcpClient tcpClient = null;
		///ネットワークストリーム
		private NetworkStream networkStream = null;
		///サーバからの応答がない場合タイムアウトを発生させるためのフラグ
		private bool isTimeouted = false;
		///サーバからの応答がない場合タイムアウトを発生させるためのタイマ
		private System.Timers.Timer timeoutTimer = new System.Timers.Timer();

		///
		internal POP3Manager ()
		{
			//タイムアウト用のタイマを生成
			timeoutTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
			// One minute of silence from the server, counted by DoSendCommand, is allowed before
			// OnTimedEvent closes the connection.
			timeoutTimer.Interval = 60000; //1分 = 60,000ms
			timeoutTimer.Enabled = false;
			// The timer fires at most once per enable, so DoSendCommand must re-enable it to
			// restart the countdown.
			timeoutTimer.AutoReset = false;
		}
		
		///ACCOUNT PROPRTY
		internal Account Account
		{
			// Write-only. DoConnect needs ServerName and Port from it, login needs User and
			// Password, and DoMailFilter compares DisplayName against stored mail records.
			set{this.account = value;}
		}

		///MAIL FILTER MANAGER PROPRTY
		internal MailFilterManager MailFilterManager
		{
			// Write-only. DoMailFilter reads its notify, not-notify and delete filter lists, so it
			// must be set before that call.
			set{this.mailFilterManager = value;}
		}

		///
		/// メールフィルミング処理
		/// <param name="mailInfoList">メール情報一覧</param>
		/// <param name="deleteingMailInfos">削除予定メール情報一覧</param>
		/// <param name="checkedMailInfos">通知済みメール情報一覧</param>
		/// @return 四つメールの一覧　
		///		（0:通知するメール、1:通知しないメール、2:削除対象メール、3:通知済みメール）
		///
		internal ArrayList DoMailFilter(ArrayList mailInfoList, ArrayList deleteingMailInfos, ArrayList checkedMailInfos)
		{
			// The four result lists sit at fixed positions in the returned list: 0 notify, 1 not
			// notify, 2 delete, 3 already notified. Callers pick them by index.
			ArrayList mailListArray = new ArrayList();
			ArrayList notifyMailList = new ArrayList();
			ArrayList notNotifyMailList = new ArrayList();
			ArrayList deleteMailList = new ArrayList();
			ArrayList notifyedMailList = new ArrayList();
			
			mailListArray.Add(notifyMailList);
			mailListArray.Add(notNotifyMailList);
			mailListArray.Add(deleteMailList);
			mailListArray.Add(notifyedMailList);

			MailFilterGroup filterGroup;

			//フィルターが定義されていない場合は、すべて通知すべきメール
			if(deleteingMailInfos.Count + checkedMailInfos.Count + 
									mailFilterManager.NotifyFilterList.Count + 
									mailFilterManager.NotNotifyFilterList.Count +
									mailFilterManager.DeleteFilterList.Count == 0)
			{
				// With no reservations, no history and no filters, slot 0 becomes the caller's own
				// mailInfoList object, so every mail is to be notified and slots 1 to 3 stay
				// empty.
				mailListArray.RemoveAt(0);
				mailListArray.Insert(0, mailInfoList);

				// Even on this shortcut each mail is fetched with RETR, so Header, MailInfoHash
				// and Content get filled.
				for(int j=0; j < mailInfoList.Count; j++)
				{
					MailInfo mailInfo = (MailInfo)mailInfoList[j];

					//メールの内容を取得
					DoRetr4Content(mailInfo);
				}
				return mailListArray;
			}
			
			// Each mail is tested in a fixed precedence, and the first stage that matches wins by
			// jumping to LOOP_END: delete reservations, notify filters (with the already-notified
			// check), delete filters, not-notify filters, and finally the default of notify, again
			// with the already-notified check.
			for(int i=0; i < mailInfoList.Count; i++)
			{
				MailInfo mailInfo = (MailInfo)mailInfoList[i];

				//メールの内容を取得
				DoRetr4Content(mailInfo);

				//フィルタ結果を初期化
				mailInfo.FilterState = -1;

				//削除予定フィルタのチェック --- 一番優先して先にチェックする
				if(deleteingMailInfos.Count > 0)
				{
					//メールの一意の文字列がない場合、取得しにいく（取得できない場合はnull）
					if(mailInfo.MessageID == null)
					{
						//２行以上にまたがっている場合は１行とする。
						object bufObj = mailInfo.MailInfoHash["MESSAGE-ID"];
						string messageID = "";
						if(bufObj != null)
						{
							ArrayList bufList = (ArrayList)bufObj;
							// Header lines stored for MESSAGE-ID are joined with no separator,
							// e.g. ["<ab@", "host>"] becomes "<ab@host>".
							for(int j=0;j < bufList.Count ;j++)
							{
								messageID += bufList[j].ToString();
							}
							// MessageID stays null when the header is missing; such a mail is
							// then matched by its whole header instead.
							mailInfo.MessageID = messageID;
						}
					}
					// Only reservations whose AccountName equals this account's DisplayName are
					// compared, so the same Message-ID under another account never matches.
					for(int j = 0; j < deleteingMailInfos.Count; j++)
					{
						MailInfo delInfo = (MailInfo)deleteingMailInfos[j];
						if(delInfo.AccountName == this.account.DisplayName)
						{
							//メールの一意の文字列がない場合、取得しにいく（取得できない場合はnull）
							if(delInfo.MessageID == null)
							{
								//２行以上にまたがっている場合は１行とする。
								object bufObj = delInfo.MailInfoHash["MESSAGE-ID"];
								string messageID = "";
								if(bufObj != null)
								{
									ArrayList bufList = (ArrayList)bufObj;
									for(int k=0;k < bufList.Count ;k++)
									{
										messageID += bufList[k].ToString();
									}
									delInfo.MessageID = messageID;
								}
							}

							//同じメールであれば
							if(mailInfo.MessageID == delInfo.MessageID && (mailInfo.MessageID != null || mailInfo.Header == delInfo.Header))
							{
								// Matching rule for the check above: the Message-IDs must be
								// equal, and when both are null the decoded headers must also be
								// equal. A null on one side only never matches.
								mailInfo.FilterState = MailInfo.DELETE_MAIL;
								mailInfo.FilterCondition = "削除予約";
								deleteMailList.Add(mailInfo);
								// Skips every later stage, so a reserved mail is deleted even if a
								// notify filter would also match.
								goto LOOP_END;
							}
						}
					}
				}
				
				//通知メールフィルタ
				for(int j=0; j < mailFilterManager.NotifyFilterList.Count; j++)
				{
					filterGroup = (MailFilterGroup)mailFilterManager.NotifyFilterList[j];
					// Groups are tried in list order and disabled groups are skipped. Only the
					// first enabled group that matches is used.
					if(filterGroup.IsUse)
					{
						if(DoMailFilterCheck(filterGroup, mailInfo))
						{
							// The label is set before the history check, so an already-notified
							// mail still carries the notify group's name.
							mailInfo.FilterCondition = filterGroup.GroupName + "(通知)";

							//すでに通知されているのかチェックする
							if(checkedMailInfos.Count > 0)
							{
								//メールの一意の文字列がない場合、取得しにいく（取得できない場合はnull）
								if(mailInfo.MessageID == null)
								{
									//２行以上にまたがっている場合は１行とする。
									object bufObj = mailInfo.MailInfoHash["MESSAGE-ID"];
									string messageID = "";
									if(bufObj != null)
									{
										ArrayList bufList = (ArrayList)bufObj;
										for(int k=0;k < bufList.Count ;k++)
										{
											messageID += bufList[k].ToString();
										}
										mailInfo.MessageID = messageID;
									}
								}
								for(int k = 0; k < checkedMailInfos.Count; k++)
								{
									MailInfo checkedInfo = (MailInfo)checkedMailInfos[k];

									//同じアカウントであれば
									if(checkedInfo.AccountName == this.account.DisplayName)
									{
										//メールの一意の文字列がない場合、取得しにいく（取得できない場合はnull）
										if(checkedInfo.MessageID == null)
										{
											//２行以上にまたがっている場合は１行とする。
											object bufObj = checkedInfo.MailInfoHash["MESSAGE-ID"];
											string messageID = "";
											if(bufObj != null)
											{
												ArrayList bufList = (ArrayList)bufObj;
												for(int kk=0;kk < bufList.Count ;kk++)
												{
													messageID += bufList[kk].ToString();
												}
												checkedInfo.MessageID = messageID;
											}
										}

										//同じメールであれば
										if(mailInfo.MessageID == checkedInfo.MessageID && (mailInfo.MessageID != null || mailInfo.Header == checkedInfo.Header))
										{
											// A mail notified earlier goes to list 3 instead of
											// list 0, so it is not reported again.
											mailInfo.FilterState = MailInfo.NOTIFYED_MAIL;
											notifyedMailList.Add(mailInfo);
											goto LOOP_END;
										}
									}
								}
							}

							mailInfo.FilterState = MailInfo.NOTIFY_MAIL;
							notifyMailList.Add(mailInfo);
							goto LOOP_END;
						}
					}
				}

				//削除メールフィルタ
				for(int j=0; j < mailFilterManager.DeleteFilterList.Count; j++)
				{
					// Delete filters run only after no notify filter matched, so a mail matching
					// both kinds is notified, not deleted.
					filterGroup = (MailFilterGroup)mailFilterManager.DeleteFilterList[j];
					if(filterGroup.IsUse)
					{
						if(DoMailFilterCheck(filterGroup, mailInfo))
						{
							mailInfo.FilterState = MailInfo.DELETE_MAIL;
							mailInfo.FilterCondition = filterGroup.GroupName + "(削除)";
							deleteMailList.Add(mailInfo);
							goto LOOP_END;
						}
					}
				}

				//非通知メールフィルタ
				for(int j=0; j < mailFilterManager.NotNotifyFilterList.Count; j++)
				{
					// Not-notify filters are the last filter stage and apply only to mail that no
					// notify or delete group caught.
					filterGroup = (MailFilterGroup)mailFilterManager.NotNotifyFilterList[j];
					if(filterGroup.IsUse)
					{
						if(DoMailFilterCheck(filterGroup, mailInfo))
						{
							mailInfo.FilterState = MailInfo.NOT_NOTIFY_MAIL;
							mailInfo.FilterCondition = filterGroup.GroupName + "(非通知)";
							notNotifyMailList.Add(mailInfo);
							goto LOOP_END;
						}
					}
				}

				//上記以外は通知対象メールとするが、すでに通知されているのかチェックする
				if(checkedMailInfos.Count > 0)
				{
					//メールの一意の文字列がない場合、取得しにいく（取得できない場合はnull）
					if(mailInfo.MessageID == null)
					{
						//２行以上にまたがっている場合は１行とする。
						object bufObj = mailInfo.MailInfoHash["MESSAGE-ID"];
						string messageID = "";
						if(bufObj != null)
						{
							ArrayList bufList = (ArrayList)bufObj;
							for(int j=0;j < bufList.Count ;j++)
							{
								messageID += bufList[j].ToString();
							}
							mailInfo.MessageID = messageID;
						}
					}
					// Mail caught by no filter gets the same history check as notify-filtered
					// mail, but no FilterCondition is set on this path.
					for(int j = 0; j < checkedMailInfos.Count; j++)
					{
						MailInfo checkedInfo = (MailInfo)checkedMailInfos[j];

						//同じアカウントであれば
						if(checkedInfo.AccountName == this.account.DisplayName)
						{
							//メールの一意の文字列がない場合、取得しにいく（取得できない場合はnull）
							if(checkedInfo.MessageID == null)
							{
								//２行以上にまたがっている場合は１行とする。
								object bufObj = checkedInfo.MailInfoHash["MESSAGE-ID"];
								string messageID = "";
								if(bufObj != null)
								{
									ArrayList bufList = (ArrayList)bufObj;
									for(int k=0;k < bufList.Count ;k++)
									{
										messageID += bufList[k].ToString();
									}
									checkedInfo.MessageID = messageID;
								}
							}

							//同じメールであれば
							if(mailInfo.MessageID == checkedInfo.MessageID && (mailInfo.MessageID != null || mailInfo.Header == checkedInfo.Header))
							{
								mailInfo.FilterState = MailInfo.NOTIFYED_MAIL;
								notifyedMailList.Add(mailInfo);
								goto LOOP_END;
							}
						}
					}
				}

				mailInfo.FilterState = MailInfo.NOTIFY_MAIL;
				notifyMailList.Add(mailInfo);
				// Empty statement that serves as the target of every goto, ending this mail's
				// processing.
				LOOP_END: ;
			}
			return mailListArray;
		}

		///
		/// command送信
		/// <param name="command">送信するcommand文字列</param>
		/// <param name="hasEndPeriod">".\r\n"で終了するかどうか</param>
		/// @return サーバからの返事
		///
		private string DoSendCommand(string command, bool hasEndPeriod)
		{
			// An empty command sends nothing and returns "".
			string reply = "";
			// Cleared so that only a timeout during this command counts.
			isTimeouted = false;
			try
			{ 
				if(command.Length > 0)
				{
					// Sent as ASCII with the CRLF that POP3 command lines require.
					byte[] commandArray = Encoding.ASCII.GetBytes(command + "\r\n");
					networkStream.Write(commandArray, 0, commandArray.Length);

					MemoryStream replyMemoryStream = new MemoryStream();
					int replyByteLength;

					byte[] receiveBuffer = new byte[tcpClient.ReceiveBufferSize];
					
					//reset timeout timer
					timeoutTimer.Enabled = false;
					
					// Repeats waiting and reading until the accumulated reply ends in the
					// terminator that hasEndPeriod asks for.
					while(true)
					{
						// Polls every 100 ms. The timer starts once when nothing is waiting. When
						// it fires, OnTimedEvent sets isTimeouted, disables the timer and closes
						// the socket, so the next poll finds the timer off with the flag set and
						// throws, roughly 60 s after the last data.
						while(!networkStream.DataAvailable)	//続きのデータがまだないかどうか
						{
							//start a timer if there is no data
							if(!timeoutTimer.Enabled)
							{
								if(isTimeouted)
									throw new Exception("サーバとの通信に失敗しました");

								timeoutTimer.Enabled = true;
							}
							System.Threading.Thread.Sleep(100);
						}

						//restart the timer while receiving data
						timeoutTimer.Enabled = false;
						// Turning the timer off and on restarts the full one-minute countdown
						// whenever data arrives.
						timeoutTimer.Enabled = true;

						//read all data
						while ((replyByteLength = networkStream.Read(receiveBuffer, 0, receiveBuffer.Length)) > -1)
						{
							//write data to memory
							replyMemoryStream.Write(receiveBuffer, 0, replyByteLength);

							// The read loop is left only through this break, once no more bytes
							// are waiting. The outer loop then decides whether the reply is
							// complete.
							if(!networkStream.DataAvailable)	//続きのデータがまだないかどうか
							{
								break;
							}

							//restart the timer while receiving data
							timeoutTimer.Enabled = false;
							timeoutTimer.Enabled = true;
						}
		
						//サーバからのレスポンスをセット
						reply = Encoding.Default.GetString(replyMemoryStream.ToArray());
						
						// Multi-line replies such as LIST and RETR end with CRLF "." CRLF, so a
						// first chunk like "+OK 2 messages\r\n" is not treated as complete.
						// Single-line replies stop at the first CRLF.
						if(hasEndPeriod)
						{
							//ピリオドで終了がたまにくるので、.\r\nで終了する場合は、最後まで待機してみる。
							if(reply.EndsWith("\r\n.\r\n"))
							{
								break;
							} 
						}
						else
						{
							if(reply.EndsWith("\r\n"))
							{
								break;
							}
						}
					}
					//stop the timer once the reply is complete
					timeoutTimer.Enabled = false;
					replyMemoryStream.Close();
					replyMemoryStream = null;
					receiveBuffer = null;
					commandArray = null;
				}
			}
			catch(Exception) 
			{
				//a failed command leaves no timer to close the next one's socket
				timeoutTimer.Enabled = false;
				// The timer is stopped before the exception propagates, so it cannot close the
				// socket during a later command.
				throw;
			}
			return(reply);
		}

		//timeout event
		private void OnTimedEvent(object source, ElapsedEventArgs e)
		{
			// Raised on a thread-pool thread. Closing the client ends the connection, and the flag
			// lets DoSendCommand's polling loop report the timeout.
			isTimeouted = true;
			timeoutTimer.Enabled = false;
			tcpClient.Close();
		}

		///
		/// サーバに接続します。
		///
		internal void DoConnect()
		{
			tcpClient = null;
			try
			{
				tcpClient = new TcpClient();
				try
				{
					// A literal IP address is tried first. A FormatException from IPAddress.Parse
					// falls back to connecting by host name.
					IPAddress ip = IPAddress.Parse(account.ServerName);
					tcpClient.Connect(ip, int.Parse(account.Port));
				}
				catch(FormatException)
				{
					tcpClient.Connect(account.ServerName, int.Parse(account.Port));
				}
				networkStream = tcpClient.GetStream();
				
				//ストリームがRead/Writeが両方可能かチェック
				if(networkStream.CanWrite && networkStream.CanRead)
				{
					//connect直後にサーバからの応答を取得
					byte[] RecvBytes = new byte[tcpClient.ReceiveBufferSize];
					// The greeting is read with one plain Read outside DoSendCommand, so no
					// timeout timer guards it and only what arrives in that first read is
					// examined.
					networkStream.Read(RecvBytes, 0, tcpClient.ReceiveBufferSize);
					string serverResponce = Encoding.ASCII.GetString(RecvBytes);

					// The challenge is the last "<...>" in the greeting, brackets included,
					// because APOP hashes it that way, e.g. "+OK ready <12.34@host>" gives
					// "<12.34@host>".
					int chalStartIndex = serverResponce.LastIndexOf("<");	//チャレンジ文字列の開始位置を取得
					int chalEndIndex = serverResponce.LastIndexOf(">") + 1;	//チャレンジ文字列の終了位置を取得
					if(chalStartIndex < 0 || chalEndIndex < 0)
					{
						// An empty challenge means APOP is unavailable, and DoAPOPLogin will then
						// refuse to log in.
						challengeSt = "";
					}
					else
					{
						challengeSt = serverResponce.Substring(chalStartIndex, chalEndIndex - chalStartIndex);	//チャレンジ文字列
					}
				}
				else
				{
					// Both objects are closed and nulled, so a later DoDisConnect has nothing left
					// to close.
					networkStream.Close();
					networkStream = null;
					tcpClient.Close();
					tcpClient = null;
					throw new Exception("ストリームのオープンに失敗しました");
				}
			}
			catch(Exception) 
			{
				throw;
			}
		}
		
		///
		/// サーバからの接続を切ります。
		///
		internal void DoDisConnect()
		{
			// Null checks let this run repeatedly or after a failed connect.
			if(networkStream != null)
				networkStream.Close();
			networkStream = null;
			if(tcpClient != null)
				tcpClient.Close();
			tcpClient = null;
		}

		///
		/// USER-PASSによるユーザー認証をします。
		///
		internal void DoLogin()
		{
			//ユーザID送信
			string reply = DoSendCommand("USER " + account.User, false);
			// On failure only networkStream is nulled, leaving tcpClient for DoDisConnect. DoQuit
			// then skips QUIT.
			if(!reply.StartsWith("+OK"))
			{
				networkStream = null;
				throw new Exception("ログインに失敗しました");
			}

			//パスワード送信
			reply = DoSendCommand("PASS " + account.Password, false);
			if(!reply.StartsWith("+OK"))
			{
				networkStream = null;
				throw new Exception("ログインに失敗しました" + Environment.NewLine + reply);
			}
			reply = null;
		}

		///
		/// APOPによるユーザー認証をします。
		///
		internal void DoAPOPLogin()
		{
			// Depends on challengeSt captured by DoConnect, so DoConnect must have run first.
			if(challengeSt.Length < 1)
			{
				networkStream = null;
				throw new Exception("APOP認証に失敗しました(" + account.DisplayName + ")");
			}

			MD5 md5 = new MD5CryptoServiceProvider();
			// MD5 of the challenge followed by the password, both as ASCII.
			byte[] challengeHash = md5.ComputeHash(Encoding.ASCII.GetBytes(challengeSt + account.Password));	//チャレンジ文字列ハッシュ作成
			
			// Written as lowercase hex without dashes, e.g. bytes 0A FF become "0aff", 32
			// characters for the whole hash.
			string loginNumber = BitConverter.ToString(challengeHash).Replace("-", "").ToLower();			//ログイン用ハッシュ文字列

			string reply = DoSendCommand("APOP " + account.User + " " + loginNumber, false);
			if(!reply.StartsWith("+OK"))
			{
				networkStream = null;
				throw new Exception("ログインに失敗しました" + Environment.NewLine + reply);
			}
			reply = null;
		}

		///
		/// メールリストを取得します。
		/// 
		internal ArrayList DoList()
		{
			string reply = DoSendCommand("LIST", true);
			if(!reply.StartsWith("+OK"))
			{
				networkStream = null;
				throw new Exception("サーバとの通信に失敗しました");
			}

			//サーバに何通メールがあるかをセット
			ArrayList mailInfoList = new ArrayList();	//メール情報のリスト
			//１行目は検索結果のネゴ
			int begin = reply.IndexOf("\r\n") + "\r\n".Length;
			string replySub = reply.Substring(begin);
			begin = 0;
			int end = 0;
			
			while((end = replySub.IndexOf("\r\n", begin)) > -1)
			{
				string mailInfo = replySub.Substring(begin, end-begin);
				// Lines of length 1 or less are skipped, which drops the terminating "." line,
				// e.g. "+OK\r\n1 120\r\n2 340\r\n.\r\n" yields MailNo "1", MailLength "120" and
				// MailNo "2", MailLength "340".
				if(mailInfo.Length > 1)
				{
					//メール情報を取得
					MailInfo wkMailInfo = new MailInfo();
					wkMailInfo.AccountName = account.DisplayName;
					// Split at the first space, and both parts are kept as strings.
					wkMailInfo.MailNo = mailInfo.Substring(0, mailInfo.IndexOf(" "));
					wkMailInfo.MailLength = mailInfo.Substring(wkMailInfo.MailNo.Length+1);

					//メール情報を追加
					mailInfoList.Add(wkMailInfo);
				}
				
				begin = end + "\r\n".Length;
			}
			reply = null;
			return mailInfoList;
		}

		///
		/// メールを取得します。
		///
		internal void DoRetr4Content(MailInfo mailInfo)
		{
			string reply = DoSendCommand("RETR " + mailInfo.MailNo, true);
			if(!reply.StartsWith("+OK"))
			{
				networkStream = null;
				throw new Exception("サーバとの通信に失敗しました");
			}

			//メール情報を分析
			int begin = reply.IndexOf("\r\n");						//ヘッダの先頭位置を取得
			// The header ends at the first blank line.
			int end = reply.IndexOf("\r\n\r\n", begin);				//ヘッダの終了位置を取得
			if(end < 0)	//長さ０以下のメールはスルー
			{
				//ピリオドの位置を取得（メールヘッダに"\r\n"がないパターン）
				end = reply.LastIndexOf(".\r\n");
				
				if(end < 0)			//ピリオドが取れない場合（ヘッダ部分のみ取得している場合）は、仮にピリオドを付ける。
				{
					reply += ".\r\n";
					end = reply.LastIndexOf(".\r\n");
				}
			}

			// Takes from just after the status line through the CRLF of the last header line, e.g.
			// "+OK\r\nA: b\r\n\r\nbody\r\n.\r\n" gives begin 3 and end 9, so Substring(5, 6) is
			// "A: b\r\n". Later lookups use upper-case header names such as "MESSAGE-ID".
			mailInfo.Header = MailDecodeManager.DoHeaderDecoding(reply.Substring(begin + "\r\n".Length, end - begin));
			mailInfo.MailInfoHash = MailDecodeManager.DoParseHeader(mailInfo.Header);
			// Points just past the CRLF before the closing period. In the example above it is 19,
			// so the body is Substring(13, 6), "body\r\n".
			int bodyEndLocation = reply.LastIndexOf("\r\n.\r\n") + "\r\n".Length;	//本文の終了位置を取得（最後の改行を含む）

			bool containAttach = false;	//添付ファイルがあるかどうか

			//ヘッダのスペースチェック
			if(end + "\r\n\r\n".Length > bodyEndLocation)
			{
				mailInfo.Content = "";
			}
			else
			{
				mailInfo.Content = MailDecodeManager.DoContentsDecoding(reply.Substring(end + "\r\n\r\n".Length, bodyEndLocation - (end + "\r\n\r\n".Length)), mailInfo.MailInfoHash, ref containAttach, 0);
				mailInfo.Attachment = containAttach;
			}
			reply = null;
		}

		///
		/// メールフィルタを行います。
		/// <param name="filterGroup">フィルタグループ</param>
		/// <param name="mailInfo">メール情報</param>
		///
		private bool DoMailFilterCheck(MailFilterGroup filterGroup, MailInfo mailInfo)
		{
			// Condition 1 is always evaluated, while conditions 2 and 3 only when their IsUse is
			// set; unused ones stay false. FilterList must therefore hold at least three entries.
			bool result1 = false;	//第１条件
			bool result2 = false;	//第２条件
			bool result3 = false;	//第３条件

			//第１条件
			MailFilter filter = (MailFilter)filterGroup.FilterList[0];
			// A filter whose HeaderName is the content marker tests the decoded body. Any other
			// name tests a header.
			if(filter.HeaderName == FilterInputDialog.CONTENT_FILTER_NAME)
			{
				if(DoMailFilterCheck4Content(filter, mailInfo))
					result1 = true;
			}
			else
			{
				if(DoMailFilterCheck4Header(filter, mailInfo.MailInfoHash))
					result1 = true;
			}

			//第２条件
			filter = (MailFilter)filterGroup.FilterList[1];
			if(filter.IsUse)
			{
				if(filter.HeaderName == FilterInputDialog.CONTENT_FILTER_NAME)
				{
					if(DoMailFilterCheck4Content(filter, mailInfo))
						result2 = true;
				}
				else
				{
					if(DoMailFilterCheck4Header(filter, mailInfo.MailInfoHash))
						result2 = true;
				}
			}

			//第３条件
			filter = (MailFilter)filterGroup.FilterList[2];
			if(filter.IsUse)
			{
				if(filter.HeaderName == FilterInputDialog.CONTENT_FILTER_NAME)
				{
					if(DoMailFilterCheck4Content(filter, mailInfo))
						result3 = true;
				}
				else
				{
					if(DoMailFilterCheck4Header(filter, mailInfo.MailInfoHash))
						result3 = true;
				}
			}

			//条件の組み合わせで判定
			switch(filterGroup.Combination)
			{
				// In the codes, the tens digit picks which conditions take part and the units
				// digit how they are combined, e.g. 31 with results false, true, true gives (false
				// && true) || true, which is true.
				case 0:	//CONDITION1
					return result1;
				case 10://CONDITION1 AND CONDITION2
					return (result1 && result2) ? true : false;
				case 11://CONDITION1 OR CONDITION2
					return (result1 || result2) ? true : false;
				case 20://CONDITION1 AND CONDITION3
					return (result1 && result3) ? true : false;
				case 21://CONDITION1 OR CONDITION3
					return (result1 || result3) ? true : false;
				case 30://CONDITION1 AND CONDITION2 AND CONDITION3
					if(result1 && result2 && result3)
						return true;
					else
						return false;
				case 31://(CONDITION1 AND CONDITION2) OR CONDITION3
					if((result1 && result2) || result3)
						return true;
					else
						return false;
				case 32://(CONDITION1 OR CONDITION2) AND CONDITION3
					if((result1 || result2) && result3)
						return true;
					else
						return false;
				case 33://CONDITION1 OR CONDITION2 OR CONDITION3
					if(result1 || result2 || result3)
						return true;
					else
						return false;
			}
			// Any unknown Combination code fails the group.
			return false;
		}

		///
		/// メールフィルタ４ヘッダ:メール内容です。
		/// <param name="filter">メールフィルタ</param>
		/// <param name="mailInfo">メール情報</param>
		/// <return>一致:true、不一致:false</return>
		///
		private bool DoMailFilterCheck4Content(MailFilter filter, MailInfo mailInfo)
		{
			// Condition 0 means contains and 1 means does not contain. IsEquation is tested before
			// IsRegex, so when both are set a case-insensitive substring search is used. Regex
			// matching on the body is case-sensitive.
			switch(filter.Condition)
			{
				case 0:	//含む
					if(filter.IsEquation)
					{
						if(mailInfo.Content.ToUpper().IndexOf(filter.HeaderValue.ToUpper()) > -1)
							return true;
					}
					else
					{
						if(filter.IsRegex)
						{
                            if(Regex.IsMatch(mailInfo.Content, filter.HeaderValue))
								return true;
						}
						else
						{
							if(mailInfo.Content.IndexOf(filter.HeaderValue) > -1)
								return true;
						}
					}
					return false;
				case 1:	//含まない
					if(filter.IsEquation)
					{
						if(mailInfo.Content.ToUpper().IndexOf(filter.HeaderValue.ToUpper()) > -1)
							return false;
						else
							return true;
					}
					else
					{
						if(filter.IsRegex)
						{
                            if(Regex.IsMatch(mailInfo.Content, filter.HeaderValue))
								return false;
							else
								return true;
						}
						else
						{
							if(mailInfo.Content.IndexOf(filter.HeaderValue) > -1)
								return false;
							else
								return true;
						}
					}
			}
			// Any other Condition never matches body text.
			return false;
		}

		///
		/// メールフィルタ４ヘッダです。
		/// <param name="filter">ヘッダ情報</param>
		/// <param name="headerHash">メール情報</param>
		/// <return>一致:true、不一致:false</return>
		///
		private bool DoMailFilterCheck4Header(MailFilter filter, Hashtable headerHash)
		{
			// Upper-cased to match the keys the parsed header hash is looked up by.
			string headerName = filter.HeaderName.ToUpper();

			//ヘッダの存在チェック
			if(filter.IsNotContainName)
			{
				if(!headerHash.Contains(headerName))
					return true;
				else
					return false;
			}
			else
			{
				if(!headerHash.Contains(headerName))
					return false;
			}

			string filterValue = filter.HeaderValue;

			// One entry per occurrence of the header. The positive conditions match if any entry
			// matches, and the negated ones only if none does.
			ArrayList headerList = (ArrayList)headerHash[headerName];
			
			string compString = "";

			// The filter value is upper-cased once here, so each header line below must be
			// upper-cased too for the comparison to line up. A pattern keeps its case and is
			// matched ignoring case instead.
			if(filter.IsEquation)
				filterValue = filterValue.ToUpper();

			switch(filter.Condition)
			{
				case 0:	//含む
					for(int i=0; i < headerList.Count; i++)
					{
						if(filter.IsRegex)
						{
                            if(Regex.IsMatch(headerList[i].ToString(), filter.HeaderValue, filter.IsEquation ? RegexOptions.IgnoreCase : RegexOptions.None))
								return true;
						}
						else
						{
							compString = (filter.IsEquation) ? headerList[i].ToString().ToUpper() : headerList[i].ToString();
							if(compString.IndexOf(filterValue) > -1)
								return true;
						}
					}
					return false;
				case 1:	//含まない
					for(int i=0; i < headerList.Count; i++)
					{
						if(filter.IsRegex)
						{
                            if(Regex.IsMatch(headerList[i].ToString(), filter.HeaderValue, filter.IsEquation ? RegexOptions.IgnoreCase : RegexOptions.None))
								return false;
						}
						else
						{
							compString = (filter.IsEquation) ? headerList[i].ToString().ToUpper() : headerList[i].ToString();
							if(compString.IndexOf(filterValue) > -1)
								return false;
						}
					}
					return true;
				// Conditions 2 to 5 ignore IsRegex and compare plain strings, e.g. prefix with
				// IsEquation: "Re: hi" becomes "RE: HI", which starts with "RE:" from "re:".
				case 2:	//一致
					for(int i=0; i < headerList.Count; i++)
					{
						compString = (filter.IsEquation) ? headerList[i].ToString().ToUpper() : headerList[i].ToString();
						if(compString.Equals(filterValue))
							return true;
					}
					return false;
				case 3:	//不一致
					for(int i=0; i < headerList.Count; i++)
					{
						compString = (filter.IsEquation) ? headerList[i].ToString().ToUpper() : headerList[i].ToString();
						if(compString.Equals(filterValue))
							return false;
					}
					return true;
				case 4:	//前方一致
					for(int i=0; i < headerList.Count; i++)
					{
						compString = (filter.IsEquation) ? headerList[i].ToString().ToUpper() : headerList[i].ToString();
						if(compString.StartsWith(filterValue))
							return true;
					}
					return false;
				case 5:	//後方一致
					for(int i=0; i < headerList.Count; i++)
					{
						compString = (filter.IsEquation) ? headerList[i].ToString().ToUpper() : headerList[i].ToString();
						if(compString.EndsWith(filterValue))
							return true;
					}
					return false;
			}
			// An unknown Condition never matches a header.
			return false;
		}

		///
		/// メールを削除します。
		/// <param name="mailNo">メール番号</param>
		///
		internal void DoDelete(string mailNo)
		{
			// In POP3, DELE only marks the mail. The server removes it when the session ends with
			// QUIT.
			string reply = DoSendCommand("DELE " + mailNo, false);
			if(!reply.StartsWith("+OK"))
			{
				networkStream = null;
				throw new Exception("メールの削除に失敗しました");
			}
			reply = null;
		}

		///
		/// メールを削除します。
		/// <param name="mailNo">メール番号</param>
		/// <param name="filterCondition">フィルタ条件</param>
		///
		internal void DoDeleteAndLog(string mailNo, string filterCondition)
		{
			// The mail is retrieved before DELE so its text is still available to write to the
			// log.
			string reply = DoSendCommand("RETR " + mailNo, true);
			if(!reply.StartsWith("+OK"))
			{
				networkStream = null;
				throw new Exception("サーバとの通信に失敗しました");
			}
			// Unlike the RETR failure above, a failed DELE leaves networkStream set.
			string delReply = DoSendCommand("DELE " + mailNo, false);
			if(!delReply.StartsWith("+OK"))
				throw new Exception("メールの削除に失敗しました");

			if(account.IsDeleteLog)
			{
				try
				{
					//メール情報を分析
					int begin = reply.IndexOf("\r\n");					//ヘッダの先頭位置を取得

					if(account.IsDeleteLogHeaderOnly)
					{
						// Header-only logging cuts at the first blank line. A message with none
						// is all header, up to the terminating period.
						int end = reply.IndexOf("\r\n\r\n", begin);		//ヘッダの終了位置を取得
						if(end < 0) end = reply.LastIndexOf("\r\n.\r\n");
						// From after the status line through the end of the header. The full-log
						// branch below also keeps the body and the closing period.
						reply = reply.Substring(begin + "\r\n".Length, end - begin);
					}
					else
					{
						reply = reply.Substring(begin + "\r\n".Length);
					}
					DoWriteDeleteLog(reply, filterCondition);
				}
				catch(Exception)
				{
					throw;
				}
			}
			reply = null;
			delReply = null;
		}

		///
		/// サーバの応答を待つ (サーバとの接続が絶たれないように)。
		///
		internal void DoNoop()
		{
			// Keeps an idle session open between other commands.
			string reply = DoSendCommand("NOOP", false);
			if(!reply.StartsWith("+OK"))
			{
				networkStream = null;
				throw new Exception("メールサーバに接続中にエラーが発生しました");
			}
			reply = null;
		}

		///
		/// サーバへの接続を終了します。
		///
		internal void DoQuit()
		{
			// Skipped once a failed command has nulled networkStream, so no QUIT is sent and,
			// under POP3, marks made by DELE are not carried out.
			if(networkStream != null)
			{
				string reply = DoSendCommand("QUIT", false);
				if(!reply.StartsWith("+OK"))
				{
					throw new Exception("メールサーバに接続中にエラーが発生しました");
				}
				reply = null;
			}
		}

		///
		/// Writes Mail-Log of Inbound Mail to log file.
		/// <param name="logSt">Message of Log</param>
		///
		private void DoWriteDeleteLog(string logSt, string filterCondition)
		{
			DateTime sysDatetime = DateTime.Now;
			StreamWriter sw = null;

			try
			{
				// One file per day, delete_yyyyMMdd.log in LOGS beside the executable, opened for
				// append with no sharing. FileStream does not create the LOGS folder, so it must
				// already exist.
				Stream fs = new FileStream(Application.StartupPath + Path.DirectorySeparatorChar + LOG_DIR_PATH + Path.DirectorySeparatorChar + "delete_" + sysDatetime.ToString("yyyyMMdd") +".log", FileMode.Append, FileAccess.Write, FileShare.None);
				// Each entry is framed by a dashed title line with account, time and filter label,
				// followed by a dashed line and a blank line.
				logSt = "----- (" + account.DisplayName + ") "+ sysDatetime.ToString("yyyy/MM/dd HH:mm:ss") + " Deleted (" + filterCondition + ") -----" + Environment.NewLine + logSt + "-------------------------------------------------" + Environment.NewLine + Environment.NewLine;
				
				sw = new StreamWriter(fs, Encoding.Default);
				sw.Write(logSt);
				logSt = null;
			}
			catch(Exception)
			{
				// Every failure, including a missing folder, is replaced by this one generic
				// message.
				throw new Exception("ログファイル書込み中に例外が発生しました");
			}
			finally
			{
				if(sw != null)
				{
					try
					{
						// Closing the writer also closes the FileStream it wraps. Errors while
						// closing are ignored.
						sw.Close();
						sw = null;
					}
					catch(Exception)
					{}
				}
			}
		}
	}

	///
	/// 処理中ダイアログクラス
	///
	internal class ProcessDialog : System.Windows.Forms.Form
	{
		//プログレスバー
		private System.Windows.Forms.ProgressBar progressBar;

		//メッセージ
		private System.Windows.Forms.Label messageLabel;
		/// <summary>
		/// Must lie within the bar's Minimum and Maximum, 0 to 100 unless changed, or ProgressBar
		/// throws.
		/// </summary>
		internal int ProcessValue
		{
			set{progressBar.Value = value;}
		}
		internal string Message
		{
			// Painted at once, since the work it reports runs on the thread that paints the dialog.
			set{messageLabel.Text = value; messageLabel.Refresh();}
		}
		/// Required designer variable.
		private System.ComponentModel.Container components = null;

		///
		/// Constructor with  configuration of form_init.
		///
		internal ProcessDialog()
		{
			InitializeComponent();
		}

		///
		/// Clean up any resources being used.
		///
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		///  SETTING 
		private void InitializeComponent()
		{
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.messageLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(8, 32);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(240, 16);
			this.progressBar.TabIndex = 0;
			// 
			// messageLabel
			// 
			this.messageLabel.Location = new System.Drawing.Point(8, 8);
			this.messageLabel.Name = "messageLabel";
			this.messageLabel.Size = new System.Drawing.Size(240, 16);
			this.messageLabel.TabIndex = 1;
			// 
			// ProcessDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(258, 55);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.messageLabel,
																		  this.progressBar});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProcessDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "処理中...";
			this.ResumeLayout(false);

		}
		
		#endregion
	}
}
