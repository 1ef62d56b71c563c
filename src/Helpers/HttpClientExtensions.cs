/*
 * Wraps GET and POST calls on CustomHttpClient with Newtonsoft.Json serialization and records
 * rough traffic sizes on the client itself. Each method first resets SentBytes and then sets it
 * from the character count of the request's ToString text. It then sets ReceivedBytes from the
 * response body's character count, counting two bytes per character. The figures live on the
 * shared client, so each call replaces those of the previous one.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CyreTo.MobileApp.mEBOK.Helpers
{
    public static class HttpClientExtensions
    {
        public static async Task<List<T>> GetListAsync<T>(this CustomHttpClient client, string url)
        {
            client.SentBytes = 0;
            var request = new HttpRequestMessage(new HttpMethod("GET"), url);
            // The estimate covers the request's ToString text (method, URI, headers), not the real
            // size on the wire; a 120-character dump gives 240.
            client.SentBytes = request.ToString().Length * 2;
            var respons = await client.SendAsync(request);
            string response = await respons.Content.ReadAsStringAsync();
            // A body of "[1,2]" is 5 characters, so ReceivedBytes becomes 10.
            client.ReceivedBytes = response.Length * 2;
            return JsonConvert.DeserializeObject<List<T>>(response);
        }
        public static async Task<T> GetAsync<T>(this CustomHttpClient client, string url)
        {
            client.SentBytes = 0;
            var request = new HttpRequestMessage(new HttpMethod("GET"), url);
            client.SentBytes = request.ToString().Length * 2;
            var respons = await client.SendAsync(request);
            string response = await respons.Content.ReadAsStringAsync();
            client.ReceivedBytes = response.Length * 2;
            return JsonConvert.DeserializeObject<T>(response);
        }
        public static async Task<string> GetStringAsync(this CustomHttpClient client, string url)
        {
            client.SentBytes = 0;
            var request = new HttpRequestMessage(new HttpMethod("GET"), url);
            client.SentBytes = request.ToString().Length * 2;
            var response = await (await client.SendAsync(request)).Content.ReadAsStringAsync();
            client.ReceivedBytes = response.Length * 2;
            return response;
        }
        public static async Task<int> PostAsync<T>(this CustomHttpClient client, string url, T instance)
        {
            client.SentBytes = 0;
            var request = new HttpRequestMessage(new HttpMethod("POST"), url);
            // MicrosoftDateFormat writes DateTime values as \/Date(ticks)\/ strings instead of ISO
            // 8601 text.
            var settings = new JsonSerializerSettings
            {
                DateFormatHandling = DateFormatHandling.MicrosoftDateFormat
            };
            string content = JsonConvert.SerializeObject(instance, settings);
            request.Content = new StringContent(content, Encoding.UTF8, "application/json");
            client.SentBytes = request.ToString().Length * 2;
            // The JSON body is added separately because the request's ToString text does not
            // include the content itself.
            client.SentBytes += content.Length * 2;
            // The message object is only used for measuring: the call passes its URI and content
            // to PostAsync, and the reply body is read as a bare JSON integer.
            var respons = await client.PostAsync(request.RequestUri, request.Content);
            string response = await respons.Content.ReadAsStringAsync();
            client.ReceivedBytes = response.Length * 2;
            return JsonConvert.DeserializeObject<int>(response);
        }
    }
}
