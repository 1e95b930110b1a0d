using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

/// <summary>
/// A test's server on a free loopback port: answers each request with what Answer gives for it,
/// and records the requests' paths and queries.
/// </summary>
public abstract class LoopbackServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	readonly List<string> requests = new List<string>();
	public readonly string Url;

	protected LoopbackServer()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		listener.Prefixes.Add(Url);
		listener.Start();
		Task.Run(Serve);
	}

	public List<string> Requests
	{
		get { lock(requests) return requests.ToList(); }
	}

	/// <summary>
	/// The body answering a request; called one request at a time.
	/// </summary>
	protected abstract byte[] Answer(Uri url);

	async Task Serve()
	{
		while(true)
		{
			HttpListenerContext context;
			try
			{
				context = await listener.GetContextAsync();
			}
			catch(Exception)
			{
				return;
			}
			byte[] body;
			lock(requests)
			{
				requests.Add(context.Request.Url.PathAndQuery);
				body = Answer(context.Request.Url);
			}
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	public void Dispose()
	{
		listener.Close();
	}
}
