// Unity engine stand-in written for this project: WWW and WWWForm. The form is posted to the URL
// over HTTP; `yield return www` waits until the answer or the failure, and error holds the failure
// (no connection, or a status that is not a success), as in Unity.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	public class WWW : CustomYieldInstruction
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task task;

		public string url { get; private set; }
		public string error { get; private set; }
		public string text { get; private set; }
		public bool isDone { get { return task.IsCompleted; } }
		public override bool keepWaiting { get { return !isDone; } }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			task = post(url, form);
		}

		async Task post(string url, WWWForm form)
		{
			try
			{
				using (var response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields)))
				{
					text = await response.Content.ReadAsStringAsync();
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}
	}
}
