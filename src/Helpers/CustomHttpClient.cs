/*
 * HttpClient subclass with two public byte counters that both start at zero.
 */
using System.Net.Http;

namespace CyreTo.MobileApp.mEBOK.Helpers
{
	public class CustomHttpClient : HttpClient
	{
		public int SentBytes;
		public int ReceivedBytes;
		public CustomHttpClient()
		{
			SentBytes = 0;
			ReceivedBytes = 0;
		}
	}
}
