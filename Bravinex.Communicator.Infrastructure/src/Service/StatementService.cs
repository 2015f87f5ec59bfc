/*
 * Keeps two observable lists of statements fetched through ServiceClient, Statements and the
 * unread NewStatements. Initialize loads both, subscribes to a Prism event for pushed statements,
 * and starts a two-hour timer that polls for more. Dispose stops the timer and unsubscribes, so it
 * must follow Initialize. A statement is current when its Expiration is null or today or later,
 * and its PublishDate is null or earlier than tomorrow. Current statements that arrive by push or
 * poll go into NewStatements and are raised through StatementRecieved.
 */
using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Events;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
namespace Bravinex.Communicator.Infrastructure.Service
{
    public class StatementService : IService, IInitializable, IDisposable
    {
        private IEventAggregator aggregator;
        private ServiceClient client;
        private DispatcherTimer dispatcherTimer;
        public event Action<Statement> StatementRecieved;
        public ObservableCollection<Statement> Statements { get; set; }
        public ObservableCollection<Statement> NewStatements { get; set; }
        
        public StatementService(ServiceClient client, IEventAggregator aggregator)
        {
            this.aggregator = aggregator;
            this.client = client;
            Statements = new ObservableCollection<Statement>();
            NewStatements = new ObservableCollection<Statement>();
        }

        public void Initialize()
        {
            // GetLastStatements fills Statements unfiltered, while GetStatements fills
            // NewStatements only after the date filter.
            var statements = client.Call(c=> c.GetLastStatements());
            var lastStatements = client.Call(c=> c.GetStatements());
            // With today as the date, an Expiration of today is kept, but a PublishDate of
            // tomorrow is dropped because tomorrow is not earlier than today plus one day.
            lastStatements = lastStatements.Where(s => (s.Expiration == null || s.Expiration >= DateTime.Now.Date) && (s.PublishDate == null || s.PublishDate < DateTime.Now.Date.AddDays(1))).ToList();

            // Each list gets a new instance here, so anything holding the constructor's
            // collections keeps the old ones.
            NewStatements = new ObservableCollection<Statement>(lastStatements);

            // A null result leaves Statements as the empty collection made in the constructor.
            if (statements != null)
            {
                Statements = new ObservableCollection<Statement>(statements);
            }
            aggregator.GetEvent<StatementRecievedEvent>().Subscribe(HandleStatement);

            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_CheckNewStatementsTick);
            dispatcherTimer.Interval = TimeSpan.FromHours(2);
            dispatcherTimer.Start();

        }

        private void dispatcherTimer_CheckNewStatementsTick(object sender, EventArgs e)
        {
            foreach (var statement in client.Call(c =>c.GetStatements()))
            {
                // Each list is checked by StatementId on its own. A statement removed by
                // MarkAsReaded is added to NewStatements again, and raised again, if GetStatements
                // still returns it and it is current.
                bool isAlreadyInNewList = NewStatements.Any(x => x.StatementId == statement.StatementId);

                if (!Statements.Any(x => x.StatementId == statement.StatementId))
                {
                    if ((statement.Expiration == null || statement.Expiration >= DateTime.Now.Date) && (statement.PublishDate == null || statement.PublishDate < DateTime.Now.Date.AddDays(1)))
                    {
                        Statements.Add(statement);
                    }
                }
                if (!isAlreadyInNewList)
                {
                    if ((statement.Expiration == null || statement.Expiration >= DateTime.Now.Date) && (statement.PublishDate == null || statement.PublishDate < DateTime.Now.Date.AddDays(1)))
                    {
                        NewStatements.Add(statement);

                        StatementRecieved?.Invoke(statement);
                    }
                }

            }
        }

        public void Dispose()
        {
            dispatcherTimer.Stop();
            dispatcherTimer = null;
            aggregator.GetEvent<StatementRecievedEvent>().Unsubscribe(HandleStatement);
        }

        public void MarkAsReaded(int id)
        {
            // The remote call is not awaited, so the local removal happens at once. An unknown id
            // makes statement null and removes nothing.
            client.CallAsync(c => c.SignStatement(id));
            var statement = NewStatements.FirstOrDefault(s => s.StatementId == id);
            NewStatements.Remove(statement);
        }

        public Statement ById(int id)
        {
            // Searches only Statements and returns null when the id is absent.
            return Statements.FirstOrDefault(s => s.StatementId == id);
        }

        private void HandleStatement(Statement statement)
        {
            // The event may be published off the UI thread, so the collections are changed on the
            // application dispatcher. No id check is made, so a repeated push adds the statement
            // again.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => 
            {
                if ((statement.Expiration == null || statement.Expiration >= DateTime.Now.Date) && (statement.PublishDate == null || statement.PublishDate < DateTime.Now.Date.AddDays(1)))
                {
                    NewStatements.Add(statement);
                    Statements.Add(statement);
                    StatementRecieved?.Invoke(statement);
                }
            }));
        }
    }
}
