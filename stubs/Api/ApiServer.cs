// Stand-in for the courier's servers, which can't be reached from here: a small HTTP server on
// 127.0.0.1 that answers the web API's sign-in (GET aut/User) from users.json and the site's news
// feed (GET wp-json/konocimiento/v1/novedades) from novedades.json, both shipped beside it.
using System.Net;
using System.Text;
using System.Text.Json;

namespace evdeVo;

public class ApiServer
{
    readonly HttpListener _listener = new();
    readonly List<ApiUser> _users = Read<List<ApiUser>>("users.json");
    readonly Dictionary<string, JsonElement> _news = Read<Dictionary<string, JsonElement>>("novedades.json");

    public ApiServer(int port)
    {
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
    }

    public void Start()
    {
        _listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (HttpListenerException)
            {
                return;
            }
            Answer(context);
        }
    }

    void Answer(HttpListenerContext context)
    {
        var query = context.Request.QueryString;
        object? answer = context.Request.Url!.AbsolutePath switch
        {
            "/aut/User" => SignIn(query["usr"], query["psw"]),
            "/wp-json/konocimiento/v1/novedades" => _news.TryGetValue(query["website"] ?? "", out var news) ? news : Array.Empty<object>(),
            _ => null,
        };
        context.Response.StatusCode = answer == null ? 404 : 200;
        context.Response.ContentType = "application/json; charset=utf-8";
        byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
        context.Response.OutputStream.Write(body);
        context.Response.Close();
    }

    /// <summary>A tbUserAuth: "ok" with a fresh token and the user's hreflang, or the error and its messages.</summary>
    object SignIn(string? userName, string? passWord)
    {
        var user = _users.FirstOrDefault(u => u.userName == userName && u.passWord == passWord);
        if (user == null)
        {
            return new
            {
                usrToken = "",
                hreflang = "",
                english_message = "The username or password does not match.",
                spanish_message = "El nombre de usuario o la contraseña no coinciden.",
                result = "error",
                codeResult = "401",
            };
        }
        return new
        {
            usrToken = Guid.NewGuid().ToString("N"),
            user.hreflang,
            english_message = "",
            spanish_message = "",
            result = "ok",
            codeResult = "200",
        };
    }

    static T Read<T>(string file) =>
        JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, file)))!;

    record ApiUser(string userName, string passWord, string hreflang);
}
