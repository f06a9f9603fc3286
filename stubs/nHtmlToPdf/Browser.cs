// Part of the stand-in for the HTML rendering engine nHtmlToPdf.exe: starts Debian's headless Chromium
// (/usr/bin/chromium) with an empty profile and talks to its page through the DevTools protocol over a
// WebSocket. Commands are answered on the receiving thread; events are handled on a thread of their own, so a
// handler may send commands while the main thread waits.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace nHtmlToPdf
{
	internal class Browser : IDisposable
	{
		private const string ChromiumPath = "/usr/bin/chromium";

		private readonly string profileDirectory;
		private Process process;
		private ClientWebSocket socket;
		private readonly JavaScriptSerializer json = new JavaScriptSerializer();
		private readonly object sendLock = new object();
		private readonly Dictionary<int, Reply> replies = new Dictionary<int, Reply>();
		private readonly Dictionary<string, Action<Dictionary<string, object>>> handlers = new Dictionary<string, Action<Dictionary<string, object>>>();
		private readonly Queue<Dictionary<string, object>> events = new Queue<Dictionary<string, object>>();
		private int lastId;
		private volatile bool closed;

		private class Reply
		{
			public readonly ManualResetEvent Done = new ManualResetEvent(false);
			public Dictionary<string, object> Message;
		}

		public Browser(string profileDirectory, IEnumerable<string> extraArguments)
		{
			this.profileDirectory = profileDirectory;
			this.json.MaxJsonLength = int.MaxValue;

			StringBuilder arguments = new StringBuilder("--headless --no-sandbox --disable-gpu --disable-quic --no-first-run --disable-background-networking --disable-component-update --disable-sync --disable-dev-shm-usage --hide-scrollbars --remote-debugging-port=0");
			arguments.Append(" --user-data-dir=\"").Append(profileDirectory).Append('"');
			foreach (string argument in extraArguments)
				arguments.Append(' ').Append(argument);
			arguments.Append(" about:blank");

			ProcessStartInfo start = new ProcessStartInfo(ChromiumPath, arguments.ToString());
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.RedirectStandardError = true;
			start.RedirectStandardInput = true;
			this.process = Process.Start(start);
			this.process.OutputDataReceived += delegate { };
			this.process.ErrorDataReceived += delegate { };
			this.process.BeginOutputReadLine();
			this.process.BeginErrorReadLine();

			try
			{
				this.Connect();
			}
			catch (Exception)
			{
				this.Dispose();
				throw;
			}
		}

		private void Connect()
		{
			//the browser writes its DevTools port into the profile when it is ready
			string portFile = Path.Combine(this.profileDirectory, "DevToolsActivePort");
			Stopwatch watch = Stopwatch.StartNew();
			string[] lines = null;
			while (lines == null)
			{
				if (this.process.HasExited || watch.ElapsedMilliseconds > 30000)
					throw new RenderException(RenderException.BrowserNotStarted, 0, "chromium did not start");
				Thread.Sleep(50);
				try
				{
					if (File.Exists(portFile))
					{
						string[] read = File.ReadAllLines(portFile);
						if (read.Length >= 2)
							lines = read;
					}
				}
				catch (IOException) { }
			}

			string page = null;
			using (WebClient client = new WebClient())
			{
				client.Proxy = null;
				object[] targets = (object[])this.json.DeserializeObject(client.DownloadString("http://127.0.0.1:" + lines[0].Trim() + "/json/list"));
				foreach (Dictionary<string, object> target in targets)
				{
					if ((string)target["type"] == "page")
						page = (string)target["webSocketDebuggerUrl"];
				}
			}
			if (page == null)
				throw new RenderException(RenderException.BrowserNotStarted, 0, "chromium has no page");

			this.socket = new ClientWebSocket();
			this.socket.Options.KeepAliveInterval = TimeSpan.Zero;
			this.socket.Options.Proxy = null;
			this.socket.ConnectAsync(new Uri(page), CancellationToken.None).Wait();
			new Thread(this.Receive) { IsBackground = true }.Start();
			new Thread(this.Dispatch) { IsBackground = true }.Start();
		}

		public void On(string method, Action<Dictionary<string, object>> handler)
		{
			lock (this.handlers)
				this.handlers[method] = handler;
		}

		//sends a command and returns its result; a protocol error becomes an exception
		public Dictionary<string, object> Call(string method, Dictionary<string, object> parameters, int timeout)
		{
			Reply reply = new Reply();
			int id;
			lock (this.replies)
			{
				id = ++this.lastId;
				this.replies[id] = reply;
			}
			Dictionary<string, object> message = new Dictionary<string, object>();
			message["id"] = id;
			message["method"] = method;
			message["params"] = parameters ?? new Dictionary<string, object>();
			byte[] bytes = Encoding.UTF8.GetBytes(this.json.Serialize(message));
			lock (this.sendLock)
				this.socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait();

			bool answered = reply.Done.WaitOne(timeout);
			lock (this.replies)
				this.replies.Remove(id);
			if (!answered)
				throw new TimeoutException(method);
			if (reply.Message == null)
				throw new RenderException(RenderException.BrowserLost, 0, "connection to chromium lost");
			if (reply.Message.ContainsKey("error"))
				throw new InvalidOperationException(method + ": " + this.json.Serialize(reply.Message["error"]));
			return reply.Message.ContainsKey("result") ? (Dictionary<string, object>)reply.Message["result"] : new Dictionary<string, object>();
		}

		public Dictionary<string, object> Call(string method, Dictionary<string, object> parameters)
		{
			return this.Call(method, parameters, 60000);
		}

		private void Receive()
		{
			byte[] buffer = new byte[1 << 20];
			MemoryStream message = new MemoryStream();
			try
			{
				while (this.socket.State == WebSocketState.Open)
				{
					WebSocketReceiveResult result = this.socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
					if (result.MessageType == WebSocketMessageType.Close)
						break;
					message.Write(buffer, 0, result.Count);
					if (!result.EndOfMessage)
						continue;
					Dictionary<string, object> parsed = (Dictionary<string, object>)this.json.DeserializeObject(Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length));
					message.SetLength(0);
					if (parsed.ContainsKey("id"))
					{
						Reply reply;
						lock (this.replies)
							this.replies.TryGetValue(Convert.ToInt32(parsed["id"]), out reply);
						if (reply != null)
						{
							reply.Message = parsed;
							reply.Done.Set();
						}
					}
					else
					{
						lock (this.events)
						{
							this.events.Enqueue(parsed);
							Monitor.Pulse(this.events);
						}
					}
				}
			}
			catch (Exception) { }
			this.closed = true;
			lock (this.replies)
			{
				foreach (Reply reply in this.replies.Values)
					reply.Done.Set();
			}
			lock (this.events)
				Monitor.Pulse(this.events);
		}

		private void Dispatch()
		{
			while (true)
			{
				Dictionary<string, object> message;
				lock (this.events)
				{
					while (this.events.Count == 0 && !this.closed)
						Monitor.Wait(this.events);
					if (this.events.Count == 0)
						return;
					message = this.events.Dequeue();
				}
				Action<Dictionary<string, object>> handler;
				lock (this.handlers)
					this.handlers.TryGetValue((string)message["method"], out handler);
				if (handler == null)
					continue;
				try
				{
					handler(message.ContainsKey("params") ? (Dictionary<string, object>)message["params"] : new Dictionary<string, object>());
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("nHtmlToPdf: " + e.Message);
				}
			}
		}

		public void Dispose()
		{
			if (this.socket != null)
			{
				try
				{
					this.Call("Browser.close", null, 2000);
				}
				catch (Exception) { }
				this.socket.Dispose();
				this.socket = null;
			}
			if (this.process != null)
			{
				if (!this.process.WaitForExit(5000))
				{
					try
					{
						this.process.Kill();
					}
					catch (Exception) { }
					this.process.WaitForExit(5000);
				}
				this.process.Dispose();
				this.process = null;
			}
		}
	}
}
