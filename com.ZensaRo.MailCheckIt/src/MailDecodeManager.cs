/*
 * Turns raw mail header and body text into readable strings. DoHeaderDecoding expands encoded
 * words of the form =?charset?mode?text?= and then handles raw ISO-2022-JP escape sequences.
 * DoParseHeader splits a header block into a Hashtable that maps upper-cased names to ArrayLists
 * of values. DoContentsDecoding reads those lists to choose a body decoder by charset and transfer
 * encoding. For multipart or message/rfc822 bodies it splits the text, decodes each part's header
 * with DoHeaderDecoding and DoParseHeader, and recurses on the part's body. Every
 * character-decoding helper returns its input unchanged when an exception is thrown inside it.
 */
using System;
using System.Text;
using System.Collections;
using System.IO;

namespace com.ZensaRo.MailCheckIt
{
	/// <summary>
	/// MailDecodeManager の概要の説明です。
	/// </summary>
	public class MailDecodeManager
	{
		// constructor
		private MailDecodeManager() {}

		//! <summary>
		//! ヘッダーのデコード
		//! </summary>
		//! <param name="baseSt"></param>
		//! <returns></returns>
		internal static string DoHeaderDecoding( string baseSt )
		{
			// fromIndexPosition is where the next "=?" search starts, and selectedIndexPosition is
			// the end of the text already copied. Example "ab =?utf-8?Q?x?= cd": "=?" is at 3 and
			// the first "?" after it at 10, so the charset is "utf-8" and the mode "Q"; the
			// pending "ab " is kept, the closing "?=" is found at 14, "x" is decoded, and copying
			// resumes at 16, giving "ab x cd".
			int fromIndexPosition = 0;
			StringBuilder StrBuilder = new StringBuilder();
			int selectedIndexPosition = 0;

			while( (  fromIndexPosition = baseSt.IndexOf( "=?", fromIndexPosition )) > -1 )
			{

				int qmark1Position = baseSt.IndexOf( "?", fromIndexPosition + 2 );
				// Without a later "?" the "=?" is not an encoded word: the rest of that line is
				// copied literally and scanning resumes after its line break, or, on the last
				// line, only the two characters are copied and scanning moves past them.
				if( qmark1Position < 0 )
				{
					if( fromIndexPosition > selectedIndexPosition )
					{
						StrBuilder.Append( baseSt.Substring( selectedIndexPosition, fromIndexPosition - selectedIndexPosition ) );	
					}
					int enterPos = baseSt.IndexOf( Environment.NewLine, fromIndexPosition + 2 );
					if( enterPos > -1 )
					{
						StrBuilder.Append( baseSt.Substring( fromIndexPosition, enterPos - fromIndexPosition ) );
						selectedIndexPosition = fromIndexPosition = enterPos + Environment.NewLine.Length;
					}
					else
					{
						StrBuilder.Append( baseSt.Substring( fromIndexPosition, 2 ) );
						fromIndexPosition = selectedIndexPosition = fromIndexPosition + 2;
					}
				}
				else
				{
					// The charset name lies between "=?" and the first "?"; the single character
					// after that "?" picks the mode, and the text starts three characters after
					// it, past the mode letter and its closing "?".
					string encName = baseSt.Substring( fromIndexPosition + 2, qmark1Position - ( fromIndexPosition + 2 ) );
						
					string modeSt = baseSt.Substring( qmark1Position + 1, 1 ).ToUpper( );

					string beforeSpaceSt	= "";
					string contentsSt		= "";

					// Whatever lies between the previous word and this one, including spaces
					// between two adjacent encoded words, is kept in front of the decoded text.
					if( fromIndexPosition > selectedIndexPosition )
						beforeSpaceSt = baseSt.Substring( selectedIndexPosition, fromIndexPosition - selectedIndexPosition );

					// When no closing "?=" follows, everything to the end counts as encoded text
					// and nothing is left to copy afterwards.
					int qmark2Position = baseSt.IndexOf( "?=", qmark1Position + 3 );
					if( qmark2Position > -1 )
					{
						contentsSt = baseSt.Substring( qmark1Position + 3, qmark2Position - ( qmark1Position + 3 ) );

						selectedIndexPosition = qmark2Position + 2;
					}
					else
					{
						contentsSt = baseSt.Substring( qmark1Position + 3 );
						selectedIndexPosition = baseSt.Length;
					}

					// Any mode letter other than B is treated as Q, where "_" stands for a space
					// before the =XX bytes are decoded.
					if( modeSt.Equals( "B" ) )	// BASE64 mode
					{
						StrBuilder.Append( beforeSpaceSt + GetBDecodeString( encName, contentsSt ) );
					}
					else						// Q mode
					{
						StrBuilder.Append( beforeSpaceSt + GetQDecodeString( encName, contentsSt.Replace( "_", " " ) ) );
					}
					fromIndexPosition = selectedIndexPosition;
				}
			}

			if( selectedIndexPosition != baseSt.Length )
			{
				StrBuilder.Append( baseSt.Substring( selectedIndexPosition ) );
			}

			// The assembled string goes through GetJISDecodeString so raw ISO-2022-JP escape
			// sequences outside encoded words are converted too.
			return GetJISDecodeString( StrBuilder.ToString() );
		}

