// Stand-in for the Unity engine (UnityEngine.WWW, WWWForm): a real HTTP request through HttpClient
// on a task (POST when bytes or a form are given). isDone turns true when it has finished; a
// coroutine that yields it waits until then. A frame with a request in flight takes up to
// EngineHost.FrameStep of real time, so the game's time-outs count time as a device would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		static readonly List<WWW> inFlight = new List<WWW>();

		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly Task task;
		byte[] body;
		string failure;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, "application/x-www-form-urlencoded") { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.ContentType) { }

		WWW(string url, byte[] postData, string contentType)
		{
			this.url = url;
			lock (inFlight) inFlight.Add(this);
			task = Task.Run(async () =>
			{
				try
				{
					var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
					if (postData != null)
					{
						request.Content = new ByteArrayContent(postData);
						request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
					}
					using (var response = await client.SendAsync(request, cancel.Token))
					{
						body = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode)
							failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					failure = e.Message;
				}
				finally
				{
					lock (inFlight) inFlight.Remove(this);
				}
			});
		}

		public string url { get; }
		public bool isDone { get { return task.IsCompleted; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public override bool keepWaiting { get { return !isDone; } }
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone && body != null ? body : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		/// <summary>A blank texture when the answer is a picture (PNG, JPEG), else null.</summary>
		public Texture2D texture
		{
			get
			{
				var b = bytes;
				bool png = b.Length > 4 && b[0] == 0x89 && b[1] == 'P', jpeg = b.Length > 2 && b[0] == 0xFF && b[1] == 0xD8;
				if (!png && !jpeg) return null;
				var t = new Texture2D(2, 2);
				t.LoadImage(b);
				return t;
			}
		}

		public void Dispose() { cancel.Cancel(); }

		internal static void WaitInFlight(float seconds)
		{
			Task[] tasks;
			lock (inFlight) tasks = inFlight.ConvertAll(w => w.task).ToArray();
			if (tasks.Length > 0) Task.WaitAny(tasks, TimeSpan.FromSeconds(seconds));
		}
	}

	public class WWWForm
	{
		readonly List<(string name, byte[] data, string fileName, string mimeType)> fields = new List<(string, byte[], string, string)>();
		readonly string boundary = "----UnityBoundary" + Guid.NewGuid().ToString("N");
		bool binary;

		public void AddField(string fieldName, string value) { fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null)); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			binary = true;
			fields.Add((fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
		}

		internal string ContentType
		{
			get { return binary ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded"; }
		}

		/// <summary>URL-encoded fields, or multipart data when a binary part was added.</summary>
		public byte[] data
		{
			get
			{
				var stream = new MemoryStream();
				void Write(string s) { var b = Encoding.UTF8.GetBytes(s); stream.Write(b, 0, b.Length); }
				if (!binary)
				{
					for (int i = 0; i < fields.Count; i++)
						Write((i > 0 ? "&" : "") + Uri.EscapeDataString(fields[i].name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(fields[i].data)));
					return stream.ToArray();
				}
				foreach (var f in fields)
				{
					Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"");
					Write(f.fileName != null ? "; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mimeType + "\r\n\r\n" : "\r\n\r\n");
					stream.Write(f.data, 0, f.data.Length);
					Write("\r\n");
				}
				Write("--" + boundary + "--\r\n");
				return stream.ToArray();
			}
		}
	}
}
