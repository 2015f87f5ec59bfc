using System;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Bravinex.Communicator.Common.Tools
{
    /// <summary>
    /// The outcome of a call through ServerCaller: Success is false when the connection failed.
    /// </summary>
    public class ServerCallResult
    {
        public bool Success { get; set; }
    }

    public class ServerCallResult<T> : ServerCallResult
    {
        public T ReturnValue { get; set; }
    }

    /// <summary>
    /// Makes calls to a service and reports a lost connection instead of throwing it: a call that
    /// fails on the connection (not with a fault of the service, which reaches the caller) comes
    /// back unsuccessful, and when the service then does not answer isAlive either, the caller is
    /// terminated and CallFailed is raised once. A terminated or disposed caller makes no calls.
    /// </summary>
    public class ServerCaller<TService> : IDisposable
    {
        private readonly TService service;
        private readonly Func<TService, bool> isAlive;
        private readonly object sync = new object();

        public ServerCaller(TService service, Func<TService, bool> isAlive)
        {
            this.service = service;
            this.isAlive = isAlive;
        }

        public event Action CallFailed;

        public bool IsTerminated { get; private set; }

        public ServerCallResult Call(Action<TService> action)
        {
            return Call(s => { action(s); return true; });
        }

        public ServerCallResult<T> Call<T>(Func<TService, T> function)
        {
            if (IsTerminated)
            {
                return new ServerCallResult<T>();
            }
            try
            {
                return new ServerCallResult<T> { Success = true, ReturnValue = function(service) };
            }
            catch (Exception e) when (IsConnectionFailure(e))
            {
                OnConnectionFailure();
                return new ServerCallResult<T>();
            }
        }

        public Task<ServerCallResult> CallAsync(Action<TService> action)
        {
            return Task.Run(() => Call(action));
        }

        public Task<ServerCallResult<T>> CallAsync<T>(Func<TService, T> function)
        {
            return Task.Run(() => Call(function));
        }

        public async Task<ServerCallResult> CallAsync(Func<TService, Task> action)
        {
            return await CallAsync<bool>(async s => { await action(s); return true; });
        }

        public async Task<ServerCallResult<T>> CallAsync<T>(Func<TService, Task<T>> function)
        {
            if (IsTerminated)
            {
                return new ServerCallResult<T>();
            }
            try
            {
                return new ServerCallResult<T> { Success = true, ReturnValue = await function(service) };
            }
            catch (Exception e) when (IsConnectionFailure(e))
            {
                OnConnectionFailure();
                return new ServerCallResult<T>();
            }
        }

        public void Dispose()
        {
            IsTerminated = true;
        }

        private static bool IsConnectionFailure(Exception e)
        {
            // Mono throws an IOException where .NET throws a CommunicationException for a socket
            // closed under the client.
            return !(e is FaultException) && (e is CommunicationException || e is TimeoutException || e is ObjectDisposedException || e is System.IO.IOException);
        }

        private void OnConnectionFailure()
        {
            bool alive;
            try
            {
                alive = isAlive(service);
            }
            catch (Exception)
            {
                alive = false;
            }
            lock (sync)
            {
                if (alive || IsTerminated)
                {
                    return;
                }
                IsTerminated = true;
            }
            CallFailed?.Invoke();
        }
    }
}
