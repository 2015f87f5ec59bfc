/*
 * Wraps an HttpClient for JSON calls. FromHttpClient sets the Accept header and builds the
 * wrapper, SetAuthorizationToken adds a bearer header to every later request, and the Get, Post
 * and Put methods send requests, serializing bodies with Json.NET and reading responses back. A
 * non-success status comes back as null rather than as an exception. Disposing the wrapper
 * disposes the wrapped client.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;

namespace Bravinex.Communicator.Shared.Tools
{
	public class Network
	{
		public Network ()
		{
			
		}
	}

	public class ServiceClient : IDisposable
	{
		public HttpClient client;

		private const string JsonMediaType = "application/json";

		private ServiceClient (HttpClient client)
		{
			this.client = client;
		}

		/// <summary>
		/// Replaces any earlier Authorization header on the shared client, so the token applies to
		/// all later calls.
		/// </summary>
		public void SetAuthorizationToken(string token)
		{
			client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
		}

		/// <summary>
		/// Clears any Accept values already on the client before asking for JSON; this changes the
		/// passed client itself.
		/// </summary>
		static public ServiceClient FromHttpClient (HttpClient client)
		{
			client.DefaultRequestHeaders.Accept.Clear ();
			client.DefaultRequestHeaders.Accept.Add (new MediaTypeWithQualityHeaderValue (JsonMediaType));
			return new ServiceClient (client);
		}

		#region Get methods

		/// <summary>
		/// Reads the body into an object and discards it, so the returned task only reflects
		/// completion.
		/// </summary>
		public Task Get(string path)
		{
			return this.Get<object>(path);
		}

		public async Task<T> Get<T>(string path) where T : class 
		{
			var response = await client.GetAsync (path);
			return await ReadObjectFromResponse<T> (response);	
		}


		#endregion

		#region Post methods

		public async Task<TRESULT> Post<TRESULT>(string path, object item) where TRESULT : class 
		{
			StringContent content = CreateHttpContent (item);
			var response = await client.PostAsync (path, content);
			return await ReadObjectFromResponse<TRESULT> (response);
		}

		#endregion


		#region Put methods

		/// <summary>
		/// Returns the raw response body on success and null otherwise, without reading it as JSON.
		/// </summary>
		public async Task<string> Put<T>(string path, T item) 
		{
			var content = CreateHttpContent (item);
			var response = await client.PutAsync (path, content);
			if (response.IsSuccessStatusCode) {
				return await response.Content.ReadAsStringAsync ();
			}
			return null;
		}


		#endregion


		StringContent CreateHttpContent<T>(T item)
		{
			return new StringContent (JsonConvert.SerializeObject (item), Encoding.UTF8, JsonMediaType);
		}

		/// <summary>
		/// A string target gets the raw body text, and any other class type gets the body
		/// deserialized from JSON; any non-success status gives null.
		/// </summary>
		async Task<T> ReadObjectFromResponse<T>(HttpResponseMessage message) where T : class	
		{			
			if (message.IsSuccessStatusCode) {
				string jsonMessage;
				if (typeof(T) == typeof(string)) {
					jsonMessage = await message.Content.ReadAsStringAsync ();
					return jsonMessage as T;
				}
				if (typeof(T) == typeof(int)) {
					jsonMessage = await message.Content.ReadAsStringAsync ();
					int i;
					if (Int32.TryParse (jsonMessage, out i)) {
						return i as T;
					}
					return null;
				}
				if (typeof(T) == typeof(bool)) {
					jsonMessage = await message.Content.ReadAsStringAsync ();
					bool b;
					if (bool.TryParse (jsonMessage, out b)) {
						return b as T;
					}
					return null;
				}
				jsonMessage = await message.Content.ReadAsStringAsync ();
				return JsonConvert.DeserializeObject<T> (jsonMessage);
			}
			return null;
		}





		/// <summary>
		/// Also disposes the HttpClient passed to FromHttpClient, so it must not be used
		/// afterwards.
		/// </summary>
		public void Dispose ()
		{
			client.Dispose ();
		}
	}
}
