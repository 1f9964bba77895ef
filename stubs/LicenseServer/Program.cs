// Stand-in for the licence server that ServerLic (ELVOVEX.Forms) calls, written from the client's requests: it refuses every licence.
// Usage: mono LicenseServer.exe [port [parent-pid]]   (port default 8765, the port of AppSecretSettings_LocalServer's BaseUrl;
// loopback only; with a parent pid it ends when that process is gone, e.g. a test run that crashed)
using System.Net;
using System.Text;

namespace LicenseServer;

static class Program
{
    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
        if (args.Length > 1)
        {
            int parent = int.Parse(args[1]);
            new Thread(() =>
            {
                while (true)
                {
                    try { System.Diagnostics.Process.GetProcessById(parent).Dispose(); }
                    catch (ArgumentException) { Environment.Exit(0); }   // no such process any more
                    Thread.Sleep(1000);
                }
            }) { IsBackground = true }.Start();
        }
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Console.WriteLine($"listening on http://127.0.0.1:{port}/");
        while (true)
        {
            var ctx = listener.GetContext();
            try
            {
                var (status, body) = Answer(ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath);
                Console.WriteLine($"{ctx.Request.HttpMethod} {ctx.Request.Url.AbsolutePath} -> {status}");
                var bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception ex) { Console.WriteLine("request failed: " + ex.Message); }   // a client that went away
        }
    }

    // every answer is JSON with an integer code; no licence is ever granted (never 0 with an expiry, never 4090 "already exists")
    static (int, string) Answer(string method, string path)
    {
        const string refused = "{\"code\":4030,\"message\":\"refused: licence-server stand-in grants no licence\",\"data\":{\"expiry_dt\":null}}";
        string usage = "{\"total\":0,\"used\":0,\"free\":0,\"percent\":0}";
        return (method, path) switch
        {
            ("GET", "/health") => (200, "{\"code\":0,\"message\":\"ok\",\"data\":{\"version\":\"stand-in\",\"database\":\"none\",\"timestamp\":\""
                + DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ") + "\",\"environment\":\"stand-in\",\"disk_usage\":" + usage + ",\"memory_usage\":" + usage + "}}"),
            ("POST", "/get_lic_state") => (404, "{\"code\":2010,\"message\":\"no license\",\"data\":{\"expiry_dt\":null}}"),
            ("POST", "/register_trial") or ("POST", "/register") or ("POST", "/delete_license") or ("POST", "/get_server_datetime") => (403, refused),
            _ => (404, "{\"code\":4040,\"message\":\"not found\",\"data\":null}"),
        };
    }
}
