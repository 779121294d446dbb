// Stand-in for the VelneTra web service and the licence server (not the real service): answers the client protocol from in-memory state seeded from data/.
using System.Net;
using System.Text;
using System.Web;

/// <summary>
/// Serves the client's HTTP protocol from pipe-separated text tables loaded out of a data folder,
/// skipping blank lines and lines that start with '#'. Start loads every table, clears sessions and
/// friend orders, takes the highest message id as the counter for new messages, and opens one
/// HttpListener on both ports, handling each request on its own task. Serve merges body and query
/// fields and sends every request on the licence port a fixed refusal. It sends GET requests to
/// Page for HTML and other methods to Answer for plain text, with records pipe-joined and separated
/// by newlines. Answer wants login first, which returns a session token; any other call without a
/// known session fails with status 464. A Fail thrown while answering sets the response status and
/// leaves the body empty. The tables and counters are touched only under the Gate lock, since
/// requests run concurrently.
/// </summary>
public static class Service
{
    class Fail(int status) : Exception
    {
        public int Status = status;
    }

    static readonly object Gate = new();
    static readonly Random Rng = new();
    static string dir, version;
    static List<string[]> users, friends, messages, collections, tracks, home, ads, plugins, services, categories;
    static Dictionary<string, string> sessions, orders;
    static int lastMessage, lastShared;

