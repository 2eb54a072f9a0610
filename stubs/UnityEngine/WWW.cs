// Stand-in for Unity 4's WWW and WWWForm: a real HTTP POST of the form's fields, url-encoded.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}
	}

	public class WWW
	{
		static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task _request;

		public string text { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return _request.IsCompleted; } }

		/// <summary>
		/// Unlike Unity's WWW, this constructor also writes the URL and every form field to the
		/// engine's log before the request is sent.
		/// </summary>
		public WWW(string url, WWWForm form)
		{
			List<string> shown = new List<string>();
			foreach (KeyValuePair<string, string> field in form.fields) shown.Add(field.Key + "=" + field.Value);
			Engine.Print("[request] POST " + url + " " + string.Join(" ", shown));
			_request = Send(url, form);
		}

		async Task Send(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage response = await _client.PostAsync(url, new FormUrlEncodedContent(form.fields));
				text = await response.Content.ReadAsStringAsync();
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		// A coroutine that yields this waits for the answer: the frame lasts until it comes.
		internal void Wait()
		{
			_request.Wait(TimeSpan.FromSeconds(15));
		}
	}
}
