// Part of the stand-in for the HTML rendering engine nHtmlToPdf.exe: has Chromium load the page of a request
// as the request asks (viewer size and zoom, headers, cookies, post fields, credentials, proxy, media type,
// user agent, JavaScript, waiting), measures it with layout.js and captures it as PNG pictures.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace nHtmlToPdf
{
	//the rendered page: PNG pictures stacked from the top, their sizes and the measured layout
	internal class Rendering
	{
		public List<byte[]> Pictures = new List<byte[]>();
		public List<int[]> Sizes = new List<int[]>();
		public int Width;
		public int Height;
		public Dictionary<string, object> Layout;
	}

	internal class Renderer : IDisposable
	{
		private readonly Request request;
		private readonly string directory;
		private Browser browser;
		private readonly ManualResetEvent loaded = new ManualResetEvent(false);
		private bool documentRequestSeen;
		private readonly HashSet<string> challengesAnswered = new HashSet<string>();

		public Renderer(Request request)
		{
			this.request = request;
			this.directory = Path.Combine(Path.GetTempPath(), "nHtmlToPdf-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(this.directory);
		}

		private double Zoom
		{
			get { return this.request.Settings.Scale > 0 ? this.request.Settings.Scale / 100.0 : 1.0; }
		}

		public Rendering Render()
		{
			Request s = this.request;
			List<string> arguments = new List<string>();
			if (s.IgnoreSslErrors)
				arguments.Add("--ignore-certificate-errors");
			if (s.LocalFilesAccess)
				arguments.Add("--allow-file-access-from-files");
			string proxy = this.request.ProxyHost;
			if (this.request.Settings.ProxyType != 0 && proxy.Length > 0)
			{
				string scheme = this.request.Settings.ProxyType == 1 ? "socks5://" : "http://";
				arguments.Add("--proxy-server=\"" + scheme + proxy + (this.request.Settings.ProxyPort > 0 ? ":" + this.request.Settings.ProxyPort : "") + "\"");
				if (this.request.BypassedHosts.Length > 0)
					arguments.Add("--proxy-bypass-list=\"" + string.Join(";", this.request.BypassedHosts) + "\"");
			}
			try
			{
				this.browser = new Browser(Path.Combine(this.directory, "profile"), arguments);
			}
			catch (RenderException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw new RenderException(RenderException.BrowserNotStarted, 0, e.Message);
			}

			this.Prepare(s);
			this.Navigate(s);
			this.Wait(s);
			return this.Capture(s);
		}

		private static Dictionary<string, object> Args(params object[] pairs)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			for (int i = 0; i + 1 < pairs.Length; i += 2)
				result[(string)pairs[i]] = pairs[i + 1];
			return result;
		}

		private void Prepare(Request s)
		{
			Browser b = this.browser;
			b.On("Page.loadEventFired", delegate { this.loaded.Set(); });
			b.Call("Page.enable", null);
			b.Call("Network.enable", null);

			int viewportHeight = s.ViewerHeight > 0 ? s.ViewerHeight : (s.InitialViewerHeight > 0 ? s.InitialViewerHeight : 1);
			b.Call("Emulation.setDeviceMetricsOverride", Args("width", (int)Math.Round(s.ViewerWidth / this.Zoom), "height", Math.Max(1, (int)Math.Round(viewportHeight / this.Zoom)),
				"deviceScaleFactor", this.Zoom, "mobile", false));
			if (!s.JavaScriptEnabled)
				b.Call("Emulation.setScriptExecutionDisabled", Args("value", true));
			if (s.TransparentBackground)
				b.Call("Emulation.setDefaultBackgroundColorOverride", Args("color", Args("r", 0, "g", 0, "b", 0, "a", 0)));
			if (this.request.UserAgent.Length > 0)
				b.Call("Network.setUserAgentOverride", Args("userAgent", this.request.UserAgent));
			if (this.request.MediaType.Length > 0)
				b.Call("Emulation.setEmulatedMedia", Args("media", this.request.MediaType));

			Dictionary<string, object> headers = new Dictionary<string, object>();
			foreach (KeyValuePair<string, string> header in this.request.Headers)
				headers[header.Key] = header.Value;
			if (headers.Count > 0 && s.PersistentHeaders)
				b.Call("Network.setExtraHTTPHeaders", Args("headers", headers));
			foreach (KeyValuePair<string, string> cookie in this.request.Cookies)
			{
				try
				{
					b.Call("Network.setCookie", Args("name", cookie.Key, "value", cookie.Value, "url", this.TargetUrl(s)));
				}
				catch (InvalidOperationException) { }
			}

			if (s.Triggering == 2)
				b.Call("Page.addScriptToEvaluateOnNewDocument", Args("source", "window.evoPdfConverter = { isManualConversion: true, startConversion: function () { window.evoPdfConverterStarted = true; } };"));

			//the first document request may need the post fields or the non persistent headers; credentials on demand
			KeyValuePair<string, string>[] fields = this.request.PostFields;
			bool firstRequestChanged = fields.Length > 0 || (headers.Count > 0 && !s.PersistentHeaders);
			bool credentials = this.request.UserName.Length > 0 || this.request.ProxyUser.Length > 0;
			if (firstRequestChanged || credentials)
			{
				b.On("Fetch.requestPaused", delegate (Dictionary<string, object> e)
				{
					Dictionary<string, object> continued = Args("requestId", e["requestId"]);
					if (firstRequestChanged && !this.documentRequestSeen && (string)e["resourceType"] == "Document")
					{
						this.documentRequestSeen = true;
						Dictionary<string, object> original = (Dictionary<string, object>)((Dictionary<string, object>)e["request"])["headers"];
						List<object> changed = new List<object>();
						foreach (KeyValuePair<string, object> header in original)
							changed.Add(Args("name", header.Key, "value", header.Value));
						if (!s.PersistentHeaders)
						{
							foreach (KeyValuePair<string, object> header in headers)
								changed.Add(Args("name", header.Key, "value", header.Value));
						}
						if (fields.Length > 0)
						{
							StringBuilder body = new StringBuilder();
							foreach (KeyValuePair<string, string> field in fields)
								body.Append(body.Length > 0 ? "&" : "").Append(Uri.EscapeDataString(field.Key)).Append('=').Append(Uri.EscapeDataString(field.Value));
							changed.Add(Args("name", "Content-Type", "value", "application/x-www-form-urlencoded"));
							continued["method"] = "POST";
							continued["postData"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(body.ToString()));
						}
						continued["headers"] = changed;
					}
					b.Call("Fetch.continueRequest", continued);
				});
				b.On("Fetch.authRequired", delegate (Dictionary<string, object> e)
				{
					bool fromProxy = (string)((Dictionary<string, object>)e["authChallenge"])["source"] == "Proxy";
					string user = fromProxy ? this.request.ProxyUser : this.request.UserName;
					string password = fromProxy ? this.request.ProxyPassword : this.request.Password;
					//answered once; a second challenge means the credentials were refused: cancel, as a browser does, and the 401 page loads
					bool first = this.challengesAnswered.Add(fromProxy + " " + e["requestId"]);
					b.Call("Fetch.continueWithAuth", Args("requestId", e["requestId"], "authChallengeResponse",
						user.Length > 0 && first ? Args("response", "ProvideCredentials", "username", user, "password", password) : Args("response", "CancelAuth")));
				});
				b.Call("Fetch.enable", Args("handleAuthRequests", credentials, "patterns", new object[] { Args("urlPattern", "*") }));
			}
		}

		//the url to load: the request's url (a file path becomes a file url) or a file holding the html string
		private string targetUrl;
		private string TargetUrl(Request s)
		{
			if (this.targetUrl != null)
				return this.targetUrl;
			if (s.ConvertUrl)
			{
				this.targetUrl = ToUrl(this.request.Url.Trim());
				return this.targetUrl;
			}
			string html = this.request.Html;
			string baseUrl = this.request.BaseUrl.Trim();
			if (baseUrl.Length > 0)
			{
				string baseTag = "<base href=\"" + ToUrl(baseUrl).Replace("\"", "&quot;") + "\">";
				int doctype = html.TrimStart().StartsWith("<!doctype", StringComparison.OrdinalIgnoreCase) ? html.IndexOf('>') + 1 : 0;
				html = html.Substring(0, doctype) + baseTag + html.Substring(doctype);
			}
			string file = Path.Combine(this.directory, "page.html");
			File.WriteAllText(file, html, new UTF8Encoding(true));
			this.targetUrl = new Uri(file).AbsoluteUri;
			return this.targetUrl;
		}

		private static string ToUrl(string text)
		{
			Uri uri;
			if (Uri.TryCreate(text, UriKind.Absolute, out uri) && !uri.IsFile)
				return uri.AbsoluteUri;
			if (uri != null && uri.IsFile && text.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				return uri.AbsoluteUri;
			string path = Path.GetFullPath(text);
			string url = new Uri(path).AbsoluteUri;
			return Directory.Exists(path) && !url.EndsWith("/") ? url + "/" : url;
		}

		private void Navigate(Request s)
		{
			int timeout = s.NavigationTimeout;
			Stopwatch watch = Stopwatch.StartNew();
			Dictionary<string, object> result;
			try
			{
				result = this.browser.Call("Page.navigate", Args("url", this.TargetUrl(s)), timeout);
			}
			catch (TimeoutException)
			{
				throw new RenderException(RenderException.NavigationTimeout, 0, "navigation timeout");
			}
			if (result.ContainsKey("errorText"))
			{
				string error = (string)result["errorText"];
				int state = RenderException.StateNetworkOther;
				if (error.Contains("NAME_NOT_RESOLVED"))
					state = RenderException.StateNameNotResolved;
				else if (error.Contains("TIMED_OUT"))
					state = RenderException.StateConnectionTimedOut;
				else if (error.Contains("CONNECTION") || error.Contains("ADDRESS_UNREACHABLE"))
					state = RenderException.StateConnectionFailed;
				else if (error.Contains("CERT") || error.Contains("SSL"))
					state = RenderException.StateCertificate;
				else if (error.Contains("FILE_NOT_FOUND"))
					state = RenderException.StateFileNotFound;
				throw new RenderException(RenderException.NavigationFailed, state, error);
			}
			if (!this.loaded.WaitOne((int)Math.Max(1, timeout - watch.ElapsedMilliseconds)))
				throw new RenderException(RenderException.NavigationTimeout, 0, "navigation timeout");
		}

		private void Wait(Request s)
		{
			if (s.Triggering == 1 && s.Delay > 0)
			{
				Thread.Sleep(s.Delay);
			}
			else if (s.Triggering == 2)
			{
				Stopwatch watch = Stopwatch.StartNew();
				while (watch.ElapsedMilliseconds < s.NavigationTimeout && !true.Equals(this.Evaluate("window.evoPdfConverterStarted === true", false)))
					Thread.Sleep(100);
				Thread.Sleep(s.ManualDelay);
			}
			//the page's own scripts were skipped while it loaded; the measuring script needs them on
			if (!s.JavaScriptEnabled)
				this.browser.Call("Emulation.setScriptExecutionDisabled", Args("value", false));
			//fonts loaded and two frames painted
			this.Evaluate("document.fonts.ready.then(function () { return new Promise(function (done) { requestAnimationFrame(function () { requestAnimationFrame(done); }); }); })", true);
		}

		private object Evaluate(string expression, bool awaitPromise)
		{
			Dictionary<string, object> result = this.browser.Call("Runtime.evaluate", Args("expression", expression, "returnByValue", true, "awaitPromise", awaitPromise), 120000);
			if (result.ContainsKey("exceptionDetails"))
				throw new RenderException(RenderException.RenderingFailed, 0, new JavaScriptSerializer().Serialize(result["exceptionDetails"]));
			Dictionary<string, object> value = (Dictionary<string, object>)result["result"];
			return value.ContainsKey("value") ? value["value"] : null;
		}

		private Rendering Capture(Request s)
		{
			string script;
			using (StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("layout.js")))
				script = reader.ReadToEnd();
			Dictionary<string, object> p = Args(
				"zoom", this.Zoom, "element", this.request.RenderedElementSelector, "layout", s.EnableLinks,
				"linksBase", this.request.InternalLinksBaseUrl, "hidden", this.request.HiddenSelectors,
				"before", this.request.BreakBeforeSelectors, "after", this.request.BreakAfterSelectors, "avoid", this.request.AvoidBreakSelectors,
				"images", s.AvoidImageBreak, "textLines", s.Kind != 2,
				"bookmarks", this.request.AutoBookmarks, "bookmarkSelectors", this.request.BookmarkSelectors,
				"bookmarkLength", this.request.MaxBookmarkTitleLength, "defaultTitle", this.request.AllowDefaultTitle ? this.request.DefaultTitle : null,
				"toc", this.request.AutoTocItems, "tocLength", this.request.MaxTocTitleLength,
				"mapping", this.request.MappingSelectors, "forms", s.LivePdfForm);
			Dictionary<string, object> layout = this.Evaluate(script + "(" + new JavaScriptSerializer().Serialize(p) + ")", false) as Dictionary<string, object>;
			if (layout == null)
				throw new RenderException(RenderException.RenderingFailed, 0, "the page could not be measured");
			if (layout.ContainsKey("missing"))
				throw new RenderException(RenderException.ElementNotFound, 0, "no element matches " + this.request.RenderedElementSelector);

			int left = 0, top = 0;
			int width = Math.Max(s.ViewerWidth, s.ClipView ? 0 : Convert.ToInt32(layout["width"]));
			int height = Convert.ToInt32(layout["height"]);
			if (layout.ContainsKey("element"))
			{
				object[] element = (object[])layout["element"];
				left = Convert.ToInt32(element[0]);
				top = Convert.ToInt32(element[1]);
				width = Convert.ToInt32(element[2]);
				height = Convert.ToInt32(element[3]);
			}
			else if (s.ViewerHeight > 0)
				height = s.ViewerHeight;
			if (s.MinViewerHeight > 0)
				height = Math.Max(height, s.MinViewerHeight);
			if (s.MaxViewerHeight > 0)
				height = Math.Min(height, s.MaxViewerHeight);
			width = Math.Max(1, width);
			height = Math.Max(1, height);

			Rendering rendering = new Rendering();
			rendering.Width = width;
			rendering.Height = height;
			rendering.Layout = layout;
			int tile = s.TileHeight > 0 && s.Tiled && !s.SingleImage ? s.TileHeight : height;
			for (int y = 0; y < height; y += tile)
			{
				int h = Math.Min(tile, height - y);
				Dictionary<string, object> clip = Args("x", left / this.Zoom, "y", (top + y) / this.Zoom, "width", width / this.Zoom, "height", h / this.Zoom, "scale", 1);
				Dictionary<string, object> shot = this.browser.Call("Page.captureScreenshot", Args("format", "png", "clip", clip, "captureBeyondViewport", true, "fromSurface", true), 300000);
				byte[] png = Convert.FromBase64String((string)shot["data"]);
				rendering.Pictures.Add(png);
				rendering.Sizes.Add(new int[] { ReadInt(png, 16), ReadInt(png, 20) });
			}
			return rendering;
		}

		//a big-endian int of the PNG header
		private static int ReadInt(byte[] png, int offset)
		{
			return (png[offset] << 24) | (png[offset + 1] << 16) | (png[offset + 2] << 8) | png[offset + 3];
		}

		public void Dispose()
		{
			if (this.browser != null)
			{
				this.browser.Dispose();
				this.browser = null;
			}
			for (int attempt = 0; attempt < 10 && Directory.Exists(this.directory); attempt++)
			{
				try
				{
					Directory.Delete(this.directory, true);
				}
				catch (IOException)
				{
					Thread.Sleep(200);
				}
				catch (UnauthorizedAccessException)
				{
					Thread.Sleep(200);
				}
			}
		}
	}
}