    public static void Main(string[] args)
    {
        Start(int.Parse(args[0]), int.Parse(args[1]), args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "data"));
        Console.WriteLine($"VelneTraService listening on http://127.0.0.1:{args[0]}/ (licence server on http://127.0.0.1:{args[1]}/)");
        Thread.Sleep(Timeout.Infinite);
    }

    // One listener serves both ports, so Stop() on it stops the service and the licence server.
    public static HttpListener Start(int port, int licencePort, string dataDir)
    {
        lock (Gate)
        {
            dir = dataDir;
            (users, friends, messages, collections, tracks) = (Load("users"), Load("friends"), Load("messages"), Load("collections"), Load("tracks"));
            (home, ads, plugins, services, categories) = (Load("home"), Load("ads"), Load("plugins"), Load("services"), Load("categories"));
            version = Load("version")[0][0];
            (sessions, orders) = (new(), new());
            (lastMessage, lastShared) = (messages.Max(m => int.Parse(m[1])), 0);
        }
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Prefixes.Add($"http://127.0.0.1:{licencePort}/");
        listener.Start();
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                _ = Task.Run(() => Serve(context, licencePort));
            }
        });
        return listener;
    }

    static List<string[]> Load(string name) =>
        File.ReadAllLines(Path.Combine(dir, name + ".txt")).Where(l => l.Length > 0 && !l.StartsWith('#')).Select(l => l.Split('|')).ToList();

    static void Serve(HttpListenerContext context, int licencePort)
    {
        var request = context.Request;
        var fields = HttpUtility.ParseQueryString(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
        fields.Add(HttpUtility.ParseQueryString(request.Url.Query));
        var (status, body, page) = (200, "", request.HttpMethod == "GET");
        try
        {
            var path = request.Url.AbsolutePath.TrimStart('/');
            body = request.Url.Port == licencePort ? "code=403&msg=client key refused" : page ? Page(path, fields) : Answer(path, fields);
        }
        catch (Fail fail)
        {
            status = fail.Status;
        }
        context.Response.StatusCode = status;
        context.Response.ContentType = (page ? "text/html" : "text/plain") + "; charset=utf-8";
        context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
        context.Response.Close();
    }

    // The web pages that the program opens in its browser windows: served without an API session.
    static string Page(string path, System.Collections.Specialized.NameValueCollection f)
    {
        string E(string s) => WebUtility.HtmlEncode(s);
        var (kind, id) = (path.Split('/')[0], path.Split('/').Last());
        lock (Gate)
        {
            var genre = collections.Find(c => c[2] == "velnetra:genre:" + id);
            var (title, body) = kind switch
            {
                "help" => ("VelneTra help", "<p>Pick a collection on the left to see its tracks. Drag tracks, collections and links onto a friend to send them.</p>"),
                "item" => (User(id)?[4] ?? tracks.Find(t => t[0] == id)?[1] ?? throw new Fail(404), TrackList(ItemTracks(id))),
                "genre" => (genre?[1] ?? throw new Fail(404), TrackList(TrackIds(genre))),
                "messages" when id == "compose" => ("Message to " + E(users.Find(u => u[5] == f["to"] || u[0] == f["to"])?[4] ?? f["to"]),
                    $"<form method='post' action='/messages/send'><input type='hidden' name='session' value='{E(f["session"])}'><input type='hidden' name='to' value='{E(f["to"])}'>"
                    + $"<p>Subject <input name='title'></p><p><textarea name='body'>{E(f["text"])}</textarea></p><p><input type='submit' value='Send'></p></form>"),
                _ => throw new Fail(404),
            };
            return $"<html><head><title>{title}</title></head><body><h1>{title}</h1>{body}</body></html>";
        }

        string TrackList(IEnumerable<string> ids) => "<ul>" + string.Concat(ids.Select(i => tracks.Find(t => t[0] == i)).Select(t => $"<li>{E(t[1])} - {E(t[2])} ({E(t[3])})</li>")) + "</ul>";
    }

    static string Answer(string method, System.Collections.Specialized.NameValueCollection f)
    {
        string Need(string name) => f[name] ?? throw new Fail(400);
        lock (Gate)
        {
            if (method == "login")
            {
                var u = users.Find(u => u[1] == Need("user") && u[2] == Need("password")) ?? throw new Fail(464);
                var token = Guid.NewGuid().ToString("N");
                sessions[token] = u[0];
                return $"{token}|{u[0]}|{u[1]}|{u[3]}|{u[4]}";
            }
            if (f["session"] == null || !sessions.TryGetValue(f["session"], out var me))
            {
                throw new Fail(464);
            }
            var mine = messages.Where(m => m[0] == me).ToList();
            switch (method)
            {
                case "logout":
                    sessions.Remove(f["session"]);
                    return User(me)[1];
                case "friends":
                    return Lines(friends.Where(p => p[0] == me).Select(p => Friend(User(p[1]))));
                case "friends/search":
                    var found = users.Find(u => "velnetra:user:" + u[0] == f["uri"] || "http://facebook.com/" + u[5] == f["fbURL"]);
                    if (found != null && !friends.Any(p => p[0] == me && p[1] == found[0]))
                    {
                        friends.Add([me, found[0]]);
                    }
                    return found == null ? "" : Friend(found);
                case "friends/order":
                    if (f["status"] != null)
                    {
                        orders[me] = f["status"];
                    }
                    return orders.GetValueOrDefault(me, "");
                case "profile":
                    var user = users.Find(u => u[0] == f["user"] || u[5] == f["facebook_id"]) ?? users.Find(u => u[0] == f["status"]);
                    return user == null ? "" : Friend(user);
                case "messages":
                    return Lines(mine.Select(m => string.Join('|', m.Skip(1))));
                case "messages/deleteall":
                    return messages.RemoveAll(m => m[0] == me).ToString();
                case "messages/mark":
                    var marked = mine.Where(m => Need("ids").Split(',').Contains(m[1])).ToList();
                    marked.ForEach(m => m[7] = Need("read"));
                    return marked.Count.ToString();
                case "messages/send":
                    var to = users.Find(u => u[0] == Need("to") || u[1] == Need("to") || u[5] == Need("to")) ?? throw new Fail(404);
                    messages.Add([to[0], (++lastMessage).ToString(), User(me)[1], DateTime.Now.ToString("yyyy-MM-dd"), Need("title"), Need("body"), f["link"] ?? "", "false", "0", "0", "0", "user"]);
                    return lastMessage.ToString();
                case "collection":
                    return Lines(TrackIds(Collection(Need("id"))).Select(Track));
                case "item":
                    return Lines(ItemTracks(Need("id")).Select(Track));
                case "collection/name":
                    return collections.Find(c => c[2] == Need("path"))?[1] ?? "";
                case "collection/export":
                    var source = collections.Find(c => c[0] == Need("collection"));
                    var id = "shared" + ++lastShared;
                    collections.Add([id, source == null ? Need("collection").Split('/', '\\').Last() : source[1] + " (shared)", $"velnetra:user:{me}:{id}", me, source?[4] ?? ""]);
                    return id;
                case "search":
                    return Lines(tracks.Where(t => t[0] == Need("q") || t.Skip(1).Take(3).Any(s => s.Contains(Need("q"), StringComparison.OrdinalIgnoreCase))).Select(t => Track(t[0])));
                case "similar":
                    var track = tracks.Find(t => t[0] == Need("track")) ?? throw new Fail(404);
                    return Lines(tracks.Where(t => t != track && (t[2] == track[2] || t[3] == track[3])).Select(t => Track(t[0])));
                case "album/random":
                    var albums = tracks.Select(t => t[3]).Distinct().ToList();
                    var album = albums[Rng.Next(albums.Count)];
                    return Lines(tracks.Where(t => t[3] == album).Select(t => Track(t[0])));
                case "home":
                    return Lines(home);
                case "advertisement":
                    return string.Join('|', ads[(int)(Need("client").Aggregate(17u, (h, c) => h * 31 + c) % ads.Count)]);
                case "plugins":
                    return Lines(plugins);
                case "plugins/get":
                    return plugins.Any(p => p[0] == Need("name")) ? File.ReadAllText(Path.Combine(dir, "plugins", Need("name"))) : throw new Fail(404);
                case "version":
                    return version;
                case "services":
                    return Lines(services);
                case "categories":
                    return Lines(categories);
                default:
                    throw new Fail(404);
            }
        }
    }

    static string[] User(string id) => users.Find(u => u[0] == id);

    static string Friend(string[] u) => $"{u[0]}|{u[4]}|velnetra:user:{u[0]}|http://facebook.com/{u[5]}|{u[6]}|{u[5]}";

    static string[] Collection(string id) => collections.Find(c => c[0] == id) ?? throw new Fail(404);

    static IEnumerable<string> TrackIds(string[] collection) => collection[4].Split(',', StringSplitOptions.RemoveEmptyEntries);

    // An item is a track or a user; a user's item is the tracks of the user's collections.
    static IEnumerable<string> ItemTracks(string id) =>
        User(id) == null ? tracks.Where(t => t[0] == id).Select(t => t[0]) : collections.Where(c => c[3] == id).SelectMany(TrackIds).Distinct();

    static string Track(string id) => string.Join('|', tracks.Find(t => t[0] == id));

    static string Lines(IEnumerable<string[]> rows) => Lines(rows.Select(r => string.Join('|', r)));

    static string Lines(IEnumerable<string> lines) => string.Join('\n', lines);
}
