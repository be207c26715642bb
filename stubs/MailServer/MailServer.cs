// Stand-in for the feedback form's mail server (not the real one): a small HTTP listener on 127.0.0.1 that takes the MailScript.php request and keeps the message it received.
// Point the form's fixed host at it with STANDIN_HOST_MAP="feedback.example=" + server.HostPort (read by the WWW stand-in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class MailMessage
{
	public string message, subject, email, name, hash;
}

public class MailServer : IDisposable
{
	readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
	readonly List<MailMessage> received = new List<MailMessage>();

	public MailServer()
	{
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

	public string HostPort { get { return "127.0.0.1:" + Port; } }

	// The messages received so far, oldest first.
	public List<MailMessage> Received { get { lock (received) return new List<MailMessage>(received); } }

	void Serve()
	{
		try
		{
			while (true)
			{
				using (TcpClient client = listener.AcceptTcpClient())
				using (NetworkStream stream = client.GetStream())
				{
					StreamReader reader = new StreamReader(stream, Encoding.ASCII);
					string requestLine = reader.ReadLine() ?? string.Empty;
					while (!string.IsNullOrEmpty(reader.ReadLine())) { }
					string[] parts = requestLine.Split(' ');
					string status = "404 Not Found";
					if (parts.Length > 1 && parts[1].StartsWith("/MailScript.php"))
					{
						Keep(parts[1]);
						status = "200 OK";
					}
					byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
					stream.Write(reply, 0, reply.Length);
				}
			}
		}
		catch (Exception) { } // stopped
	}

	void Keep(string target)
	{
		Dictionary<string, string> query = new Dictionary<string, string>();
		int q = target.IndexOf('?');
		if (q >= 0)
		{
			foreach (string pair in target.Substring(q + 1).Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0) query[pair.Substring(0, eq)] = WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
		}
		Func<string, string> get = key => query.ContainsKey(key) ? query[key] : null;
		lock (received)
			received.Add(new MailMessage { message = get("message"), subject = get("subject"), email = get("email"), name = get("name"), hash = get("hash") });
	}

	public void Dispose() { listener.Stop(); }
}
