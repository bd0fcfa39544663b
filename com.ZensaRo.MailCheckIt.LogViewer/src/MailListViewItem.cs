/*
 * Fills one list-view row from a Mail object: assigning Mail sets the row text to the account and
 * appends sub-items for attachment, subject, sender, date and size, in that column order. Each
 * header value comes from HeaderHash as an ArrayList of pieces joined without separators. The date
 * column goes through the string GetDateString, which splits the Date header into tokens and
 * passes the numeric parts and a zone offset to the integer overload. That overload shifts the
 * time to the machine's local offset and formats it as yyyy/MM/dd HH:mm:ss, giving "--" where
 * parsing fails.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;

namespace com.ZensaRo.MailCheckIt.LogViewer
{
	/// <summary>
	/// 各行をこのクラスで生成する。
	/// </summary>
	class MailListViewItem:ListViewItem
	{
		/// <summary>
		/// Each assignment appends five sub-items after the account text, so the column positions
		/// assume one assignment per item.
		/// </summary>
		internal Mail Mail
		{
			get
			{
				return this.mail;
			}
			set
			{
				this.mail=value;
				string subSt="";
				string addrSt="";
				this.Text=mail.Account;
				// The attachment column shows 有 when the mail has an attachment and a full-width
				// space otherwise, so the column never holds an empty string.
				if(mail.Attachment)
					{
						subSt="有";
					}
				else
					{
						subSt="　";
					}
				this.SubItems.Add(subSt);

				// The ArrayList pieces are concatenated as they are, and a missing header shows
				// "--".
				Object subObj=mail.HeaderHash["SUBJECT"];
				subSt="";
				if(subObj!=null)
					{
						ArrayList subStAr=(ArrayList)subObj;
						for(int i=0;i<subStAr.Count;i++)
							{
								subSt+=subStAr[i].ToString();
							}
					}
				else
					{
						subSt="--";
					}
				this.SubItems.Add(subSt);

				subObj=mail.HeaderHash["FROM"];
				subSt="";
				if(subObj!=null)
					{
						ArrayList subStAr=(ArrayList)subObj;
						for(int i=0;i<subStAr.Count;i++)
							{
								subSt+=subStAr[i].ToString();
							}
					}
				else
					{
						subSt="--";
					}
				// The sender column gets a "* " prefix when the mail went to more than one
				// recipient, judged by a comma in the joined To value or by any CC header.
				string multiSt="* ";
				subObj=mail.HeaderHash["TO"];
				if(subObj!=null)
					{
						addrSt="";
						ArrayList subStAr=(ArrayList)subObj;
						for(int i=0;i<subStAr.Count;i++)
							{
								addrSt+=subStAr[i].ToString();
							}
						// A comma at position 0 does not count, since LastIndexOf must return more
						// than 0.
						if(addrSt.LastIndexOf(",")>0)
							{
								subSt=multiSt+subSt;
							}
					}
				subObj=mail.HeaderHash["CC"];
				// A CC header alone is enough for the prefix, and the StartsWith check stops it
				// being added twice when To already set it.
				if(subObj!=null && !subSt.StartsWith(multiSt))
					{
						subSt=multiSt+subSt;
					}
				this.SubItems.Add(subSt);

				subObj=mail.HeaderHash["DATE"];
				subSt="";
				if(subObj!=null)
					{
						ArrayList subStAr=(ArrayList)subObj;
						for(int i=0;i<subStAr.Count;i++)
							{
								subSt+=subStAr[i].ToString();
							}
						// The reformatted value can still be "--" even when the header exists.
						subSt=GetDateString(subSt);
					}
				else
					{
						subSt="--";
					}
				this.SubItems.Add(subSt);
				// The size column is the character count of the header and body text plus one, not
				// a byte count.
				this.SubItems.Add((mail.HeaderText.Length+mail.ContentText.Length+1).ToString());
			}
		}
		internal MailListViewItem()
		{
		}


		/// <summary>
		/// Reads day, month, year, time and zone by token position. Returns "--" for fewer than
		/// four tokens or any parse failure. Returns the date with the time as written when there
		/// is no zone token or the zone is unknown, and the converted local time otherwise.
		/// </summary>
		private static string GetDateString(string dateSt)
		{
			string result=dateSt;
			// Runs of spaces or tabs leave empty tokens. The loop copies the non-blank tokens
			// forward into dateStAr2, with j counting the blanks, and the array is then rebuilt j
			// shorter so the token positions stay fixed.
			string[] dateStAr=dateSt.Split(new Char[] {' ','\t'});
			string[] dateStAr2=new string[dateStAr.Length];
			int j=0;
			for(int i=0;i<dateStAr.Length;i++)
				{
					if(dateStAr[i].Trim().Length==0)
						{
							j++;
						}
					else
						{
							dateStAr2[i-j]=dateStAr[i];
						}
				}
			if(j>0)
				{
					dateStAr=new string[dateStAr.Length-j];
					for(int i=0;i<dateStAr.Length;i++)
						{
							dateStAr[i]=dateStAr2[i];
						}
				}
			dateStAr2=null;
			if(dateStAr.Length>3)
				{
					try
						{
							int offset=0;
							// A first token with a comma is taken as the weekday. Without it every
							// index shifts down by one, so in "5 Mar 98 10:20 +0900" the day is
							// read from index 0 instead of 1.
							if(dateStAr[0].IndexOf(",")<0)
								{
									offset=-1;
								}
							int year=0;
							int month=0;
							int day=0;
							string yearSt="";
							string monthSt="";
							string daySt="";
							string timeSt="";
							year=int.Parse(dateStAr[3+offset]);
							// Two-digit years are widened: 98 becomes 1998 and 05 becomes 2005,
							// and 70 itself becomes 2070 because the test is year>70. Years of
							// 1900 or more keep the token text.
							if(year<1900)
								{
									if(year>70)
										{
											year+=1900;
											yearSt=year.ToString();
										}
									else
										{
											year+=2000;
											yearSt=year.ToString();
										}
								}
							else
								{
									yearSt=dateStAr[3+offset];
								}
							// An empty name gives the invariant culture, whose English
							// abbreviations make "Mar" match index 2 and give month 3. The match
							// is case-sensitive, and an unmatched name leaves monthSt empty, so
							// int.Parse throws and the result is "--".
							CultureInfo ci=CultureInfo.CreateSpecificCulture("");
							System.Globalization.DateTimeFormatInfo dateTimeFormat=ci.DateTimeFormat;
							string[] monthFullSt=dateTimeFormat.AbbreviatedMonthNames;
							for(int i=0;i<monthFullSt.Length;i++)
								{
									if(monthFullSt[i]==dateStAr[2+offset])
										{
											monthSt=(i+1).ToString();
											break;
										}
								}
							month=int.Parse(monthSt);
							if(monthSt.Length<2)
								{
									monthSt="0"+monthSt;
								}
							// Day and month are zero-padded to two digits for display, while the
							// int values feed the conversion.
							day=int.Parse(dateStAr[1+offset]);
							daySt=dateStAr[1+offset];
							if(daySt.Length<2)
								{
									daySt="0"+daySt;
								}
							string[] timeAr=dateStAr[4+offset].Split(new Char[] {':'});
							// The upper-cased whole string is searched for spelled-out zone names,
							// which may appear anywhere, such as in a trailing comment.
							dateSt=dateSt.ToUpper();
							string secondSt="0";
							// A time token without a colon shows as "--:--:--". Seconds default to
							// "0" when only hours and minutes are given.
							if(timeAr.Length>=2)
								{
									if(timeAr.Length==3)
										{
											secondSt=timeAr[2];
										}
									
									try
										{
											int hour=int.Parse(timeAr[0]);
											int minute=int.Parse(timeAr[1]);
											// Only a token after the time triggers conversion;
											// without one the time token is kept as written.
											if(dateStAr.Length>5+offset)
												{
													// Branches are tested in order and the first hit
													// wins, with tokens matched by substring. A token
													// containing "UT" lands in the zero-offset branch,
													// and "EDT" is tested before "EST".
													if(dateStAr[5+offset].IndexOf("JST")>-1 || dateSt.IndexOf("JAPAN STANDARD TIME")>-1)
														{
															result=GetDateString(year,month,day,hour,minute,secondSt,9,0);
														}
													else if(dateStAr[5+offset].IndexOf("GMT")>-1 || dateStAr[5+offset].IndexOf("UT")>-1 || dateStAr[5+offset].IndexOf("UTC")>-1 || dateSt.IndexOf("GREENWICH MEAN TIME")>-1 || dateSt.IndexOf("COORDINATED UNIVERSAL TIME")>-1)
														{
															result=GetDateString(year,month,day,hour,minute,secondSt,0,0);
														}
													else if(dateStAr[5+offset].IndexOf("EDT")>-1 || dateSt.IndexOf("EASTERN DAYLIGHT TIME")>-1)
														{
															result=GetDateString(year,month,day,hour,minute,secondSt,-4,0);
														}
													else if(dateStAr[5+offset].IndexOf("EST")>-1 || dateStAr[5+offset].IndexOf("CDT")>-1 || dateSt.IndexOf("EASTERN STANDARD TIME")>-1 || dateSt.IndexOf("CENTRAL DAYLIGHT TIME")>-1)
														{
															result=GetDateString(year,month,day,hour,minute,secondSt,-5,0);
														}
													else if(dateStAr[5+offset].IndexOf("CST")>-1 || dateStAr[5+offset].IndexOf("MDT")>-1 || dateSt.IndexOf("CENTRAL STANDARD TIME")>-1 || dateSt.IndexOf("MOUNTAIN DAYLIGHT TIME")>-1)
														{
															result=GetDateString(year,month,day,hour,minute,secondSt,-6,0);
														}
													else if(dateStAr[5+offset].IndexOf("MST")>-1 || dateStAr[5+offset].IndexOf("PDT")>-1 || dateSt.IndexOf("MOUNTAIN STANDARD TIME")>-1 || dateSt.IndexOf("PACIFIC DAYLIGHT TIME")>-1)
														{
															result=GetDateString(year,month,day,hour,minute,secondSt,-7,0);
														}
													else if(dateStAr[5+offset].IndexOf("PST")>-1 || dateSt.IndexOf("PACIFIC STANDARD TIME")>-1)
														{
															result=GetDateString(year,month,day,hour,minute,secondSt,-8,0);
														}
													else if(dateStAr[5+offset].Length==1)
														{
															switch(dateStAr[5+offset])
																{
																case "A":
																	result=GetDateString(year,month,day,hour,minute,secondSt,-1,0);
																	break;
																case "B":
																	result=GetDateString(year,month,day,hour,minute,secondSt,-2,0);
																	break;
																case "C":
																	result=GetDateString(year,month,day,hour,minute,secondSt,-3,0);
																	break;
																case "D":
																	result=GetDateString(year,month,day,hour,minute,secondSt,-4,0);
																	break;
																case "E":
																	result=GetDateString(year,month,day,hour,minute,secondSt,-5,0);
																	break;
																case "F":
																	result=GetDateString(year,month,day,hour,minute,secondSt,-6,0);
																	break;
																case "G":
																	result=GetDateString(year,month,day,hour,minute,secondSt,-7,0);
																	break;
																case "H":
																	result=GetDateString(year,month,day,hour,minute,secondSt,-8,0);
																	break;
																case "I":
																	result=GetDateString(year,month,day,hour,minute,secondSt,-9,0);
																	break;
																case "K":
																	result=GetDateString(year,month,day,hour,minute,secondSt,-10,0);
																	break;
																case "L":
																	result=GetDateString(year,month,day,hour,minute,secondSt,-11,0);
																	break;
																case "M":
																	result=GetDateString(year,month,day,hour,minute,secondSt,-12,0);
																	break;
																case "N":
																	result=GetDateString(year,month,day,hour,minute,secondSt,1,0);
																	break;
																case "O":
																	result=GetDateString(year,month,day,hour,minute,secondSt,2,0);
																	break;
																case "P":
																	result=GetDateString(year,month,day,hour,minute,secondSt,3,0);
																	break;
																case "Q":
																	result=GetDateString(year,month,day,hour,minute,secondSt,4,0);
																	break;
																case "R":
																	result=GetDateString(year,month,day,hour,minute,secondSt,5,0);
																	break;
																case "S":
																	result=GetDateString(year,month,day,hour,minute,secondSt,6,0);
																	break;
																case "T":
																	result=GetDateString(year,month,day,hour,minute,secondSt,7,0);
																	break;
																case "U":
																	result=GetDateString(year,month,day,hour,minute,secondSt,8,0);
																	break;
																case "V":
																	result=GetDateString(year,month,day,hour,minute,secondSt,9,0);
																	break;
																case "W":
																	result=GetDateString(year,month,day,hour,minute,secondSt,10,0);
																	break;
																case "X":
																	result=GetDateString(year,month,day,hour,minute,secondSt,11,0);
																	break;
																case "Y":
																	result=GetDateString(year,month,day,hour,minute,secondSt,12,0);
																	break;
																case "Z":
																default:
																	result=GetDateString(year,month,day,hour,minute,secondSt,0,0);
																	break;
																}
														}
													else
														{
															// A numeric offset is split into hours and minutes.
															// "+0930" gives 930, which splits into 9 and 30.
															// "-0530" gives -530, which splits into -5 and -30,
															// because integer division and remainder keep the
															// sign. A zone name not known here leaves the time as
															// written.
															int number;
															// Parentheses are stripped before parsing, so
															// "(+0900)" is read like "+0900".
															if(!int.TryParse(dateStAr[5+offset].Replace("(","").Replace(")",""),out number))
																{
																	return yearSt+"/"+monthSt+"/"+daySt+" "+dateStAr[4+offset];
																}
															int spanh=number/100;
															int spanm=number%100;
															result=GetDateString(year,month,day,hour,minute,secondSt,spanh,spanm);
														}
													// A converted value is returned here. Only the paths
													// with no zone token or a failed time parse reach
													// the plain format below (an unknown zone name returns
													// it above).
													return result;
												}
											else
												{
													timeSt=dateStAr[4+offset];
												}
										}
									catch(Exception)
										{
											// A non-numeric hour or minute makes the time part
											// "--:--:--" while the date part is kept.
											timeSt="--:--:--";
										}
								}
							else
								{
									timeSt="--:--:--";
								}
							result=yearSt+"/"+monthSt+"/"+daySt+" "+timeSt;
						}
					catch(Exception)
						{
							result="--";
						}
				}
			else
				{
					return "--";
				}
			return result;
		}

		/// <summary>
		/// Shifts a time given at offset spanH:spanM to the machine's local offset and formats it;
		/// seconds pass through as text and are only zero-padded. Returns "--" for an invalid date,
		/// such as day 31 in a 30-day month, because the DateTime constructor throws.
		/// </summary>
		private static string GetDateString(int year,int month,int day,int hour,int minute,string secondSt,int spanH,int spanM)
		{
			string yearSt=year.ToString();
			string monthSt=month.ToString();
			string daySt=day.ToString();
			try
				{
					int dayOffset=0;
					TimeZone zone=System.TimeZone.CurrentTimeZone;
					// The local offset is the one in force on the mail's day, daylight saving included.
					TimeSpan offset=zone.GetUtcOffset(new System.DateTime(year,month,day));
					int offsetH=offset.Hours;
					int offsetM=offset.Minutes;
					// The shift is the local offset minus the mail's offset: 10:20 at +0900 on a
					// UTC machine gives hour 10+0-9=1, so 01:20.
					if(offsetH!=spanH || offsetM!=spanM)
						{
							hour+=offsetH-spanH;
							minute+=offsetM-spanM;
							// The minute shift can carry more than one hour either way, because the
							// two minute offsets can differ by up to 118 minutes.
							if(minute>59)
								{
									int tmpH=minute/60;
									hour+=tmpH;
									minute=minute-tmpH*60;
								}
							else if(minute<0)
								{
									// For a negative minute, (59-minute)/60 hours are borrowed. A
									// minute of -30 gives 89/60=1, so minute becomes 30 and the
									// hour drops by one; -60 gives 119/60=1 and minute 0.
									int tmpH=(59-minute)/60;
									hour-=tmpH;
									minute+=tmpH*60;
								}
							// The hour is wrapped once into the day range, moving the date by one
							// day: 05:00 at +0900 on a UTC machine gives -4, so 20:00 on the
							// previous day.
							if(hour>=24)
								{
									dayOffset=1;
									hour=hour-24;
								}
							else if(hour<0)
								{
									dayOffset=-1;
									hour=hour+24;
								}
						}
					if(dayOffset!=0)
						{
							// AddDays handles month and year rollover, so the last day of December
							// plus one becomes the first of January of the next year.
							System.DateTime dd=new System.DateTime(year,month,day);
							dd=dd.AddDays(dayOffset);
							year=dd.Year;
							yearSt=year.ToString();
							month=dd.Month;
							monthSt=month.ToString();
							day=dd.Day;
							daySt=day.ToString();
						}
				}
			catch(Exception)
				{
					return "--";
				}
			if(monthSt.Length<2)
				{
					monthSt="0"+monthSt;
				}
			if(daySt.Length<2)
				{
					daySt="0"+daySt;
				}
			// Hour and minute are zero-padded to two digits, giving a fixed-width yyyy/MM/dd
			// HH:mm:ss.
			string timeSt=hour>9?hour.ToString():"0"+hour.ToString();
			timeSt+=":"+(minute>9?minute.ToString():"0"+minute.ToString());
			timeSt+=":"+(secondSt.Length<2?"0"+secondSt:secondSt);
			string dateTimeSt=yearSt+"/"+monthSt+"/"+daySt+" "+timeSt;
			return dateTimeSt;
		}

		private Mail mail;
	}
}
