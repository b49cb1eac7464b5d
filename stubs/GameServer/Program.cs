// Stands in for the game's web server (NetworkMgr's Localhost entry, http://localhost:81/appli/buddycoin/):
// a plain HTTP/1.1 server on 127.0.0.1 that reads POSTed forms and answers JSON from its own store.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace GameServer;

public static class Program
{
    const string Prefix = "/appli/buddycoin/";

    public static int Main(string[] args)
    {
        int port = 81;
        int groupSize = 100;
        string data = Path.Combine(AppContext.BaseDirectory, "data");
        var eventFields = new Dictionary<string, string>();
        for (int i = 0; i < args.Length; i++)
        {
            string a = args[i];
            string next = i + 1 < args.Length ? args[i + 1] : null;
            switch (a)
            {
                case "--port": port = int.Parse(next); i++; break;
                case "--data": data = next; i++; break;
                case "--group-size": groupSize = int.Parse(next); i++; break;
                case "--event-start": eventFields["start"] = next; i++; break;
                case "--event-end": eventFields["end"] = next; i++; break;
                case "--event-minutes-left": eventFields["minutesLeft"] = next; i++; break;
                case "--event-ended": eventFields["ended"] = "1"; break;
                case "--new-event": eventFields["new"] = "1"; break;
                case "--bonus": eventFields["bonus"] = next; i++; break;
                default:
                    Console.Error.WriteLine("usage: GameServer [--port N] [--data DIR] [--group-size N] [--new-event] [--event-start T] [--event-end T] [--event-minutes-left M] [--event-ended] [--bonus monsterID:rate,...]");
                    return 2;
            }
        }

        Store store = Store.Load(data);
        Api api = new Api(store, groupSize);
        Console.WriteLine("event: " + JsonSerializer.Serialize(api.SetEvent(eventFields)));

        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + Prefix + " (store " + store.FilePath + ")");
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            Task.Run(() => Serve(client, api));
        }
    }

    static void Serve(TcpClient client, Api api)
    {
        using (client)
        {
            try
            {
                client.ReceiveTimeout = 10000;
                NetworkStream net = client.GetStream();
                BufferedStream input = new BufferedStream(net);

                // Request line and headers.
                string[] requestLine = ReadLine(input).Split(' ');
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (string line = ReadLine(input); line.Length > 0; line = ReadLine(input))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
                string value;
                if (headers.TryGetValue("Expect", out value) && value.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                    net.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                int length = headers.TryGetValue("Content-Length", out value) ? int.Parse(value) : 0;
                byte[] body = new byte[length];
                input.ReadExactly(body, 0, length);

                // Form fields from the query and the urlencoded body.
                string method = requestLine[0], target = requestLine.Length > 1 ? requestLine[1] : "/";
                var form = new Dictionary<string, string>();
                int q = target.IndexOf('?');
                string path = q < 0 ? target : target.Substring(0, q);
                if (q >= 0) ParseForm(target.Substring(q + 1), form);
                ParseForm(Encoding.UTF8.GetString(body), form);

                object reply = null;
                lock (api)
                {
                    if (path.StartsWith(Prefix)) reply = api.Handle(path.Substring(Prefix.Length), form);
                    else if (path.StartsWith("/admin/")) reply = api.Handle(path, form);
                }
                string json = reply == null ? "{\"Error\":103}" : JsonSerializer.Serialize(reply);
                int status = reply == null ? 404 : 200;
                Log(method + " " + path + " " + string.Join(" ", form.Select(kv => kv.Key + "=" + Short(kv.Value))) + " -> " + status + " " + Short(json, 300));

                byte[] bytes = Encoding.UTF8.GetBytes(json);
                string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\n"
                    + "Content-Type: application/json; charset=utf-8\r\n"
                    + "Content-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n";
                net.Write(Encoding.ASCII.GetBytes(head));
                net.Write(bytes);
            }
            catch (Exception e)
            {
                Log("request failed: " + e.Message);
            }
        }
    }

    static string ReadLine(Stream s)
    {
        var sb = new StringBuilder();
        for (int b = s.ReadByte(); b >= 0 && b != '\n'; b = s.ReadByte())
            if (b != '\r') sb.Append((char)b);
        return sb.ToString();
    }

    static void ParseForm(string text, Dictionary<string, string> form)
    {
        foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
            form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
    }

    static string Short(string s, int max = 80)
    {
        return s.Length <= max ? s : s.Substring(0, max) + "...";
    }

    static readonly object logLock = new object();

    static void Log(string line)
    {
        lock (logLock) Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + line);
    }
}
