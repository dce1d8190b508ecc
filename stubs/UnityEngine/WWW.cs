// Stand-in for Unity's WWW and WWWForm: a real HTTP GET or form POST to the address given, through
// the standard http_proxy setting as any HTTP client honours it. A request is answered by the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	// An asset bundle opened over a file: the file's content is not read, so it holds no assets and the game's
	// loaders fall back to Resources.
	public sealed class AssetBundle : Object
	{
		internal string path;

		public Object Load(string name) { return Load(name, typeof(Object)); }
		public Object Load(string name, Type type) { return null; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		static readonly List<WWW> pending = new List<WWW>();

		readonly Task task;
		string m_Text = "";
		byte[] m_Bytes = new byte[0];
		string m_Error;
		AssetBundle m_Bundle;
		bool m_Done;

		public string url { get; private set; }

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			if (url.StartsWith("file://"))
			{
				Finish(() =>
				{
					string path = new Uri(url).LocalPath;
					m_Bytes = File.ReadAllBytes(path);
					m_Text = System.Text.Encoding.UTF8.GetString(m_Bytes);
					m_Bundle = new AssetBundle { path = path };
				});
				return;
			}
			Runtime.Log("[www] " + (form != null ? "POST " : "GET ") + url);
			HttpContent content = form != null ? new FormUrlEncodedContent(form.fields) : null;
			task = Send(content);
			lock (pending) pending.Add(this);
		}

		async Task Send(HttpContent content)
		{
			try
			{
				HttpResponseMessage r = content != null ? await client.PostAsync(url, content) : await client.GetAsync(url);
				m_Bytes = await r.Content.ReadAsByteArrayAsync();
				m_Text = System.Text.Encoding.UTF8.GetString(m_Bytes);
				if (!r.IsSuccessStatusCode) m_Error = ((int)r.StatusCode) + " " + r.ReasonPhrase;
			}
			catch (Exception e)
			{
				m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		void Finish(Action read)
		{
			try { read(); }
			catch (Exception e) { m_Error = e.Message; }
			m_Done = true;
		}

		/// <summary>Called by the frame loop: requests in flight are answered before the next frame runs.</summary>
		internal static void WaitPending()
		{
			WWW[] list;
			lock (pending) { list = pending.ToArray(); pending.Clear(); }
			foreach (WWW w in list)
			{
				w.task.Wait(TimeSpan.FromSeconds(35));
				w.m_Done = true;
				if (w.m_Error != null) Runtime.Log("[www] error " + w.m_Error);
			}
		}

		public bool isDone { get { return m_Done; } }
		/// <summary>
		/// Only 0 or 1 here; Unity's WWW reports fractions while a download runs.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public string text { get { return m_Done ? m_Text : ""; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public AssetBundle assetBundle { get { return m_Done ? m_Bundle : null; } }

		/// <summary>
		/// The version is ignored and nothing is cached, unlike Unity, which keeps the bundle
		/// cached by version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public void Dispose() { }
	}
}
