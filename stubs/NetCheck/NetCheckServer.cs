// Stand-in for the studio's net-check web page: a loopback HTTP server that echoes GET /netcheck.php?val=N.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace NetCheck
{
	public static class NetCheckServer
	{
		static string baseUrl;

		/// <summary>Starts the server once (later calls reuse it) and returns its base URL, "http://127.0.0.1:PORT/".</summary>
		public static string Start()
		{
			lock (typeof(NetCheckServer))
			{
				if (baseUrl != null) return baseUrl;
				TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
				listener.Start();
				Thread t = new Thread(() => Serve(listener)) { IsBackground = true, Name = "NetCheckServer" };
				t.Start();
				baseUrl = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
				return baseUrl;
			}
		}

		static void Serve(TcpListener listener)
		{
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				ThreadPool.QueueUserWorkItem(_ =>
				{
					try { Answer(client); }
					catch (Exception) { }
					finally { client.Close(); }
				});
			}
		}

		static void Answer(TcpClient client)
		{
			NetworkStream s = client.GetStream();
			s.ReadTimeout = 5000;
			// Request line, then headers up to the blank line.
			StreamReader r = new StreamReader(s, Encoding.ASCII);
			string[] parts = (r.ReadLine() ?? "").Split(' ');
			for (string line = r.ReadLine(); !string.IsNullOrEmpty(line); line = r.ReadLine()) { }
			const string Path = "/netcheck.php?val=";
			bool ok = parts.Length >= 2 && parts[0] == "GET" && parts[1].StartsWith(Path, StringComparison.Ordinal);
			string body = ok ? Uri.UnescapeDataString(parts[1].Substring(Path.Length)) : "Not Found";
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			string head = (ok ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Type: text/plain\r\nContent-Length: "
				+ bytes.Length + "\r\nConnection: close\r\n\r\n";
			s.Write(Encoding.ASCII.GetBytes(head));
			s.Write(bytes);
			s.Flush();
		}
	}
}