		//! <summary>
		//! コンテンツのデコード
		//! </summary>
		//! <param name="baseSt"></param>
		//! <param name="headerHash"></param>
		//! <returns></returns>
		internal static string DoContentsDecoding( string baseSt, Hashtable headerHash, ref bool hasAttach, int nestCount )
		{
			// Each header value is an ArrayList from DoParseHeader whose entries are concatenated
			// before use. The path is chosen in order: a Content-Type with charset= decodes by
			// transfer encoding or charset; one without charset but with boundary splits a
			// multipart body; message/rfc822 decodes an embedded message; anything else decodes by
			// transfer encoding as ISO-2022-JP; no Content-Type only gets the JIS escape handling.
			// hasAttach is only ever set to true, so it reports any attachment in any nested part.
			try
			{
				object tmpObj = headerHash[ "CONTENT-TYPE" ];
				if( tmpObj != null )
				{
					ArrayList arr = (ArrayList)tmpObj;
					string headerContentTypeSt = "";
					for( int ii = 0; ii < arr.Count; ii ++ )
					{
						headerContentTypeSt += arr[ ii ].ToString();
					}

					int charsetPos = headerContentTypeSt.ToLower().IndexOf( "charset=" );
					if( charsetPos > -1 )
					{
						// The charset is everything after "charset=", trimmed, with all double
						// quotes removed and cut at the first ";": 'text/plain;
						// charset="ISO-2022-JP"; format=flowed' gives ISO-2022-JP.
						string charsetSt = headerContentTypeSt.Substring( charsetPos + "charset=".Length ).Trim().Replace( "\"", "" );
						int charsetEndPos = charsetSt.IndexOf(";" );
						if( charsetEndPos > -1 )
							charsetSt = charsetSt.Substring( 0, charsetEndPos );

						tmpObj = headerHash[ "CONTENT-TRANSFER-ENCODING" ];
						if( tmpObj != null )
						{
							arr = (ArrayList)tmpObj;
							string headerContentEncodingSt = "";
							for( int ii = 0; ii < arr.Count; ii ++ )
							{
								headerContentEncodingSt += arr[ ii ].ToString();
							}

							tmpObj = headerHash[ "CONTENT-DISPOSITION" ];
							if( tmpObj != null )
							{
								arr = (ArrayList)tmpObj;
								string headerContentDispSt = "";
								for( int ii = 0; ii < arr.Count; ii ++ )
								{
									headerContentDispSt += arr[ ii ].ToString();
								}
								// A Content-Disposition containing "attachment" in any letter case
								// marks the message as having an attachment; the body is still
								// decoded.
								if( headerContentDispSt.ToLower().IndexOf( "attachment" ) > -1 )
								{
									hasAttach = true;
								}
							}

							switch( headerContentEncodingSt.ToLower( ) )
							{
								case "quoted-printable":
									baseSt = GetQDecodeString( charsetSt, baseSt );
									break;
								case "base64":
									// Base64 bodies are decoded only for text/plain or text/html
									// parts, so other parts stay encoded; an empty decode result
									// keeps the original text.
									if( headerContentTypeSt.ToLower().IndexOf( "text/plain" ) > -1 || headerContentTypeSt.ToLower().IndexOf( "text/html" ) > -1 )
									{
										string decodedSt = GetBase64DecodeString( charsetSt, baseSt );
										if( decodedSt.Length > 0 )
											baseSt = decodedSt;
									}
									break;
								// 7bit text declared as Shift_JIS, in either spelling, goes
								// through the Shift_JIS byte adjustment; every other charset gets
								// only the JIS escape handling.
								case "7bit":
									if( charsetSt != null )
									{
										if( charsetSt.ToLower().Equals( "shift-jis" ) || charsetSt.ToLower().Equals( "shift_jis" ) )
										{
											baseSt = GetShiftJISDecodeString( baseSt );
										}
										else
										{
											baseSt = GetJISDecodeString( baseSt );
										}
									}
									else
									{
										baseSt = GetJISDecodeString( baseSt );
									}
									break;
								// 8bit text uses Shift_JIS, UTF-8, or a round trip through the
								// named charset.
								case "8bit":
									if( charsetSt != null )
									{
										if( charsetSt.ToLower().Equals( "shift-jis" ) || charsetSt.ToLower().Equals( "shift_jis" ) )
										{
											baseSt = GetShiftJISDecodeString( baseSt );
										}
										else if( charsetSt.ToLower().Equals( "utf-8" ) )
										{
											baseSt = GetUTF8DecodeString( baseSt );
										}
										else
										{
											baseSt = GetDecodeString( charsetSt, baseSt );
										}
									}
									break;
								// Unknown transfer encodings get both the JIS escape handling and
								// the charset round trip.
								default:
									baseSt = GetJISDecodeString( baseSt );
									baseSt = GetDecodeString( charsetSt, baseSt );
									break;
							}
						}
						else
						{
							// Without a transfer-encoding header, only ISO-2022-JP gets the escape
							// handling; other charsets are round-tripped through their encoding,
							// and an unknown name leaves the text as it is.
							switch( charsetSt.ToLower( ) )
							{
								case "iso-2022-jp":
									baseSt = GetJISDecodeString( baseSt );
									break;
								default:
									baseSt = GetDecodeString( charsetSt, baseSt );
									break;
							}
						}
					}
					else
					{
						int boundaryPos = headerContentTypeSt.ToLower().IndexOf( "boundary" );
						if( boundaryPos > -1 )
						{
							// boundaryPos moves to the "=" after the word boundary; qmarkPos is
							// the first double quote after that, which decides between a quoted
							// and an unquoted value.
							boundaryPos = headerContentTypeSt.IndexOf( "=", boundaryPos + "boundary".Length );
							int qmarkPos = headerContentTypeSt.IndexOf( "\"", boundaryPos + 1 );
							int nextMarkPos;
							if( qmarkPos < 0 )	// ダブルクォーテーションなし
							{
								// An unquoted value starts right after "=" and ends at the nearest
								// ";", space or tab, or at the end of the header when none
								// follows.
								qmarkPos = boundaryPos + 1;
								int semiPos = headerContentTypeSt.IndexOf( ";", qmarkPos );
								int spacePos = headerContentTypeSt.IndexOf( " ", qmarkPos );
								int tPos = headerContentTypeSt.IndexOf( "\t", qmarkPos );
								if( semiPos < 0 )
								{
									if( spacePos < 0 )
									{
										if( tPos < 0 )
										{
											nextMarkPos = headerContentTypeSt.Length;
										}
										else
										{
											nextMarkPos = tPos;
										}
									}
									else
									{
										if( tPos < 0 )
										{
											nextMarkPos = spacePos;
										}
										else
										{
											nextMarkPos = ( spacePos < tPos ) ? spacePos : tPos;
										}
									}
								}
								else
								{
									if( spacePos < 0 )
									{
										nextMarkPos = ( semiPos < tPos ) ? semiPos : tPos;
										if( tPos < 0 )
										{
											nextMarkPos = semiPos;
										}
										else
										{
											nextMarkPos = ( semiPos < tPos ) ? semiPos : tPos;
										}
									}
									else
									{
										if( tPos < 0 )
										{
											nextMarkPos = ( semiPos < spacePos ) ? semiPos : spacePos;
										}
										else
										{
											nextMarkPos = ( semiPos < spacePos ) ? semiPos : spacePos;
											nextMarkPos = ( nextMarkPos < tPos ) ? nextMarkPos : tPos;
										}
									}
								}
							}
							else
							{
								// A quoted value starts after the opening quote and ends at the
								// next quote, so for 'boundary="abc"' mPartMarkSt is abc.
								qmarkPos ++;
								nextMarkPos = headerContentTypeSt.IndexOf( "\"", qmarkPos + 1 );
							}
							string mPartMarkSt = headerContentTypeSt.Substring( qmarkPos, nextMarkPos - qmarkPos ).Trim();

							StringBuilder sb = new StringBuilder( );

							// Of the text before the first boundary, only the part up to its first
							// line break is kept, and only if that part is not empty.
							int endMarkPos = baseSt.IndexOf( mPartMarkSt );
							if( endMarkPos > -1 )	// 本文よりパーティションあり
							{
								endMarkPos = baseSt.Substring( 0, endMarkPos ).IndexOf( "\r\n" );
								if( endMarkPos > 0 )
								{
									sb.Append( baseSt.Substring( 0, endMarkPos ) );
								}
							}

							// Each part is rebuilt as its boundary line, its decoded header, its
							// recursively decoded body and then its closing boundary line if any.
							// A part whose content is only line breaks, or that has no blank line
							// between header and body, is copied unchanged.
							ArrayList arList = GetMultiPartList( mPartMarkSt, baseSt );
							for( int ii = 0; ii < arList.Count; ii ++ )
							{
								MultiPart mp = (MultiPart)arList[ ii ];
								if( mp.Content.Replace( "\r\n", "" ).Length > 0 )
								{
									int tmpPos = mp.Content.IndexOf( "\r\n\r\n" );
									if( tmpPos > -1 )
									{
										// The header block keeps its terminating "\r\n\r\n" so the
										// rebuilt part still separates header from body.
										tmpPos = tmpPos + 4;
										string mpheader = mp.Content.Substring( 0, tmpPos );
										mpheader = DoHeaderDecoding( mpheader );
										Hashtable mphashtable = DoParseHeader( mpheader );
										sb.Append( mp.Header + mpheader );
										sb.Append( DoContentsDecoding( mp.Content.Substring( tmpPos ),
																		mphashtable,
																		ref hasAttach,
																		nestCount + 1 ) );
										sb.Append( mp.Footer );
									}
									else
									{
										sb.Append( mp.Header );
										sb.Append( mp.Content );
										sb.Append( mp.Footer );
									}
								}
								else
								{
									sb.Append( mp.Header + mp.Content + mp.Footer );
								}
							}
							baseSt = sb.ToString();
						}
						else
						{
							// An embedded message is split at its first blank line, and its
							// decoded header is returned in front of its recursively decoded body,
							// with nestCount one higher. With no blank line the body is returned
							// unchanged.
							if( headerContentTypeSt.ToLower().IndexOf( "message/rfc822" ) > -1 )
							{
								int contentPos = baseSt.IndexOf( "\r\n\r\n" );
								if( contentPos > -1 )
								{
									contentPos = contentPos + 4;
									string header = baseSt.Substring( 0, contentPos );
									header = DoHeaderDecoding( header );
									Hashtable hashtable = DoParseHeader( header );
									baseSt = baseSt.Substring( contentPos );
									return header + DoContentsDecoding( baseSt, hashtable, ref hasAttach, nestCount + 1 );
								}
							}
							else
							{
								// With no charset parameter and no transfer-encoding header the
								// body is returned as is; otherwise ISO-2022-JP is assumed for
								// every decoder below.
								tmpObj = headerHash[ "CONTENT-TRANSFER-ENCODING" ];
								if( tmpObj != null )
								{
									arr = (ArrayList)tmpObj;
									string headerContentEncodingSt = "";
									for( int ii = 0; ii < arr.Count; ii ++ )
									{
										headerContentEncodingSt += arr[ ii ].ToString();
									}

									tmpObj = headerHash[ "CONTENT-DISPOSITION" ];
									if( tmpObj != null )
									{
										arr = (ArrayList)tmpObj;
										string headerContentDispSt = "";
										for( int ii = 0; ii < arr.Count; ii ++ )
										{
											headerContentDispSt += arr[ ii ].ToString();
										}
										if( headerContentDispSt.ToLower().IndexOf( "attachment" ) > -1 )
										{
											hasAttach = true;
										}
									}

									switch( headerContentEncodingSt.ToLower( ) )
									{
										case "base64":
											if( headerContentTypeSt.ToLower().IndexOf( "text/plain" ) > -1 || headerContentTypeSt.ToLower().IndexOf( "text/html" ) > -1 )
											{
												string decodedSt = GetBase64DecodeString( "iso-2022-jp", baseSt );
												if( decodedSt.Length > 0 )
													baseSt = decodedSt;
											}
											break;
										case "7bit":
											baseSt = GetJISDecodeString( baseSt );
											break;
										case "quoted-printable":
											baseSt = GetQDecodeString( "iso-2022-jp", baseSt );
											break;
										default:
											baseSt = GetJISDecodeString( baseSt );
											baseSt = GetDecodeString( "iso-2022-jp", baseSt );
											break;
									}
								}
							}
						}
					}
				}
				else
				{
					baseSt = GetJISDecodeString( baseSt );
				}

			}
			catch( Exception )
			{
			}

			// Exceptions inside the try are swallowed, so the caller receives baseSt as far as it
			// had been decoded when the exception occurred.
			return baseSt;
		}

