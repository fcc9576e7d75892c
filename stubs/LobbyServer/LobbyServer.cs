// Stand-in for the game's lobby-list web service, on 127.0.0.1 (port from the first argument,
// default 5099). POST /tmc/lobbies records a lobby for the caller's address and answers its
// code; GET /tmc/lobbyfind/<code> lists the lobbies with that code; DELETE /tmc/lobbies/<port>
// removes the caller's lobby on that port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public sealed class LobbyServer : IDisposable
{
    record Lobby(string ip, int port, string name, JsonElement is_private, string lobbycode);

    readonly HttpListener listener = new HttpListener();
    readonly List<Lobby> lobbies = new List<Lobby>();
    readonly Random random = new Random();

    public LobbyServer(int port)
    {
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(Serve);
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5099;
        using var server = new LobbyServer(port);
        Console.WriteLine("Lobby service stand-in listening on http://127.0.0.1:" + port + "/tmc/");
        Thread.Sleep(Timeout.Infinite);
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            try { Handle(context); }
            catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is FormatException || e is InvalidOperationException)
            {
                Respond(context, 400, new { error = e.Message });
            }
        }
    }

    void Handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string caller = request.RemoteEndPoint.Address.ToString();
        string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
        lock (lobbies)
        {
            switch (request.HttpMethod, path)
            {
                case ("POST", ["tmc", "lobbies"]):
                    using (JsonDocument body = JsonDocument.Parse(new StreamReader(request.InputStream).ReadToEnd()))
                    {
                        JsonElement lobby = body.RootElement;
                        string code = new string(Enumerable.Range(0, 8).Select(_ => (char)('A' + random.Next(26))).ToArray());
                        lobbies.Add(new Lobby(caller, lobby.GetProperty("port").GetInt32(), lobby.GetProperty("name").GetString(), lobby.GetProperty("is_private").Clone(), code));
                        Respond(context, 200, new { lobbycode = code });
                    }
                    break;
                case ("GET", ["tmc", "lobbyfind", string code]):
                    Respond(context, 200, lobbies.Where(l => l.lobbycode == code).ToList());
                    break;
                case ("DELETE", ["tmc", "lobbies", string port]):
                    int removed = lobbies.RemoveAll(l => l.ip == caller && l.port == int.Parse(port));
                    Respond(context, removed > 0 ? 200 : 404, new { removed });
                    break;
                default:
                    Respond(context, 404, new { error = "not found" });
                    break;
            }
        }
    }

    static void Respond(HttpListenerContext context, int status, object body)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(body));
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }

    public void Dispose() => listener.Close();
}
