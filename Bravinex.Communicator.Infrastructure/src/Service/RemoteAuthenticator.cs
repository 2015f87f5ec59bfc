/*
 * Fetches an authentication token over HTTPS from the external server configured for the current
 * domain, sending the process's default Windows credentials. The constructor picks the server
 * address once, and when no address matches the domain, TryGetToken simply returns false.
 */
using Bravinex.Communicator.Common.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;

namespace Bravinex.Communicator.Infrastructure.Service
{
    public class RemoteAuthenticator
    {
        #region Private Fields

        private HttpClient client;
        private List<string[]> addresses;
        private string address;

        #endregion Private Fields

        #region Public Constructors

        public RemoteAuthenticator(string addresses, string domainName)
        {
            domainName = domainName.Split('\\').First();
            var arr = addresses.Split(';');

            // Entries are separated by semicolons, and each entry holds a host followed by a
            // domain, separated by a space, as in "host1 DOM;host2 OTHER".
            this.addresses = arr.Select(a => a.Split(' ')).ToList();
            // The host of the first entry whose second field equals the domain, ignoring case, is
            // used. The result is null when no entry matches, and an entry without a domain field
            // never matches.
            this.address = this.addresses.FirstOrDefault(a => a.Length > 1 && a[1].Equals(domainName, StringComparison.OrdinalIgnoreCase))?.FirstOrDefault();

            // This sets the protocol list for the whole process, so it also affects every other
            // connection the application makes.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            var httpClientHandler = new HttpClientHandler();
            httpClientHandler.UseDefaultCredentials = true;
            this.client = new HttpClient(httpClientHandler);
        }

        #endregion Public Constructors

        #region Public Methods

        public bool TryGetToken(out AuthenticationResult result)
        {
            result = null;

            if (this.address == null)
                return false;

            try
            {
                // The call blocks until the response arrives, and any network, HTTP status or JSON
                // error is caught below, so the method returns false.
                var json = this.client.GetStringAsync($"https://{this.address}/GetAuthenticationToken").Result;
                if (json != null)
                {
                    result = JsonConvert.DeserializeObject<AuthenticationResult>(json);
                    return true;
                }
            }
            catch (Exception e)
            {
                Infrastructure.Service.Tools.LogTools.Logger.LogMessage($"Cannot authenticate in external server: {e.ToString()}");
            }

            return false;
        }

        #endregion Public Methods
    }
}
