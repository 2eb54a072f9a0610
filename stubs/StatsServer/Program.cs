// Plain stand-in for the game's backoffice PHP scripts (a game server that is not rebuilt): it prints each stat it is sent and answers {"code":1}.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

public static class StatsServer
{
	private static readonly string[] Scripts = { "set_scenario_played_stat.php", "set_scenario_game_over_stat.php", "set_scenario_detailed_stat.php" };

	/// <summary>
	/// Usage: StatsServer [port], 8787 by default. Runs until killed.
	/// </summary>
	public static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8787;
		Start(port, line => { Console.WriteLine(line); Console.Out.Flush(); });
		Thread.Sleep(Timeout.Infinite);
	}

	/// <summary>
	/// Starts listening on http://127.0.0.1:port/ and serves on a background thread; stop the returned listener to end it.
	/// </summary>
	public static HttpListener Start(int port, Action<string> print)
	{
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Thread thread = new Thread(() => Serve(listener, print));
		thread.IsBackground = true;
		thread.Start();
		return listener;
	}

	private static void Serve(HttpListener listener, Action<string> print)
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch (Exception)
			{
				return; // The listener was stopped.
			}
			try
			{
				Handle(context, print);
			}
			catch (Exception)
			{
				// A client that went away does not stop the server.
			}
		}
	}

	private static void Handle(HttpListenerContext context, Action<string> print)
	{
		string script = Array.Find(Scripts, s => context.Request.Url.AbsolutePath.EndsWith("/" + s, StringComparison.Ordinal));
		if (script == null || context.Request.HttpMethod != "POST")
		{
			context.Response.StatusCode = 404;
			context.Response.Close();
			return;
		}
		string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
		StringBuilder line = new StringBuilder(script);
		foreach (string field in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int equals = field.IndexOf('=');
			string name = equals < 0 ? field : field.Substring(0, equals);
			string value = equals < 0 ? "" : field.Substring(equals + 1);
			line.Append(' ').Append(HttpUtility.UrlDecode(name)).Append('=').Append(HttpUtility.UrlDecode(value));
		}
		print(line.ToString());
		byte[] reply = Encoding.UTF8.GetBytes("{\"code\":1}");
		context.Response.ContentType = "application/json";
		context.Response.ContentLength64 = reply.Length;
		context.Response.OutputStream.Write(reply, 0, reply.Length);
		context.Response.Close();
	}
}
