// Stand-in for the HTML rendering engine nHtmlToPdf.exe that ProcessLauncher (src/CRuntime_Library_80.cs) starts
// from the folder of EvoPdf.dll. It reads the request from standard input, has Debian's headless Chromium load,
// lay out and paint the page (Renderer.cs), and answers on standard output in the protocol's order (the records of
// src/GalmeNix.HtmlConverter/Src/RendererProtocol.cs): the header, the PNG pages (vertical tiles of the page) or an
// SVG document holding the picture, no fonts, and the layout records measured by layout.js. A failure is answered
// with the error header (RenderException.cs). Nothing else is written to standard output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using talvira;

namespace nHtmlToPdf
{
	internal static class Program
	{
		private const int Magic = 0x12345678;
		private const string EvaluationText = "This output was made in evaluation mode.";

		private static int Main()
		{
			Stream output = Console.OpenStandardOutput();
			Request request;
			Rendering rendering;
			try
			{
				request = Request.Read(Console.OpenStandardInput());
			}
			catch (Exception e)
			{
				return Fail(output, new RenderException(RenderException.BadRequest, 0, e.Message));
			}
			try
			{
				using (Renderer renderer = new Renderer(request))
					rendering = renderer.Render();
			}
			catch (RenderException e)
			{
				return Fail(output, e);
			}
			catch (Exception e)
			{
				return Fail(output, new RenderException(RenderException.RenderingFailed, 0, e.ToString()));
			}

			DocumentInfoStruct header = new DocumentInfoStruct();
			header.ᜀ = Magic;
			Write(output, header);
			if (request.Kind == 2)
			{
				WritePage(output, rendering.Width, rendering.Height, Svg(request, rendering), true);
			}
			else
			{
				for (int i = 0; i < rendering.Pictures.Count; i++)
				{
					WritePage(output, rendering.Sizes[i][0], rendering.Sizes[i][1], rendering.Pictures[i], i == rendering.Pictures.Count - 1);
					if (request.Kind == 0 && request.CoordinateLists)
						WriteInt(output, 0);
				}
			}
			if (request.Kind == 0)
				WriteInt(output, 0);
			if (request.EnableLinks)
				WriteLayout(output, rendering.Layout, request);
			output.Flush();
			return 0;
		}

		private static int Fail(Stream output, RenderException e)
		{
			Console.Error.WriteLine("nHtmlToPdf: " + e.Message);
			DocumentInfoStruct header = new DocumentInfoStruct();
			header.ᜀ = Magic;
			header.ᜁ = e.Code;
			header.ᜂ = e.State;
			Write(output, header);
			output.Flush();
			return 1;
		}

		private static byte[] Bytes(object record)
		{
			byte[] bytes = new byte[Marshal.SizeOf(record)];
			GCHandle pin = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			try
			{
				Marshal.StructureToPtr(record, pin.AddrOfPinnedObject(), false);
			}
			finally
			{
				pin.Free();
			}
			return bytes;
		}

		private static void Write(Stream output, object record)
		{
			byte[] bytes = Bytes(record);
			output.Write(bytes, 0, bytes.Length);
		}

		private static void WriteInt(Stream output, int value)
		{
			output.Write(BitConverter.GetBytes(value), 0, 4);
		}

		private static void WritePage(Stream output, int width, int height, byte[] content, bool last)
		{
			TextInfoStruct page = new TextInfoStruct();
			page.ᜀ = width;
			page.ᜁ = height;
			page.ᜂ = (uint)content.Length;
			page.ᜃ = last ? 1 : 0;
			Write(output, page);
			output.Write(content, 0, content.Length);
		}