		//! <summary>
		//! Bモードのデコード
		//! </summary>
		//! <param name="encName"></param>
		//! <param name="valueSt"></param>
		//! <returns></returns>
		private static string GetBDecodeString( string encName, string valueSt )
		{
			try
			{
				// The Base64 text is decoded to bytes and read with the named charset, and NUL
				// characters are removed from the result. An unknown charset or invalid Base64
				// returns the still-encoded text.
				Encoding thisEncoding = Encoding.GetEncoding( encName );
				string decodedMailString = thisEncoding.GetString( Convert.FromBase64String( valueSt ) );
				decodedMailString = decodedMailString.Replace( "\0", "" );
				return decodedMailString;
			}
			catch ( Exception )
			{
				return valueSt;
			}
		}

		//! <summary>
		//! Qモードのデコード
		//! </summary>
		//! <param name="encName"></param>
		//! <param name="valueSt"></param>
		//! <returns></returns>
		private static string GetQDecodeString( string encName, string valueSt )
		{
			try
			{
				Encoding thisEncoding = Encoding.GetEncoding( encName );
				Decoder decoder = thisEncoding.GetDecoder();

				int equalPos = 0;

				int targetPosition = 0;
				// Bytes are collected in msteam: plain characters are written as their low 8 bits,
				// each "=XX" as the hexadecimal byte XX, and the whole buffer is decoded with the
				// charset at the end. For "A=3Db" the bytes are 'A', 0x3D and 'b', read as "A=b"
				// in an ASCII-compatible charset.
				MemoryStream msteam = new MemoryStream();

				while( ( equalPos = valueSt.IndexOf( "=", targetPosition ) ) > -1 )
				{
					if( targetPosition < equalPos )
					{
						char[] cs = valueSt.Substring( targetPosition, equalPos - targetPosition ).ToCharArray();
						for( int ii = 0; ii < cs.Length; ii ++ )
						{
							msteam.WriteByte( (byte)cs[ ii ] );
						}
					}

					// An "=" among the last two characters cannot carry two hex digits, so the
					// loop stops and the code below copies it and what follows literally: "a=4"
					// stays "a=4".
					if( equalPos >= valueSt.Length - 2 )	// "=XX"で文字列の終わり
					{
						break;
					}
					// Only a line break directly after "=" is a soft break: "ab=\r\ncd" skips the
					// "=" and the line break and yields "abcd".
					int enterPos = valueSt.IndexOf( "\r\n", equalPos );
					if( enterPos > -1 )
					{
						if( enterPos - equalPos < 2 )	// "="で行末は前の行にくっつける
						{
							targetPosition = enterPos + "\r\n".Length;
							continue;
						}
					}

					// Two characters after "=" that are not hex digits make Convert.ToByte throw,
					// and the whole value comes back undecoded.
					msteam.WriteByte( Convert.ToByte( valueSt.Substring( equalPos + 1, 2 ), 16 ) );
					targetPosition = equalPos + 3;
				}

				if( equalPos > -1 )	// 文字列の終わりに"="が残っているとき
				{
					char[] c = valueSt.Substring( equalPos ).ToCharArray();
					for( int ii = 0; ii < c.Length; ii ++ )
					{
						msteam.WriteByte( (byte)c[ ii ] );
					}
				}
				else if( targetPosition < valueSt.Length )
				{
					char[] c = valueSt.Substring( targetPosition ).ToCharArray();
					for( int ii = 0; ii < c.Length; ii ++ )
					{
						msteam.WriteByte( (byte)c[ ii ] );
					}
				}

				// GetBuffer returns the stream's whole internal array, which can be longer than
				// the bytes written and has a zero tail; that is why the decoded characters are
				// cut at the first NUL.
				char[] decodedBuffer = new char[	msteam.GetBuffer().Length ];

				int charsRemoved = decoder.GetChars( msteam.GetBuffer(), 0, decodedBuffer.Length, decodedBuffer, 0 );

				for( int i = 0; i < charsRemoved; i ++ )
				{
					if( decodedBuffer[ i ] == '\0' )
					{
						charsRemoved = i;
						break;
					}
				}

				return new string( decodedBuffer, 0, charsRemoved );
			}
			catch ( Exception )
			{
				return valueSt;
			}
		}


