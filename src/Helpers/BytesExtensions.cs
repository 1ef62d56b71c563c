/*
 * Turns bytes into Base64 text and reads what is left of a stream into a new byte array.
 */
using System;
using System.IO;

namespace CyreTo.MobileApp.mEBOK.Helpers
{
	public class BytesExtensions
	{
		public string ByteArrayToString(byte[] aBytes)
		{
			return Convert.ToBase64String(aBytes);
		}

		public byte[] ReadToEnd(Stream aStream)
		{
			using (var lMemoryStream = new MemoryStream())
			{
				aStream.CopyTo(lMemoryStream);
				return lMemoryStream.ToArray();
			}
		}
	}
}
