// Stand-in for the courier's web API and the site's news feed; port from the first argument or
// EVDEVO_API_PORT (default 5080).
using evdeVo;

int port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("EVDEVO_API_PORT") ?? "5080");
var server = new ApiServer(port);
server.Start();
Console.WriteLine($"API stand-in on http://127.0.0.1:{port}/");
Thread.Sleep(Timeout.Infinite);