		//! <summary>
		//! デコード付きのGetStringメソッド
		//! </summary>
		//! <param name="encName"></param>
		//! <param name="valueSt"></param>
		//! <returns></returns>
		private static string GetDecodeString( string encName, string valueSt )
		{
			try
			{
				// The text is encoded and decoded again with the same named charset, with no
				// byte-level decoding; an unknown charset name returns the text unchanged.
				Encoding thisEncoding = Encoding.GetEncoding( encName );
				return thisEncoding.GetString( thisEncoding.GetBytes( valueSt ) );
			}
			catch ( Exception )
			{
				return valueSt;
			}
		}

		//! <summary>
		//! JISデコード付きのGetStringメソッド
		//! </summary>
		//! <param name="valueSt"></param>
		//! <returns></returns>
		private static string GetJISDecodeString( string valueSt )
		{
			string retString;
			try
			{
				StringBuilder sb = new StringBuilder();

				int posDelimit = 0;		// 制御文字位置
				int posNext = 0;		
				int modeDelimit = 0;	// モード 0:標準/3:漢字モード
				bool isFinished = false;

				// The text is split at every character with code 27. The two characters after each
				// one select how the following text, up to the next such character, is handled:
				// "$B" sends it through GetJISDecodeProc, and any other pair copies it literally.
				// The code-27 character and its two selector characters are dropped. Text with no
				// such character is returned as is, and text before the first one is copied
				// unchanged.
				posNext = valueSt.IndexOf( ((char)decimal.Parse("27")).ToString() );
				if( posNext <= -1 )
				{
					return valueSt;
				}
				if( posNext > 0 )
				{
					sb.Append( valueSt.Substring( 0, posNext ) );
				}

				while( posNext < valueSt.Length - 1 ) // 最後文字に達していないとき
				{
					posDelimit = valueSt.IndexOf( ((char)decimal.Parse("27")).ToString(), posNext + 1 );
					if( posDelimit < 0 )
					{
						posDelimit = valueSt.Length;
					}
					// At least one character must follow the selector pair. A code-27 character
					// with fewer characters after it ends decoding, and what follows it is copied
					// only if another code-27 character comes later, so a trailing code-27 plus
					// "(B" is dropped.
					if( posNext + 3 < valueSt.Length )
					{
						switch( valueSt.Substring( posNext + 1, 2 ) )	// 制御コードを考慮
						{
							case "$B":
								modeDelimit = 3;	// 漢字モード
								sb.Append( GetJISDecodeProc( valueSt.Substring( posNext + 3, posDelimit - ( posNext + 3 ) )) );
								break;
							default:
								modeDelimit = 0;	// 漢字モードから脱する
								sb.Append( valueSt.Substring( posNext + 3, posDelimit - ( posNext + 3 ) ) );
								break;
						}
						if( posDelimit < valueSt.Length )
						{
							posNext = posDelimit;
						}
						else
						{
							isFinished = true;
							break;
						}
					}
					else
					{
						if( posDelimit < valueSt.Length )
						{
							sb.Append( valueSt.Substring( posNext + 1 ) );
						}
						isFinished = true;
						break;
					}
				}

				if( !isFinished )
				{
					if( modeDelimit == 0 )	// 漢字モードから脱しているとき
					{
						sb.Append( valueSt.Substring( posDelimit ) );
					}
					else
					{
						sb.Append( GetJISDecodeProc( valueSt.Substring( posDelimit ) ) );
					}
				}

				retString = sb.ToString();
			}
			catch ( Exception )
			{
				retString = valueSt;
			}
			return retString;
		}

