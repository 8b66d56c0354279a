// Stand-in for the upload server: listens on 127.0.0.1 at the port given, takes POST /Sub/Upload
// as multipart/form-data, saves each file under the folder given and answers 200; anything else
// gets 404. Usage: UploadServer PORT FOLDER
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace UploadServer
{
    public static class UploadServer
    {
        public static void Main(string[] args)
        {
            var server = Start(int.Parse(args[0]), args[1]);
            Console.WriteLine($"Listening on {string.Join(", ", server.Urls)}, saving to {args[1]}");
            server.WaitForShutdown();
        }

        /// <summary>
        /// Port 0 takes a free port; server.Urls then tells which.
        /// </summary>
        public static WebApplication Start(int port, string folder)
        {
            Directory.CreateDirectory(folder);
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            var server = builder.Build();
            server.Urls.Add($"http://127.0.0.1:{port}");
            server.MapPost("/Sub/Upload", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                foreach (var file in form.Files)
                {
                    using (var saved = File.Create(Path.Combine(folder, Path.GetFileName(file.FileName))))
                        await file.CopyToAsync(saved);
                    Console.WriteLine($"[UPLOAD] {file.FileName} {file.Length} bytes, Id-Token: {(request.Headers.ContainsKey("Id-Token") ? "yes" : "no")}");
                }
                return Results.Ok();
            });
            server.StartAsync().Wait();
            return server;
        }
    }
}
