using Bravinex.Tests.Server;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Bravinex.Tests.Management
{
    /// <summary>
    /// A messenger server of its own and the management console (007) started as the README
    /// starts it, from a copy of its build output whose App_Data names the server and a loopback
    /// port from tests/App.config.
    /// </summary>
    public sealed class ConsoleFixture : ServerFixture
    {
        private readonly Process console;

        public ConsoleFixture() : base("ConsoleServer")
        {
            var output = Path.Combine(Root, "Bravinex.Communicator.Management", "bin", Configuration, "net48");
            var folder = Path.Combine(Path.GetTempPath(), "bravinex-console-" + Guid.NewGuid().ToString("N"));
            Copy(output, folder);
            var port = Port("ConsolePort");
            Address = "http://127.0.0.1:" + port;
            File.WriteAllText(Path.Combine(folder, "App_Data", "hosting.json"), "{ \"server.urls\": \"" + Address + "\" }");
            File.WriteAllText(Path.Combine(folder, "App_Data", "settings.txt"), ServerSettings.FullServiceAddress + "/CallbackService");
            console = Process.Start(new ProcessStartInfo("mono", "Bravinex.Communicator.Management.exe") { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true });
            WaitUntil(() => CanConnect(port), TimeSpan.FromSeconds(60));
        }

        public string Address { get; }

        public override void Dispose()
        {
            console.Kill();
            base.Dispose();
        }
    }

    [CollectionDefinition("Console")]
    public class ConsoleCollection : ICollectionFixture<ConsoleFixture>
    {
    }

    /// <summary>
    /// A browser of the console: its cookies, the forms' antiforgery tokens.
    /// </summary>
    public class ConsoleSession
    {
        private readonly HttpClient http;

        public ConsoleSession(ConsoleFixture console)
        {
            http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true }) { BaseAddress = new Uri(console.Address) };
        }

        /// <summary>
        /// Sends the (first, or the named action's) post form of the page as the page fills it,
        /// with the given fields changed or added, and the files as a multipart body.
        /// </summary>
        public HttpResponseMessage Submit(string page, params (string Name, string Value)[] changes) => Submit(page, null, null, changes);

        public HttpResponseMessage Submit(string page, string action, (string Name, byte[] Content)[] files, params (string Name, string Value)[] changes)
        {
            var form = Regex.Matches(http.GetStringAsync(page).Result, "<form[^>]*method=\"post\".*?</form>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Cast<Match>()
                .First(m => action == null || Regex.IsMatch(m.Value, "action=\"[^\"]*/" + action + "[/\"]")).Value;
            string Attribute(string element, string name) => WebUtility.HtmlDecode(Regex.Match(element, " " + name + "=\"([^\"]*)\"").Groups[1].Value);
            var fields = new List<(string Name, string Value)>();
            foreach (Match input in Regex.Matches(form, "<input[^>]*>"))
            {
                var type = Attribute(input.Value, "type");
                if (Attribute(input.Value, "name") == "" || type == "file" || (type == "checkbox" && !input.Value.Contains("checked")))
                    continue;
                fields.Add((Attribute(input.Value, "name"), Attribute(input.Value, "value")));
            }
            foreach (Match select in Regex.Matches(form, "<select.*?</select>", RegexOptions.Singleline))
            {
                var option = Regex.Match(select.Value, "<option[^>]*selected[^>]*>");
                fields.Add((Attribute(select.Value, "name"), Attribute(option.Success ? option.Value : Regex.Match(select.Value, "<option[^>]*>").Value, "value")));
            }
            foreach (Match area in Regex.Matches(form, "<textarea[^>]* name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
                fields.Add((area.Groups[1].Value, WebUtility.HtmlDecode(area.Groups[2].Value).TrimStart('\n')));
            fields.RemoveAll(f => changes.Any(c => c.Name == f.Name));
            fields.AddRange(changes);

            HttpContent body = new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Name, f.Value)));
            if (files != null)
            {
                var multipart = new MultipartFormDataContent();
                fields.ForEach(f => multipart.Add(new StringContent(f.Value ?? ""), f.Name));
                foreach (var file in files)
                    multipart.Add(new ByteArrayContent(file.Content), file.Name, file.Name + ".png");
                body = multipart;
            }
            return http.PostAsync(Attribute(Regex.Match(form, "<form[^>]*>").Value, "action"), body).Result;
        }

        /// <summary>The page's text, its characters decoded.</summary>
        public string Get(string path) => WebUtility.HtmlDecode(http.GetStringAsync(path).Result);

        /// <summary>The page the login form leads to.</summary>
        public string Login(string userName, string password) =>
            WebUtility.HtmlDecode(Submit("/Account/Login", ("UserName", userName), ("Password", password)).Content.ReadAsStringAsync().Result);
    }
}
