/*
 * Decodes a byte buffer as UTF-16 or ASCII text, stopping at the first all-zero character so any
 * bytes after that terminator are dropped.
 */
using System.Text;

namespace MPPDataLayer
{
	public class MppStringHelper
	{
		private MppStringHelper()
		{
		}

		public static string DecodeUnicode(byte[] data)
		{
			return Decode(data, Encoding.Unicode, 2);
		}

		public static string DecodeAscii(byte[] data)
		{
			return Decode(data, Encoding.ASCII, 1);
		}

		private static string Decode(byte[] data, Encoding encoding, int charSize)
		{
			int length = data.Length;
			// The scan steps by the character size, so in UTF-16 only an aligned pair of zero
			// bytes ends the text.
			for (int i = 0; i < length; i += charSize)
			{
				if (IsTerminator(data, i, charSize))
				{
					length = i;
					break;
				}
			}
			return encoding.GetString(data, 0, length);
		}

		private static bool IsTerminator(byte[] data, int offset, int charSize)
		{
			for (int k = 0; k < charSize && offset + k < data.Length; k++)
			{
				if (data[offset + k] != 0)
					return false;
			}
			return true;
		}
	}
}