		//! <summary>
		//! JISエンコード文字列をデコードする
		//! </summary>
		//! <param name="valueSt"></param>
		//! <returns></returns>
		private static string GetJISDecodeProc( string valueSt )
		{
			try
			{
				// The characters are taken as bytes through the iso-2022-jp encoding and handled
				// in pairs; each pair is rearranged into a Shift_JIS pair, and the result is read
				// with the Shift_JIS encoding.
				Encoding thisEncoding = Encoding.GetEncoding( "iso-2022-jp" );

				byte [] tmpBytes = thisEncoding.GetBytes( valueSt );
			
				// An odd first byte b maps to (b+1)/2+0x70 and its partner is raised by 0x1F; an
				// even one maps to b/2+0x70 and its partner is raised by 0x7D. A first result of
				// 0xA0 or more gains 0x40, and a second of 0x7F or more gains one. For 0x21 0x21
				// this gives 0x81 0x40; for 0x30 0x21 it gives 0x88 0x9E, then 0x9F. An odd byte
				// count indexes past the end, so the input is returned.
				for( int ii = 0; ii < tmpBytes.Length; ii += 2 )
				{
					if( tmpBytes[ ii ] % 2 == 1 )
					{
						tmpBytes[ ii ] = (byte)( ( tmpBytes[ ii ] + 1 ) / 2 + 0x70);
						tmpBytes[ ii + 1 ] = (byte)(tmpBytes[ ii + 1 ] + 0x1F); 
					}
					else
					{
						tmpBytes[ ii ] = (byte)(tmpBytes[ ii ] / 2 + 0x70);
						tmpBytes[ ii + 1 ] = (byte)(tmpBytes[ ii + 1 ] + 0x7D);
					}
					if( tmpBytes[ ii ] >= 0xA0)
					{
						tmpBytes[ ii ] = (byte)(tmpBytes[ ii ] + 0x40);
					}
					if( tmpBytes[ ii + 1 ] >= 0x7F )
					{
						tmpBytes[ ii + 1 ] = (byte)(tmpBytes[ ii + 1 ] + 0x01);
					}
				}
				return Encoding.GetEncoding( "Shift_JIS" ).GetString( tmpBytes );
			}
			catch ( Exception )
			{
				return valueSt;
			}
		}


