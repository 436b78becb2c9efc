/*
 * Base for the file reader and writer classes; holds the file path and detects a text file's
 * encoding from its bytes. GetFileEncoding reads the whole file and first looks for a byte order
 * mark. Without one, the first non-ASCII byte sequence decides between UTF-8 and the Windows ANSI
 * code page.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Aid4Mail5.ViewModel
{
	public abstract class IOBase
	{
		/// <summary>
		/// Set by derived constructors; GetFileEncoding reads from this path.
		/// </summary>
		protected string _filePath = "";

		public string IniFilePath { get; private set; }

		protected IOBase()
		{
		}

		// Encoding.Default is UTF-8 on .NET, so ANSI text is read through the Windows ANSI code page
		private static Encoding _AnsiEncoding()
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			return Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.ANSICodePage);
		}

		/// <summary>
		/// Always returns true and reports its finding through encoding. The result is ASCII when
		/// the file has fewer than two bytes, when no byte is above 0x7F, or when reading throws,
		/// since exceptions are swallowed. It is null when a zero byte appears or a multi-byte
		/// sequence is cut off at the end of the file.
		/// </summary>
		public bool GetFileEncoding(ref Encoding encoding)
		{
			bool result = true;
			encoding = Encoding.ASCII;

			try
			{
				byte[] buffer = File.ReadAllBytes(_filePath);
				int buffLen = buffer.Length;
				if (buffLen > 1)
				{
					// Byte order marks checked: 00 00 FE FF is big-endian UTF-32, EF BB BF is
					// UTF-8, FE FF is big-endian UTF-16, FF FE 00 00 is little-endian UTF-32, and
					// any other FF FE start is little-endian UTF-16.
					bool hasPreamble = false;

					// Check initial characters for UTF8

					if (buffer[0] == 0x00)
					{
						// unicode or utf32?
						if (buffLen >= 4)
						{
							if ((buffer[1] == 0x00) && (buffer[2] == 0xFE) && (buffer[3] == 0xFF))
							{
								hasPreamble = true;
								encoding = new UTF32Encoding(true, hasPreamble);
							}
						}
					}
					else if (buffer[0] == 0xEF)
					{
						if (buffLen > 2)
						{
							if ((buffer[1] == 0xBB) && (buffer[2] == 0xBF))
							{
								hasPreamble = true;
								encoding = new UTF8Encoding(hasPreamble);
							}
						}
					}
					else if (buffer[0] == 0xFE)
					{
						if (buffer[1] == 0xFF)
						{
							hasPreamble = true;
							encoding = new UnicodeEncoding(true, hasPreamble);
						}
					}
					else if (buffer[0] == 0xFF)
					{
						if (buffer[1] == 0xFE)
						{
							// Also, UTF32?
							if ((buffLen >= 4) && (buffer[2] == 0x00) && (buffer[3] == 0x00))
							{
								hasPreamble = true;
								encoding = new UTF32Encoding(false, hasPreamble);
							}
							else
							{
								hasPreamble = true;
								encoding = new UnicodeEncoding(false, hasPreamble);
							}
						}
					}

					if (hasPreamble == false)
					{
						// Without a mark, only the first byte above 0x7F is examined: its value
						// sets how many continuation bytes must follow, and the loop breaks right
						// after it. For C3 A9, C3 expects one continuation byte and A9 lies in 80
						// to BF, giving UTF-8; for E9 20, E9 expects two and 20 fails, giving
						// ANSI.
						int bytesInChar = 0;

						// Now discriminate between UTF8 and Ansi
						// See https://en.wikipedia.org/wiki/UTF-8#Description

						for (int i = 0; i < buffLen; ++i)
						{
							if (buffer[i] == 0x00)
							{
								encoding = null;		// unknown binary file, support not yet available
																	// Any third party encoding, including some (but not all) UTF-16.

								break;
							}

							if (buffer[i] > 0x7F)		// Only about non-ASCII characters ...
							{
								if (buffer[i] >= 0xC2 && buffer[i] <= 0xDF)
								{
									bytesInChar = 1;
								}
								else if (buffer[i] >= 0xE0 && buffer[i] <= 0xEF)
								{
									bytesInChar = 2;
								}
								else if (buffer[i] >= 0xF0 && buffer[i] <= 0xF4)
								{
									bytesInChar = 3;
								}
								else
								{
									// Not UTF8
									encoding = _AnsiEncoding();
									break;
								}

								bool isValidSequence = true;

								for (int j = (i + 1); j <= (i + bytesInChar); ++j)
								{
									if (j < buffLen)
									{
										if (buffer[j] >= 0x80 && buffer[j] <= 0xBF)
										{
											continue;
										}
										else
										{
											// Not UTF8
											encoding = _AnsiEncoding();
											isValidSequence = false;
											break;
										}
									}
									else
									{
										// A lead byte whose continuation bytes would run past the
										// end of the buffer leaves the encoding unknown.
										encoding = null;
										isValidSequence = false;
										break;
									}
								}

								if (isValidSequence)
									encoding = Encoding.UTF8;
								break;
							}
						}
					}
				}
			}
			catch (Exception exc)
			{
			}

			return result;
		}
	}
}
