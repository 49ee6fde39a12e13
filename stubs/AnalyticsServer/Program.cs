// A small working replacement, written for this project, for the game's analytics server (the
// real one cannot be had). It listens on this machine at the address given as the first argument
// or the ANALYTICS_LISTEN setting (default http://127.0.0.1:8780/), accepts the forms that
// ServerApi posts to <ApiPath>/analytics/events, keeps each event as one JSON line in the file
// given as the second argument or ANALYTICS_EVENTS (default analytics-events.jsonl), prints it,
// and answers success.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Web;

static class Program
{
	static int Main(string[] args)
	{
		var prefix = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("ANALYTICS_LISTEN") ?? "http://127.0.0.1:8780/";
		var file = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("ANALYTICS_EVENTS") ?? "analytics-events.jsonl";

		var listener = new HttpListener();
		listener.Prefixes.Add(prefix);
		listener.Start();
		Console.WriteLine("analytics server on " + prefix + ", events kept in " + Path.GetFullPath(file));

		while (true)
		{
			var context = listener.GetContext();
			var request = context.Request;
			int status = 404;
			if (request.HttpMethod == "POST" && request.Url.AbsolutePath.EndsWith("/analytics/events"))
			{
				string body;
				using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
				var form = HttpUtility.ParseQueryString(body);
				var record = new JsonObject();
				foreach (var key in form.AllKeys.Where(k => k != null))
					record[key] = key == "data" ? parse(form[key]) : JsonValue.Create(form[key]);
				var line = record.ToJsonString();
				File.AppendAllText(file, line + "\n");
				Console.WriteLine(line);
				status = 200;
			}
			context.Response.StatusCode = status;
			var answer = Encoding.UTF8.GetBytes(status == 200 ? "{\"ok\":true}" : "{\"ok\":false}");
			context.Response.OutputStream.Write(answer, 0, answer.Length);
			context.Response.Close();
		}
	}

	static JsonNode parse(string json)
	{
		try { return JsonNode.Parse(json); }
		catch (JsonException) { return JsonValue.Create(json); }
	}
}
