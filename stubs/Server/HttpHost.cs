// Stand-in for the game's web servers, the HTTP side: a plain HTTP/1.1 listener on 127.0.0.1. Requests come as a
// proxy gets them (absolute URI in the request line, the game's http_proxy points here) or directly (origin form).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace StandInServer
{
    public class Request
    {
        public string Method, Host, Path, Body;
        public Dictionary<string, string> Query, Form, Headers;
        public Dictionary<string, string> ReplyHeaders = new Dictionary<string, string>();
        public byte[] ReplyBytes;
    }

    public class HttpHost
    {
        readonly TcpListener listener;
        readonly Func<Request, (int, string)> handle;
        readonly Func<DateTime> clock;

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public HttpHost(int port, Func<Request, (int, string)> handle, Func<DateTime> clock)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.handle = handle;
            this.clock = clock;
        }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = await listener.AcceptTcpClientAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Serve(client));
                }
            });
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream net = client.GetStream())
            {
                var input = new BufferedStream(net);
                try
                {
                    while (true)
                    {
                        bool keepAlive;
                        Request req = Read(input, net, out keepAlive);
                        if (req == null) return;
                        int status;
                        string body;
                        try { (status, body) = handle(req); }
                        catch (Exception e) { (status, body) = (400, "{\"error\":\"" + e.GetType().Name + "\"}"); }
                        Console.Error.WriteLine("server: " + req.Method + " " + req.Host + req.Path + " -> " + status + " " + body);
                        byte[] bytes = req.ReplyBytes ?? Encoding.UTF8.GetBytes(body);
                        string head = "HTTP/1.1 " + status + " " + new System.Net.Http.HttpResponseMessage((HttpStatusCode)status).ReasonPhrase
                            + "\r\nDate: " + clock().ToString("r") + "\r\nContent-Type: "
                            + (req.ReplyBytes != null ? "application/octet-stream" : "application/json; charset=utf-8") + "\r\nContent-Length: " + bytes.Length
                            + "\r\nConnection: " + (keepAlive ? "keep-alive" : "close") + "\r\n";
                        foreach (KeyValuePair<string, string> extra in req.ReplyHeaders) head += extra.Key + ": " + extra.Value + "\r\n";
                        head += "\r\n";
                        net.Write(Encoding.ASCII.GetBytes(head));
                        net.Write(bytes);
                        if (!keepAlive) return;
                    }
                }
                catch (Exception) { }
            }
        }

        static Request Read(Stream input, Stream output, out bool keepAlive)
        {
            keepAlive = false;
            string line = ReadLine(input);
            if (string.IsNullOrEmpty(line)) return null;
            string[] parts = line.Split(' ');
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string h;
            while (!string.IsNullOrEmpty(h = ReadLine(input)))
            {
                int c = h.IndexOf(':');
                if (c > 0) headers[h.Substring(0, c).Trim()] = h.Substring(c + 1).Trim();
            }
            if (Header(headers, "Expect").Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                output.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
            var body = new MemoryStream();
            if (headers.ContainsKey("Content-Length"))
                Copy(input, body, int.Parse(headers["Content-Length"]));
            else if (Header(headers, "Transfer-Encoding").Contains("chunked"))
            {
                int size;
                while ((size = Convert.ToInt32(ReadLine(input).Split(';')[0].Trim(), 16)) > 0)
                {
                    Copy(input, body, size);
                    ReadLine(input);
                }
                while (!string.IsNullOrEmpty(ReadLine(input))) { }
            }
            string conn = headers.ContainsKey("Connection") ? headers["Connection"] : Header(headers, "Proxy-Connection");
            keepAlive = parts[2] == "HTTP/1.1" ? !conn.Equals("close", StringComparison.OrdinalIgnoreCase)
                : conn.Equals("keep-alive", StringComparison.OrdinalIgnoreCase);
            Uri uri = parts[1].StartsWith("/") ? new Uri("http://" + Header(headers, "Host") + parts[1]) : new Uri(parts[1]);
            var req = new Request { Method = parts[0], Host = uri.Host, Path = uri.AbsolutePath,
                Query = ParsePairs(uri.Query.TrimStart('?')), Headers = headers, Body = Encoding.UTF8.GetString(body.ToArray()) };
            req.Form = ParseForm(Header(headers, "Content-Type"), req.Body);
            return req;
        }

        static string Header(Dictionary<string, string> headers, string name)
        {
            string v;
            return headers.TryGetValue(name, out v) ? v : "";
        }

        static string ReadLine(Stream s)
        {
            var sb = new StringBuilder();
            int b;
            while ((b = s.ReadByte()) != -1)
            {
                if (b == '\n') return sb.ToString().TrimEnd('\r');
                sb.Append((char)b);
            }
            if (sb.Length == 0) return null;
            return sb.ToString();
        }

        static void Copy(Stream from, Stream to, int count)
        {
            byte[] buffer = new byte[count];
            from.ReadExactly(buffer, 0, count);
            to.Write(buffer, 0, count);
        }

        static Dictionary<string, string> ParsePairs(string text)
        {
            var pairs = new Dictionary<string, string>();
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                if (eq < 0) pairs[WebUtility.UrlDecode(pair)] = "";
                else pairs[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return pairs;
        }

        static Dictionary<string, string> ParseForm(string type, string body)
        {
            if (type.Contains("json")) return new Dictionary<string, string>();
            if (!type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase)) return ParsePairs(body);
            var form = new Dictionary<string, string>();
            string boundary = "--" + type.Substring(type.IndexOf("boundary=") + 9).Split(';')[0].Trim('"');
            foreach (string part in body.Split(boundary))
            {
                int split = part.IndexOf("\r\n\r\n");
                Match name = Regex.Match(part, "name=\"?([^\";\r\n]*)");
                if (split < 0 || !name.Success || name.Index > split) continue;
                string value = part.Substring(split + 4);
                form[name.Groups[1].Value] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
            }
            return form;
        }
    }
}
