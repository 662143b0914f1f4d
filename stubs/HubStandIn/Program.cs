// Stand-in program for the hub's back end, which can't be had here: the sign-in service
// (SignIn.cs), a working in-memory replacement of the hub's REST API (HubApi.cs) and the
// speech-to-text hub (SpeechHub.cs), served over https on localhost with the certificate that
// stubs/cert.sh makes. Port by --urls (default https://localhost:5443).
using System.Security.Cryptography.X509Certificates;

namespace HubStandIn;

public static class Program
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            builder.WebHost.UseUrls("https://localhost:5443");
        var certDir = builder.Configuration["CertDir"] ?? FindCertDir();
        var certificate = X509Certificate2.CreateFromPemFile(Path.Combine(certDir, "localhost.pem"), Path.Combine(certDir, "localhost.key"));
        builder.WebHost.ConfigureKestrel(k => k.ConfigureHttpsDefaults(h => h.ServerCertificate = certificate));
        builder.Services.AddSingleton<HubStore>();
        builder.Services.AddSignalR(o => o.MaximumReceiveMessageSize = 1 << 20);

        var app = builder.Build();
        SignIn.Map(app);
        HubApi.Map(app);
        SpeechHub.Map(app);
        return app;
    }

    /// <summary>
    /// stubs/.cert, looked for above the working folder and above the program's own folder.
    /// </summary>
    static string FindCertDir()
    {
        foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                var candidate = Path.Combine(dir.FullName, "stubs", ".cert");
                if (File.Exists(Path.Combine(candidate, "localhost.pem")))
                    return candidate;
            }
        throw new FileNotFoundException("No stubs/.cert/localhost.pem: run stubs/cert.sh first.");
    }
}