		//the rendered page as one picture of an SVG document; the evaluation version writes its notice on it
		private static byte[] Svg(Request request, Rendering rendering)
		{
			int width = rendering.Width, height = rendering.Height;
			StringBuilder svg = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
			svg.Append("<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" version=\"1.1\"");
			if (request.OutputSize)
			{
				double scale = request.OutputResolution > 0 ? request.OutputResolution / 96.0 : 1.0;
				svg.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, " width=\"{0}\" height=\"{1}\"", Math.Round(width * scale, 2), Math.Round(height * scale, 2));
			}
			svg.AppendFormat(" viewBox=\"0 0 {0} {1}\">\n", width, height);
			string title = rendering.Layout["title"] as string;
			if (!string.IsNullOrEmpty(title))
				svg.Append("<title>").Append(SecurityElement.Escape(title)).Append("</title>\n");
			svg.AppendFormat("<image x=\"0\" y=\"0\" width=\"{0}\" height=\"{1}\" xlink:href=\"data:image/png;base64,", width, height);
			svg.Append(Convert.ToBase64String(rendering.Pictures[0])).Append("\"/>\n");
			if (request.Evaluation)
			{
				svg.AppendFormat("<text x=\"4\" y=\"20\" font-family=\"sans-serif\" font-size=\"18\" fill=\"red\">{0}</text>\n", EvaluationText);
				svg.AppendFormat("<text x=\"4\" y=\"{1}\" font-family=\"sans-serif\" font-size=\"18\" fill=\"red\">{0}</text>\n", EvaluationText, Math.Max(20, height - 6));
			}
			svg.Append("</svg>\n");
			return Encoding.UTF8.GetBytes(svg.ToString());
		}

		//the layout records: BorderInfoStruct, then its data
		private static void WriteLayout(Stream output, Dictionary<string, object> layout, Request request)
		{
			MemoryStream data = new MemoryStream();
			BorderInfoStruct info = new BorderInfoStruct();

			info.ᜁ = (int)data.Length;
			info.ᜂ = WriteTexts(data, layout["links"], delegate (int[] r, string text)
			{
				TextItemHeader h = new TextItemHeader();
				h.X = r[0]; h.Y = r[1]; h.Width = r[2]; h.Height = r[3]; h.TextLength = Encoding.UTF8.GetByteCount(text);
				return h;
			});
			info.ᜃ = (int)data.Length;
			info.ᜄ = WriteTexts(data, layout["anchors"], Region);
			info.ᜅ = (int)data.Length;
			info.ᜆ = WriteTexts(data, layout["internal"], Region);

			info.ᜇ = (int)data.Length;
			foreach (object[] item in (object[])layout["breaks"])
			{
				RectHeader h = new RectHeader();
				h.X = Convert.ToInt32(item[0]); h.Y = Convert.ToInt32(item[1]); h.Width = Convert.ToInt32(item[2]); h.Height = Convert.ToInt32(item[3]);
				h.Kind = Convert.ToByte(item[4]);
				Append(data, Bytes(h));
				info.ᜈ++;
			}

			//bookmarks and table of contents entries: ClipRegionData / ClipRegionInfo {uint level; int x, y, w, h, textLength}
			info.ᜉ = (int)data.Length;
			info.ᜊ = WriteLeveled(data, (object[])layout["bookmarks"]);
			info.ᜋ = (int)data.Length;
			info.ᜌ = WriteLeveled(data, (object[])layout["toc"]);
			//repeated table headers: TextMetrics {thead x, y, w, h; table x, y, w, h; tfoot x, y, w, h; byte has a tfoot} (52 bytes)
			info.bfq = (int)data.Length;
			info.bfr = WriteInts(data, (object[])layout["heads"], request.RepeatTableHeaders);
			//repeated table footers: ShapeHeader {tfoot x, y, w, h; table x, y, w, h}
			info.bfs = (int)data.Length;
			info.bft = WriteInts(data, (object[])layout["feet"], request.RepeatTableFooters);

			info.ᜍ = (int)data.Length;
			info.ᜎ = WriteElements(data, (object[])layout["mapped"]);
			info.ᜏ = (int)data.Length;
			info.ᜐ = WriteElements(data, (object[])layout["fields"]);

			info.ᜑ = (int)data.Length;
			foreach (object[] item in (object[])layout["hidden"])
			{
				RectangleHeader h = new RectangleHeader();
				h.X = Convert.ToInt32(item[0]); h.Y = Convert.ToInt32(item[1]); h.Width = Convert.ToInt32(item[2]); h.Height = Convert.ToInt32(item[3]);
				Append(data, Bytes(h));
				info.bfp++;
			}

			info.bfu = (int)data.Length;
			info.bfv = AppendText(data, layout["title"] as string);
			info.bfy = (int)data.Length;
			info.bfz = AppendText(data, layout["description"] as string);
			info.bfw = (int)data.Length;
			info.bfx = AppendText(data, layout["keywords"] as string);
			info.bga = (int)data.Length;
			info.bgb = AppendText(data, layout["subject"] as string);
			info.ᜟ = (int)data.Length;
			info.ᜠ = AppendText(data, layout["author"] as string);

			info.ᜀ = (int)data.Length;
			Write(output, info);
			output.Write(data.GetBuffer(), 0, (int)data.Length);
		}

