// Stand-in for the maker's update server, from which the management console reads the newest
// client release (update.json: UpdateInfo's Version and Description): serves the JSON file it is
// given on 127.0.0.1, at the path of the file's name (/update.json), read anew for each request.
using System;
using System.IO;
using System.Net;

namespace UpdateServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var file = Path.GetFullPath(args[1]);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Serving " + file + " at http://127.0.0.1:" + args[0] + "/" + Path.GetFileName(file));
            while (true)
            {
                var context = listener.GetContext();
                Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath);
                using (var response = context.Response)
                {
                    if (context.Request.Url.AbsolutePath != "/" + Path.GetFileName(file))
                    {
                        response.StatusCode = 404;
                        continue;
                    }
                    var body = File.ReadAllBytes(file);
                    response.ContentType = "application/json; charset=utf-8";
                    response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }
        }
    }
}
