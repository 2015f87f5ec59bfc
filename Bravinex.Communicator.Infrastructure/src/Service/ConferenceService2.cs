/*
 * Holds a ServiceClient and, when Start is called, raises OnStarted with the given room id;
 * Initialize and Dispose do nothing.
 */
using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Model;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using Prism.Events;
using System;

namespace Bravinex.Communicator.Infrastructure.Service
{
    public class ConferenceService2 : IService, IInitializable
    {
        private ServiceClient client;

        public event Action<string> OnStarted;

        public ConferenceService2(ServiceClient client)
        {
            this.client = client;
        }

        public async void Start(string roomId)
        {
            // Subscribers run synchronously on the caller's thread, and the client is not
            // contacted.
            this.OnStarted?.Invoke(roomId);
        }

        public void Initialize()
        {
        }

        public void Dispose()
        {
        }
    }
}