		private static object Region(int[] r, string text)
		{
			RegionHeader2 h = new RegionHeader2();
			h.X = r[0]; h.Y = r[1]; h.Width = r[2]; h.Height = r[3]; h.TextLength = Encoding.UTF8.GetByteCount(text);
			return h;
		}

		private static int[] Box(object[] item, int first)
		{
			return new int[] { Convert.ToInt32(item[first]), Convert.ToInt32(item[first + 1]), Convert.ToInt32(item[first + 2]), Convert.ToInt32(item[first + 3]) };
		}

		//records of [x, y, w, h, text]: a header, then the text
		private static int WriteTexts(MemoryStream data, object items, Func<int[], string, object> header)
		{
			int count = 0;
			foreach (object[] item in (object[])items)
			{
				string text = (string)item[4];
				Append(data, Bytes(header(Box(item, 0), text)));
				AppendText(data, text);
				count++;
			}
			return count;
		}

		private static int WriteLeveled(MemoryStream data, object[] items)
		{
			foreach (object[] item in items)
			{
				int[] r = Box(item, 1);
				byte[] text = Encoding.UTF8.GetBytes((string)item[5]);
				BinaryWriter writer = new BinaryWriter(data);
				writer.Write(Convert.ToUInt32(item[0]));
				foreach (int value in r)
					writer.Write(value);
				writer.Write(text.Length);
				writer.Write(text);
				writer.Flush();
			}
			return items.Length;
		}

		//records of ints only (a last byte field with its padding is written as an int too)
		private static int WriteInts(MemoryStream data, object[] items, bool enabled)
		{
			if (!enabled)
				return 0;
			foreach (object[] item in items)
				foreach (object value in item)
					Append(data, BitConverter.GetBytes(Convert.ToInt32(value)));
			return items.Length;
		}

		//records of [x, y, w, h, [7 texts], [[name, value], ...]]: FormDataHeader, the texts, the attributes
		private static int WriteElements(MemoryStream data, object[] items)
		{
			foreach (object[] item in items)
			{
				int[] r = Box(item, 0);
				object[] texts = (object[])item[4];
				object[] attributes = (object[])item[5];
				byte[][] bytes = new byte[7][];
				for (int i = 0; i < 7; i++)
					bytes[i] = Encoding.UTF8.GetBytes((string)texts[i] ?? string.Empty);
				FormDataHeader h = new FormDataHeader();
				h.X = r[0]; h.Y = r[1]; h.Width = r[2]; h.Height = r[3];
				h.Text1Length = bytes[0].Length; h.Text2Length = bytes[1].Length; h.Text3Length = bytes[2].Length; h.Text4Length = bytes[3].Length;
				h.Text5Length = bytes[4].Length; h.Text6Length = bytes[5].Length; h.Text7Length = bytes[6].Length;
				h.PairCount = attributes.Length;
				Append(data, Bytes(h));
				foreach (byte[] text in bytes)
					Append(data, text);
				foreach (object[] pair in attributes)
				{
					byte[] name = Encoding.UTF8.GetBytes((string)pair[0]);
					byte[] value = Encoding.UTF8.GetBytes((string)pair[1] ?? string.Empty);
					Append(data, BitConverter.GetBytes(name.Length));
					Append(data, BitConverter.GetBytes(value.Length));
					Append(data, name);
					Append(data, value);
				}
			}
			return items.Length;
		}

		private static void Append(MemoryStream data, byte[] bytes)
		{
			data.Write(bytes, 0, bytes.Length);
		}

		private static int AppendText(MemoryStream data, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
			Append(data, bytes);
			return bytes.Length;
		}
	}
}