		//! <summary>
		//! シフトジスエンコード文字列をデコードする
		//! </summary>
		//! <param name="valueSt"></param>
		//! <returns></returns>
		private static string GetShiftJISDecodeString( string valueSt )
		{
			try
			{
				// The bytes adjusted by the loop are read back with the same Shift_JIS encoding;
				// any exception returns the input.
				Encoding thisEncoding = Encoding.GetEncoding( "Shift_JIS" );
				byte [] tmpBytes = thisEncoding.GetBytes( valueSt );
				for( int ii = 0; ii < tmpBytes.Length; ii ++ )
				{
					switch( tmpBytes[ ii ] )
					{
						case 0x0A:
						case 0x0D:
							continue;
					}
					// Every control byte below 0x20 except CR and LF is raised by 0x80
					// together with the byte after it, which is then skipped. The addition wraps
					// at 256, so a following 0xA0 becomes 0x20.
					if( tmpBytes[ ii ] < 0x20 )
					{
						tmpBytes[ ii ] = (byte)( tmpBytes[ ii ] + 0x80 );
						if( ii < tmpBytes.Length - 1)
						{
							tmpBytes[ ii + 1 ] = (byte)( tmpBytes[ ii + 1 ] + 0x80 );
							ii ++;
						}
					}
				}

				return thisEncoding.GetString( tmpBytes );
			}
			catch ( Exception )
			{
				return valueSt;
			}
		}

