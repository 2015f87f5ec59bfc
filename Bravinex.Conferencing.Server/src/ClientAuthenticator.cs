/*
 * Reads the first login message from a newly connected client and turns it into an authentication
 * result with the conference and author ids. When no complete login arrives, it throws a
 * ClientAuthenticationException instead.
 */
using Bravinex.Conferencing.Common.Model;
using Bravinex.Conferencing.Common.Model.Exceptions;
using Bravinex.Conferencing.Common.Tools;
using System;

namespace Bravinex.Conferencing.Server
{
    public class ClientAuthenticator
    {
        public AuthenticationResult Authenticate(ProtoClient<DataPacket> client)
        {

            try
            {
                // At most 20 reads are tried. Each packet that is not a LoginPacket is dropped and
                // uses up one try.
                var tries = 20;

                LoginPacket auth = null;
                do
                {
                    auth = client.Receive() as LoginPacket;
                    tries--;
                }
                while (auth == null && tries > 0);

                if (auth?.ConferenceId != null && auth?.AuthorId != null)
                {
                    return AuthenticationResult.Success(auth.ConferenceId, auth.AuthorId);
                }

            }
            catch (Exception e)
            {
                throw new ClientAuthenticationException(e);
            }

            throw new ClientAuthenticationException("Authentication data missing arguments");

        }
    }
}
