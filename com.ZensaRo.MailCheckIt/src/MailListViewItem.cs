/*
 * Builds one row of a mail list view from a MailInfo. An optional Account is given first;
 * assigning MailInfo then appends sub-items for the account name and filter state, an attachment
 * mark, the subject, the sender and the date. Header values arrive as lists of pieces, which are
 * joined before display. The text overload of GetDateString reads the day, month, year, time and
 * zone from the date, and the numeric overload shifts the time into the machine's zone as
 * yyyy/MM/dd HH:mm:ss; a date that cannot be read shows as "--".
 */
using System;

using System.Collections;
using System.Windows.Forms;

namespace com.ZensaRo.MailCheckIt {
	/// <summary>
	/// Summary description for MailListViewItem.
	/// </summary>
	class MailListViewItem : ListViewItem {
		/// <summary>
		/// Holds the mail last assigned through MailInfo, whose setter fills every column from it.
		/// </summary>
		private MailInfo mailInfo;
		/// <summary>
		/// Write-only and read only by the MailInfo setter, so it must be set before MailInfo or
		/// the row is laid out as if no account were given.
		/// </summary>
		internal Account Account {
			set {
				this.account = value;
			}
		}

		internal MailInfo MailInfo {
			get {
				return this.mailInfo;
			}
			// Each assignment appends sub-items after any already present, so the column order is
			// the order of the Add calls below.
			set {
				this.mailInfo = value;

				string st = "";
				string subSt = "";

				// With an account, the first column is left as it is and the account name and
				// state label follow as sub-items. Without one, the state label becomes the item's
				// own Text and no sub-items are added for it.
				if(this.account != null) {
					this.SubItems.Add(this.account.DisplayName);
					// States outside 0 to 3 add an empty label, which keeps the later columns in
					// place.
					switch(this.mailInfo.FilterState) {
						case 0: // 通知
							st = "通知";
							break;
						case 1: // 非通知
							st = "非通知";
							break;
						case 2: // 削除
							st = "削除";
							break;
						case 3: // 既通知
							st = "既通知";
							break;
					}
					this.SubItems.Add(st);
				} else {
					// State 3 has no case here, so the Text stays as it was.
					switch(this.mailInfo.FilterState) {
						case 0: // 通知
							this.Text = "通知";
							break;
						case 1: // 非通知
							this.Text = "非通知";
							break;
						case 2: // 削除
							this.Text = "削除";
							break;
					}
				}

				// The attachment column is always added, with "有" or an empty string, so the
				// columns after it never shift.
				if(this.mailInfo.Attachment) {
					st = "有";
				} else {
					st = "";
				}
				this.SubItems.Add(st);

				// Every piece of the header list is joined with no separator, and a missing header
				// shows as "--".
				object objSt = this.mailInfo.MailInfoHash["SUBJECT"];
				st = "";
				if(objSt != null) {
					ArrayList stList = (ArrayList)objSt;
					for(int index=0; index<stList.Count; index++) {
						st += stList[index].ToString();
					}
				} else {
					st = "--";
				}
				this.SubItems.Add(st);

				objSt = this.mailInfo.MailInfoHash["FROM"];
				st = "";
				if(objSt != null) {
					ArrayList stList = (ArrayList)objSt;
					for(int index=0; index<stList.Count; index++) {
						st += stList[index].ToString();
					}
				} else {
					st = "--";
				}
				// The sender is marked with "* " when the joined To header has a comma after its
				// first character or any Cc header exists. For example, To "a@x, b@y" turns sender
				// "c@z" into "* c@z".
				string prefix = "* ";
				objSt = this.mailInfo.MailInfoHash["TO"];
				if(objSt != null) {
					ArrayList stList = (ArrayList)objSt;
					subSt = "";
					for(int index=0; index<stList.Count; index++) {
						subSt += stList[index].ToString();
					}
					if(subSt.LastIndexOf(",") > 0) {
						st = prefix + st;
					}
				}

				objSt = this.mailInfo.MailInfoHash["CC"];
				if(objSt != null) {
					// The check keeps the mark from being added twice when To already set it.
					if(!st.StartsWith(prefix)) {
						st = prefix + st;
					}
				}

				this.SubItems.Add(st);

				// Date pieces are joined first, because GetDateString splits on spaces and tabs
				// itself.
				objSt = this.mailInfo.MailInfoHash["DATE"];
				st = "";
				if(objSt != null) {
					ArrayList dateList = (ArrayList)objSt;
					for(int index=0; index<dateList.Count; index++) {
						st += dateList[index].ToString();
					}
					st = MailListViewItem.GetDateString(st);
				} else {
					st = "--";
				}
				this.SubItems.Add(st);

				this.SubItems.Add(this.mailInfo.MailLength);
			}
		}