		//! <summary>
		//! UTF-8エンコード文字列をデコードする
		//! </summary>
		//! <param name="valueSt"></param>
		//! <returns></returns>
		internal static string GetUTF8DecodeString( string valueSt )
		{
			try
			{
				Encoding thisEncoding = Encoding.UTF8;
				// Each character is reduced to one ASCII byte. Byte triples that match a
				// three-byte UTF-8 sequence with its high bits cleared get 0x80 added back to each
				// byte, and then the bytes are read as UTF-8.
				byte [] tmpBytes	= Encoding.ASCII.GetBytes( valueSt );
				int tmpByteLength	= tmpBytes.Length;
   
				for( int ii = 0; ii < tmpByteLength; ii ++ )
				{
					switch( tmpBytes[ ii ] )
					{
						case 0x0A:
						case 0x0D:
							continue;
					}

					// UTF-8に絞ってみる
					if( ( tmpBytes[ ii ] >= 0x60 ) && ( tmpBytes[ ii ] < 0x70 )) // 0x60 - 0x6F の間
					{
						// A candidate is a byte 0x60–0x6F followed by two bytes of at most 0x3F;
						// with 0x80 added they form a lead byte 0xE0–0xEF and two bytes 0x80–0xBF,
						// so 0x63 0x01 0x02 becomes 0xE3 0x81 0x82. The checks below skip triples
						// whose other two bytes are a printable byte and a space, a line break, or
						// a printable byte followed by a line break.
						if( ii < tmpBytes.Length - 2 && tmpBytes[ ii + 1 ] <= 0x3F && tmpBytes[ ii + 2 ] <= 0x3F )
						{
							if( !( tmpBytes[ ii + 2 ] == 0x20 && tmpBytes[ ii + 1 ] >= 0x20 ) ) // 後が 0x20 - 0x3F と空白でないことを確認
							{
								if( !( tmpBytes[ ii + 1 ] == 0x0D && tmpBytes[ ii + 2 ] == 0x0A ) ) // 後が改行でないことを確認
								{
									if( !( ii < tmpBytes.Length - 3 && tmpBytes[ ii + 1 ] >= 0x20 && tmpBytes[ ii + 2 ] == 0x0D && tmpBytes[ ii + 3 ] == 0x0A ) ) // 後が 0x20 - 0x3F と改行でないことを確認
									{
										tmpBytes[ ii ]		= (byte)(tmpBytes[ ii ] + 0x80);
										tmpBytes[ ii + 1 ]	= (byte)(tmpBytes[ ii + 1 ] + 0x80); 
										tmpBytes[ ii + 2 ]	= (byte)(tmpBytes[ ii + 2 ] + 0x80);
										if( ii < tmpBytes.Length - 3 && tmpBytes[ ii + 3 ] == 0x0A ) // 続く0x0Aも変換する
										{
											tmpBytes[ ii + 3 ] = (byte)(tmpBytes[ ii + 3 ] + 0x80); 
											ii ++;
										}
										// ii += 2 plus the loop's ii++ moves past all three
										// converted bytes, or four when an LF was converted as
										// well.
										ii += 2;
									}
								}
							}
						}
					}
				}

				return thisEncoding.GetString( tmpBytes );
			}
			catch ( Exception )
			{
				return valueSt;
			}
		}

		//! <summary>
		//! Base64エンコード文字列をデコードする
		//! </summary>
		//! <param name="valueSt"></param>
		//! <returns></returns>
		internal static string GetBase64DecodeString( string encName, string valueSt )
		{
			try
			{

 				// The bytes are read in the part's charset. CRLF and
 				// every "." are removed before decoding, and a newline is appended to the result.
 				Encoding thisEncoding = Encoding.GetEncoding( encName );

				string tmpSt = valueSt.Replace( "\r\n", "" );

				// Base64に無効文字があるとき？
				tmpSt = tmpSt.Replace( ".", "" );

				// Any invalid character or length left after the removals makes FromBase64String
				// throw, and the catch returns the encoded input unchanged.
				byte [] base64 = Convert.FromBase64String( tmpSt );

				return thisEncoding.GetString( base64 ) + Environment.NewLine;
			}
			catch ( Exception )
			{
				return valueSt;
			}
		}

		//! <summary>
		//! ヘッダーを解析して Hashtable を返す
		//! </summary>
		//! <param name="headerSt"></param>
		//! <returns></returns>
		internal static Hashtable DoParseHeader( string headerSt )
		{
			// Only lines ending in "\r\n" are read, so text after the last line break is ignored.
			// A line starting with a space or tab continues the previous header in cutting; it is
			// trimmed for SUBJECT, FROM, CC and TO and kept whole otherwise. Any other line first
			// stores the accumulated header and then starts a new one. Names are upper-cased, and
			// each maps to an ArrayList holding every value in order, so repeated headers keep all
			// entries.
			string keySt = "";
			string str = "";

			int lastPos = 0;
			int selectedPos = 0;

			Hashtable headerHash = new Hashtable();
			string cutting = "";
			bool isNewHeader = false;
			while( ( selectedPos = headerSt.IndexOf( "\r\n", lastPos ) ) > -1 )
			{
				string line = headerSt.Substring( lastPos, selectedPos - lastPos );

				if( line.IndexOf( " " ) == 0 || line.IndexOf( "\t" ) == 0 )	// タブ"\t" or 半角スペース" "
				{
					switch( keySt )
					{
						case "SUBJECT":	// 件名
						case "FROM":	// 送信者
						case "CC":		// CC先
						case "TO":		// 宛先
							cutting += line.Trim();		// "\t"か" "を取って
							break;
						default:
							cutting += line;			// 捨てない
							break;
					}
				}
				else
				{
					// デリミタではないものは追加
					if( cutting.Length > 0 )
					{
						if( isNewHeader )	// 前のヘッダは新しいヘッダか
						{
							// The value starts keySt.Length + 2 characters in, past the name, the
							// colon and one more character, and is trimmed: "Subject: a" with the
							// continuation " b" gives cutting "Subject: ab" and the value "ab".
							if( cutting.Length >= keySt.Length + 2 )
							{
								str = cutting.Substring( keySt.Length + 2 ).Trim();
							}
							else
							{
								str = "";
							}
						}
						else
						{
							// A line without a colon is stored whole and trimmed under the
							// previous header name, or under the empty name before any header.
							str = cutting.Trim();
						}
						if( headerHash.Contains( keySt ) )
						{
							ArrayList arr = (ArrayList)headerHash[ keySt ];
							arr.Add( str );
						}
						else
						{
							ArrayList arr = new ArrayList();
							arr.Add( str );
							headerHash.Add( keySt, arr );
						}
					}
					// 新しいヘッダ名を取得
					int headerFirstPos = line.IndexOf( ":" );
					if( headerFirstPos > -1 )
					{
						keySt = line.Substring( 0, headerFirstPos ).ToUpper();
						isNewHeader = true;
					}
					else
					{
						isNewHeader = false;
					}
					cutting = line;
				}
				lastPos = selectedPos + 2;
			}

			// 残りの処理
			if( cutting.Length > 0 )
			{
				// デリミタではないものは追加
				int headerFirstPos = cutting.IndexOf( ":" );
				// The last accumulated header is stored only if it contains a colon, and its name
				// is taken again from its own text.
				if( headerFirstPos > -1 )
				{
					keySt = cutting.Substring( 0, headerFirstPos ).ToUpper();
					if( cutting.Length >= keySt.Length + 2 )
					{
						str = cutting.Substring( keySt.Length + 2 ).Trim();
					}
					else
					{
						str = "";
					}
					if( headerHash.Contains( keySt ) )
					{
						ArrayList arr = (ArrayList)headerHash[ keySt ];
						arr.Add( str );
					}
					else
					{
						ArrayList arr = new ArrayList();
						arr.Add( str );
						headerHash.Add( keySt, arr );
					}
				}
			}


			return	headerHash;
		}

