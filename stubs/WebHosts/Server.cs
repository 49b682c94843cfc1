// Stand-in for the program's two web hosts: lab.example, which serves EmfToXaml/update.xml, and
// lab.aspitalia.com, whose EmailSender SOAP service takes the feedback messages. It listens on 127.0.0.1 at the
// port given on its command line; the program reaches it through http_proxy=http://127.0.0.1:PORT.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace WebHosts
{
	public class Server
	{
		private const string EmailSenderNamespace = "http://webservices.aspitalia.com/EmailSender";
		private readonly TcpListener _listener;
		private readonly string _store;

		/// <summary>A server on 127.0.0.1:port (0: any free port) that appends the messages it receives to store.</summary>
		public Server(int port, string store)
		{
			_listener = new TcpListener(IPAddress.Loopback, port);
			_store = Path.GetFullPath(store);
		}

		public int Port
		{
			get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
		}

		public static void Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: WebHosts PORT [MESSAGES-FILE]");
				Environment.Exit(2);
			}
			Server server = new Server(int.Parse(args[0]), args.Length > 1 ? args[1] : "messages.txt");
			server.Start();
			Console.WriteLine("Listening on 127.0.0.1:{0}; messages are stored in {1}", server.Port, server._store);
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start()
		{
			_listener.Start();
			new Thread(Run) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			_listener.Stop();
		}

		private void Run()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = _listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				using (client)
				{
					try
					{
						Handle(client.GetStream());
					}
					catch (Exception e)
					{
						Console.Error.WriteLine(e.Message);
					}
				}
			}
		}

		private void Handle(NetworkStream stream)
		{
			// Request line and headers
			var head = new StringBuilder();
			while (!head.ToString().EndsWith("\r\n\r\n"))
			{
				int b = stream.ReadByte();
				if (b < 0) return;
				head.Append((char)b);
			}
			string[] lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
			string[] request = lines[0].Split(' ');
			var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			for (int i = 1; i < lines.Length; i++)
			{
				int colon = lines[i].IndexOf(':');
				if (colon > 0) headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
			}
			string value;
			if (headers.TryGetValue("Expect", out value) && value.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
				Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
			// Only a Content-Length body is read here. A request sent with chunked transfer
			// encoding gets an empty body in this stub, whereas a real HTTP/1.1 host must accept
			// chunked request bodies.
			byte[] body = new byte[headers.TryGetValue("Content-Length", out value) ? int.Parse(value) : 0];
			for (int read = 0, n; read < body.Length; read += n)
				if ((n = stream.Read(body, read, body.Length - read)) == 0) return;

			// A proxied request names the whole URL, a direct one only its path
			string path = new Uri(new Uri("http://127.0.0.1/"), request[1]).AbsolutePath;
			if (request[0] == "GET" && path == "/EmfToXaml/update.xml")
				Reply(stream, "200 OK", File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update.xml")));
			else if (request[0] == "POST" && path == "/zones/lab/emailsender.asmx")
				Reply(stream, "200 OK", SendMessage(body));
			else
				Reply(stream, "404 Not Found", Encoding.UTF8.GetBytes("<error>Not found</error>"));
		}

		/// <summary>Stores the SendMessage call's fields and answers with a SendMessageResponse.</summary>
		private byte[] SendMessage(byte[] body)
		{
			var doc = new XmlDocument();
			doc.LoadXml(Encoding.UTF8.GetString(body));
			var ns = new XmlNamespaceManager(doc.NameTable);
			ns.AddNamespace("e", EmailSenderNamespace);
			XmlNode call = doc.SelectSingleNode("//e:SendMessage", ns);
			Func<string, string> field = name => call.SelectSingleNode("e:" + name, ns)?.InnerText ?? string.Empty;
			lock (this)
				File.AppendAllText(_store, string.Format("From: {0}\nSubject: {1}\n\n{2}\n.\n", field("fromAddress"), field("subject"), field("message")));
			return Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
				"<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
				"<SendMessageResponse xmlns=\"" + EmailSenderNamespace + "\" /></soap:Body></soap:Envelope>");
		}

		private static void Reply(NetworkStream stream, string status, byte[] content)
		{
			// Every reply says Connection: close, and the caller disposes the client after one
			// request. A real HTTP/1.1 host can keep a connection open for further requests.
			Write(stream, Encoding.ASCII.GetBytes(string.Format("HTTP/1.1 {0}\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n", status, content.Length)));
			Write(stream, content);
		}

		private static void Write(NetworkStream stream, byte[] data)
		{
			stream.Write(data, 0, data.Length);
		}
	}
}