		private Account account = null;

		internal MailListViewItem() {
		}

		private static string GetDateString(string dateSt) {
			string st = dateSt;
			string resultSt = "";
			// For "Tue, 5 Mar 2002 12:11:08 +0900" the tokens are Tue, / 5 / Mar / 2002 / 12:11:08
			// / +0900. Runs of blanks give empty tokens, which are dropped below.
			string[] allSa = st.Split(new char[2] {' ', '\t'});
			string[] sa = new string[allSa.Length];
			int count = 0, nullCount = 0;
			for(; count<allSa.Length; count++) {
				if(allSa[count].Trim().Length == 0) {
					nullCount++;
				} else {
					// Non-blank tokens are packed to the front of sa in order, and the count of
					// blanks found so far gives each token's new position.
					sa[count-nullCount] = allSa[count];
				}
			}
			if(nullCount > 0) {
				allSa = new string[allSa.Length-nullCount];
				for(int index=0; index<allSa.Length; index++) {
					allSa[index] = sa[index];
				}
			}
			sa = null;
			// Day, month and year need at least four tokens. With too few, or when a token read
			// later is missing, the outer catch returns "--".
			if(allSa.Length > 3) {
				try {
					int offset = 0;
					// A first token without a comma is taken as no weekday, so every index moves
					// back by one: "5 Mar 2002 12:11:08" reads the day from token 0.
					if(allSa[0].IndexOf(",") < 0) {
						offset = -1;
					}
					int yy=0, mm=0, dd=0;
					string ys="", ms="", ds="", ts="";
					yy = int.Parse(allSa[3+offset]);
					// Years below 1900 are two-digit: 71 to 99 become 1971 to 1999, and 0 to 70
					// become 2000 to 2070. For example, 02 gives 2002.
					if(yy < 1900) {
						if(yy > 70) {
							yy = 1900 + yy;
							ys = yy.ToString();
						} else {
							yy = 2000 + yy;
							ys = yy.ToString();
						}
					} else {
						ys = allSa[3+offset];
					}
					System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CreateSpecificCulture("");
					System.Globalization.DateTimeFormatInfo format = culture.DateTimeFormat;
					string[] monthSa = format.AbbreviatedMonthNames;
					// Matching is exact and case-sensitive. With no match, ms stays empty,
					// int.Parse throws, and the date shows as "--".
					for(int index=0; index<monthSa.Length; index++) {
						if(monthSa[index] == allSa[2+offset]) {
							ms = (index+1).ToString();
							break;
						}
					}
					mm = int.Parse(ms);
					if(ms.Length < 2) {
						ms = "0" + ms;
					}
					dd = int.Parse(allSa[1+offset]);
					ds = allSa[1+offset];
					if(ds.Length < 2) {
						ds = "0" + ds;
					}
					//12:11:08
					string[] timeSa = allSa[4+offset].Split(new Char [] {':'});
					// Upper-casing lets the spelled-out zone names below match however the header
					// writes them.
					dateSt = dateSt.ToUpper();
					// A time with only hours and minutes gets "0" seconds, later padded to "00".
					string secondSt = "0";
					if(timeSa.Length >= 2) {
						if(timeSa.Length == 3) {
							secondSt = timeSa[2];
						}
						try {
							int hh = int.Parse(timeSa[0]);
							int min = int.Parse(timeSa[1]);

							// Only a zone token after the time leads to conversion; each branch
							// passes its offset in hours to the numeric overload and returns at
							// once.
							if(allSa.Length > (5+offset)) {
								// Tests use IndexOf, so "(JST)" matches too. EDT is checked before
								// EST, and UT also matches UTC, so the order of these branches
								// decides the offset.
								if(allSa[5+offset].IndexOf("JST") > -1 || dateSt.IndexOf("JAPAN STANDARD TIME") > -1) {
									resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, 9, 0);
								} else if(allSa[5+offset].IndexOf("GMT") > -1 || allSa[5+offset].IndexOf("UT") > -1 || allSa[5+offset].IndexOf("UTC") > -1 || dateSt.IndexOf("GREENWICH MEAN TIME") > -1 || dateSt.IndexOf("COORDINATED UNIVERSAL TIME") > -1) {
									resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, 0, 0);
								} else if(allSa[5+offset].IndexOf("EDT") > -1 || dateSt.IndexOf("EASTERN DAYLIGHT TIME") > -1) {
									resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, -4, 0);
								} else if(allSa[5+offset].IndexOf("EST") > -1 || allSa[5+offset].IndexOf("CDT") > -1 || dateSt.IndexOf("EASTERN STANDARD TIME") > -1 || dateSt.IndexOf("CENTRAL DAYLIGHT TIME") > -1) {
									resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, -5, 0);
								} else if(allSa[5+offset].IndexOf("CST") > -1 || allSa[5+offset].IndexOf("MDT") > -1 || dateSt.IndexOf("CENTRAL STANDARD TIME") > -1 || dateSt.IndexOf("MOUNTAIN DAYLIGHT TIME") > -1) {
									resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, -6, 0);
								} else if(allSa[5+offset].IndexOf("MST") > -1 || allSa[5+offset].IndexOf("PDT") > -1 || dateSt.IndexOf("MOUNTAIN STANDARD TIME") > -1 || dateSt.IndexOf("PACIFIC DAYLIGHT TIME") > -1) {
									resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, -7, 0);
								} else if(allSa[5+offset].IndexOf("PST") > -1 || dateSt.IndexOf("PACIFIC STANDARD TIME") > -1) {
									resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, -8, 0);
								} else if(allSa[5+offset].Length == 1) {
									switch(allSa[5+offset]) {
										case "Z":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, 0, 0);
											break;
										case "A":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, -1, 0);
											break;
										case "B":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, -2, 0);
											break;
										case "C":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, -3, 0);
											break;
										case "D":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, -4, 0);
											break;
										case "E":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, -5, 0);
											break;
										case "F":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, -6, 0);
											break;
										case "G":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, -7, 0);
											break;
										case "H":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, -8, 0);
											break;
										case "I":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, -9, 0);
											break;
										case "K":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, -10, 0);
											break;
										case "L":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, -11, 0);
											break;
										case "M":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, -12, 0);
											break;
										case "N":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, 1, 0);
											break;
										case "O":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, 2, 0);
											break;
										case "P":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, 3, 0);
											break;
										case "Q":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, 4, 0);
											break;
										case "R":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, 5, 0);
											break;
										case "S":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, 6, 0);
											break;
										case "T":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, 7, 0);
											break;
										case "U":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, 8, 0);
											break;
										case "V":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, 9, 0);
											break;
										case "W":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, 10, 0);
											break;
										case "X":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, 11, 0);
											break;
										case "Y":
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, 12, 0);
											break;
										default:
											resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, 0, 0);
											break;
									}
								} else {
									// A numeric offset such as "+0900" or "(+0900)" gives 900,
									// which is 9 hours and 0 minutes. For "-0430", both parts keep
									// the sign: -4 hours and -30 minutes. A zone name not known
									// here leaves the time as written.
									int spanTime;
									// An unparsable token returns the date with the time as
									// written and no shift.
									if(!int.TryParse(allSa[5+offset].Replace("(", "").Replace(")", ""), out spanTime)) {
										return ys + "/" + ms + "/" + ds + " " + allSa[4+offset];
									}
									int spanHH = spanTime / 100;
									int spanMM = spanTime % 100;
									resultSt = MailListViewItem.GetDateString(yy, mm, dd, hh, min, secondSt, spanHH, spanMM);
								}
								return resultSt;
							} else {
								// With no zone token, the time is shown as written and is not
								// converted.
								ts = allSa[4+offset];
							}
						} catch(Exception) {
							// A bad hour or minute keeps the date but shows the time as
							// "--:--:--".
							ts = "--:--:--";
						}
					} else {
						ts = "--:--:--";
					}
					resultSt = ys + "/" + ms + "/" + ds + " " + ts;
				} catch(Exception) {
					resultSt = "--";
				}
			} else {
				resultSt = "--";
			}
			return resultSt;
		}

		/// <summary>
		/// Shifts the sender's time to the local zone. The local offset is read for the mail's own
		/// day, so daylight saving then in force counts. For example, 12:11 at +0900 shown in a
		/// +0000 zone becomes 03:11 on the same day.
		/// </summary>
		private static string GetDateString(int year, int month, int day, int hour, int minute, string secondSt, int spanH, int spanM) {
			string yearSt = year.ToString();
			string monthSt = month.ToString();
			string dateSt = day.ToString();
			try {
				int addSpan = 0;
				TimeZone timeZone = TimeZone.CurrentTimeZone;
				// The offset is read for the mail's own date, so a wrong date such as day 31 of a
				// 30-day month throws and gives "--".
				TimeSpan timeSpan = timeZone.GetUtcOffset(new DateTime(year, month, day));
				int zoneH = timeSpan.Hours, zoneM = timeSpan.Minutes;
				// TimeSpan.Hours and Minutes share the offset's sign, matching the signed hour and
				// minute parts from the caller. Equal offsets leave the time unchanged.
				if(zoneH != spanH || zoneM != spanM) {
					hour = hour + (zoneH - spanH);
					minute = minute + (zoneM - spanM);

					// Minutes can overflow by more than an hour when offsets differ in minutes, so
					// whole hours are carried over, either way.
					if(minute > 59) {
						int span = minute / 60;
						hour = hour + span;
						minute = minute - (span * 60);
					} else if(minute < 0) {
						// For minute -30, (59+30)/60 is 1, so one hour is borrowed and the minute
						// becomes 30. For -60, 119/60 is 1 and the minute becomes 0.
						int span = (59 - minute) / 60;
						hour = hour - span;
						minute = minute + (span * 60);
					}
					
					// Only one day is carried, and addSpan records its direction for the date step
					// below.
					if(hour > 23) {
						addSpan = 1;
						hour = hour - 24;
					} else if(hour < 0) {
						addSpan = -1;
						hour = hour + 24;
					}
				}
				if(addSpan != 0) {
					// AddDays carries across month and year ends: 2002/12/31 23:00 at +0000, shown
					// in a +0900 zone, gives hour 32, then 08 on 2003/01/01.
					DateTime dt = new DateTime(year, month, day);
					dt = dt.AddDays(addSpan);
					yearSt = dt.Year.ToString();
					monthSt = dt.Month.ToString();
					dateSt = dt.Day.ToString();
				}
			} catch(Exception) {
				return "--";
			}
			if(monthSt.Length < 2) {
				monthSt = "0" + monthSt;
			}
			if(dateSt.Length < 2) {
				dateSt = "0" + dateSt;
			}
			// Hours and minutes are padded to two digits, and seconds only when given as a single
			// character. The year is used as passed, with no padding.
			string timeSt = ((hour > 9)? hour.ToString() : "0"+hour.ToString());
					timeSt += ":" + ((minute > 9)? minute.ToString() : "0"+minute.ToString());
					timeSt += ":" + ((secondSt.Length < 2)? "0"+secondSt : secondSt);
			return yearSt + "/" + monthSt + "/" + dateSt + " " + timeSt;
		}
	}
}