		//! <summary>
		//! マルチパートを配列で返す
		//! </summary>
		//! <param name="boundarySt"></param>
		//! <param name="contentSt"></param>
		//! <returns></returns>
		private static ArrayList GetMultiPartList( string boundarySt, string contentSt )
		{
			// Each occurrence of the boundary text produces one MultiPart. Header runs from the
			// line break before the boundary line, or from where the previous part ended, through
			// the line break after it. Content runs up to the start of the next boundary line, and
			// Footer is set only when that line is "--boundary--". For boundary "b" and
			// "--b\r\nX\r\n--b--" the result is one part with Header "--b\r\n", Content "X\r\n"
			// and Footer "--b--".
			ArrayList arrayList = new ArrayList();

			int selectedPos = 0;
			int tmpPos = 0;

			while( ( selectedPos = contentSt.IndexOf( boundarySt, tmpPos ) ) > -1 )
			{
				MultiPart mp = new MultiPart();
				arrayList.Add( mp );

				// start tag

				int tmpLastPos = contentSt.Substring( 0, selectedPos ).LastIndexOf( "\r\n" );

				if( tmpLastPos < 0 )
				{
					tmpLastPos = 0;
				}
				else if( tmpLastPos < tmpPos )
				{
					tmpLastPos = tmpPos;
				}

				// boundaryNextEnterPos lands just past the line break that ends the boundary line.
				int boundaryNextEnterPos = contentSt.IndexOf( "\r\n", selectedPos ) + 2;

				mp.Header = contentSt.Substring( tmpLastPos, boundaryNextEnterPos - tmpLastPos );
				tmpPos = contentSt.IndexOf( boundarySt, boundaryNextEnterPos );

				// Content

				if( tmpPos < 0 )	// 存在しないとき
				{
					tmpPos = contentSt.Length;
					mp.Content = contentSt.Substring( boundaryNextEnterPos );
				}
				else				// 存在したとき
				{
					tmpLastPos = contentSt.Substring( 0, tmpPos ).LastIndexOf( "\r\n" ) + 2;
					// Content is assigned only when something lies between the two boundary lines.
					if( boundaryNextEnterPos < tmpLastPos )
					{
						mp.Content = contentSt.Substring( boundaryNextEnterPos, tmpLastPos - boundaryNextEnterPos );
					}

					// End tag

					// A boundary line that ends the text has no line break after it.
					boundaryNextEnterPos = contentSt.IndexOf( "\r\n", tmpPos );
					if( boundaryNextEnterPos < 0 )
					{
						boundaryNextEnterPos = contentSt.Length;
					}
					string tmpSt = contentSt.Substring( tmpLastPos, boundaryNextEnterPos - tmpLastPos );
					if( tmpSt == "--" + boundarySt + "--" )
					{
						tmpPos = boundaryNextEnterPos;
						mp.Footer = contentSt.Substring( tmpLastPos, boundaryNextEnterPos - tmpLastPos );
					}
					else
					{
						// When the next boundary line is not the closing one, scanning restarts at
						// that line so it becomes the next part's Header; the clamp to tmpPos
						// above keeps that Header from reaching back into this part's content.
						tmpPos = tmpLastPos;
					}
				}
			}

			return arrayList;
		}
	}
}
