using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace TeltaTro.Tests
{
	/// <summary>
	/// Serves the test pages from 127.0.0.1 and records every request as "METHOD /path?query body".
	/// A page that starts with "never" leaves its first request unanswered, then serves the rest;
	/// "redirect /path" sends the browser there. A path with no page echoes what it was sent.
	/// </summary>
	public class PageServer
	{
		public readonly string Root;
		public readonly ConcurrentDictionary<string, string> Pages = new ConcurrentDictionary<string, string>();
		public readonly List<string> Received = new List<string>();
		private readonly HttpListener Listener = new HttpListener();

		public PageServer()
		{
			TcpListener Probe = new TcpListener(IPAddress.Loopback, 0);
			Probe.Start();
			Root = "http://127.0.0.1:" + ((IPEndPoint)Probe.LocalEndpoint).Port;
			Probe.Stop();
			Listener.Prefixes.Add(Root + "/");
			Listener.Start();
			Task.Run(Serve);
		}

		public int Count(string sRequest)
		{
			lock (Received)
				return Received.FindAll(s => s == sRequest).Count;
		}

		private async Task Serve()
		{
			while (true)
			{
				HttpListenerContext Context = await Listener.GetContextAsync();
				string sBody = new StreamReader(Context.Request.InputStream).ReadToEnd();
				string sPath = Context.Request.Url.AbsolutePath;
				lock (Received)
					Received.Add((Context.Request.HttpMethod + " " + Context.Request.RawUrl + " " + sBody).Trim());

				string sPage;
				if (!Pages.TryGetValue(sPath, out sPage))
					sPage = "<html><head><title>" + sPath + "</title></head><body>" + WebUtility.HtmlEncode(sBody) + "</body></html>";
				if (sPage.StartsWith("never"))
				{
					Pages[sPath] = sPage.Substring(5);
					continue;
				}
				if (sPage.StartsWith("redirect "))
					Context.Response.Redirect(Root + sPage.Substring(9));
				byte[] Content = Encoding.UTF8.GetBytes(sPage);
				Context.Response.ContentType = "text/html; charset=utf-8";
				await Context.Response.OutputStream.WriteAsync(Content);
				Context.Response.Close();
			}
		}
	}
}
