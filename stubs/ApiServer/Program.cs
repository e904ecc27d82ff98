// Stand-in for the signage web API server, on loopback only.
//   GET  /api/media/GetPlayerConfig  answers the <PlaN>...</PlaN> text of PlayerConfig.xml in the
//                                    data folder
//   GET  /api/update/GetUtcTime      answers the current UTC time
//   POST /api/update/Heartbeat, /api/media/SetPlayerStatus, /api/log/Log,
//        /api/media/UpdatePlayerMedia answer 200 and append one JSON line {path, query, body} to
//                                    requests.log in the data folder (bodies are read raw: the
//                                    service posts with no Content-Type)
// Arguments: [port] [data folder]; else VALNEZA_API_PORT / VALNEZA_API_DATA; else 5080 and ".".
// Port 0 takes a free port; the address is printed at start.
ApiServer.Build(args).Run();

public static class ApiServer
{
    public static readonly string[] PostPaths =
        { "/api/update/Heartbeat", "/api/media/SetPlayerStatus", "/api/log/Log", "/api/media/UpdatePlayerMedia" };

    public static WebApplication Build(string[] args)
    {
        string sPort = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("VALNEZA_API_PORT") ?? "5080";
        string sData = Path.GetFullPath(args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("VALNEZA_API_DATA") ?? ".");
        string sRequests = Path.Combine(sData, "requests.log");
        object oLock = new object();

        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:" + sPort);
        WebApplication app = builder.Build();

        app.MapGet("/api/media/GetPlayerConfig",
            () => Results.Text(File.ReadAllText(Path.Combine(sData, "PlayerConfig.xml"))));
        app.MapGet("/api/update/GetUtcTime", () => DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
        foreach (string sPath in PostPaths)
        {
            app.MapPost(sPath, async (HttpRequest request) =>
            {
                string sBody = await new StreamReader(request.Body).ReadToEndAsync();
                string sLine = System.Text.Json.JsonSerializer.Serialize(
                    new { path = request.Path.Value, query = request.QueryString.Value, body = sBody });
                lock (oLock)
                    File.AppendAllText(sRequests, sLine + "\n");
                return Results.Ok();
            });
        }
        return app;
    }
}
