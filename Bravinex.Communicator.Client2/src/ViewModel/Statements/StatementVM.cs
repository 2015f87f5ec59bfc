/*
 * Wraps a Statement model for display. Id, title, importance and time come straight from the
 * model. Content is given both as a full HTML document string and as text with the tags stripped.
 * The creation time is turned into local time and a relative day label. Only UserAccepted, Author
 * and IsSelected can change, and accepting through AcceptCommand sets UserAccepted, which raises
 * PropertyChanged.
 */
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace Bravinex.Communicator.Client2.ViewModel.Statements
{
    public class StatementVM : BindableBase, ISelectable
    {
        StatementService service;
        Statement model;
        bool readOnly;

        public int Id
        {
            get
            {
                return model.StatementId;
            }
        }

        /// <summary>
        /// The model content is inserted as-is between a head with a UTF-8 meta tag plus a style
        /// block and the closing body tag.
        /// </summary>
        public string Text
        {
            get
            {
                return "<head><meta http-equiv='Content-Type' content='text/html;charset=UTF-8'></head>" +
                "<body style=\"word-wrap: break-word;\">" +
                "<style> body\r\n{\r\n   font-size: 1em;\r\n   color: #000;\r\n   font-family: Arial;\r\n} </style>" + model.Content + "</body>";
            }
        }

        public string TextShort
        {
            get
            {
                // The non-greedy pattern removes each tag on its own, so "<p>Hi <b>all</b></p>"
                // becomes "Hi all". Because '.' does not match a newline, a tag that spans lines
                // is kept. Entities such as &amp; are left as they are.
                return Regex.Replace(model.Content, "<.*?>", String.Empty);
            }
        }

        public string ShortText
        {
            get => model.ShortContent;
        }

        public DateTime Created
        {
            get
            {
                // The model value is treated as UTC unless its Kind is already Local, in which
                // case it is returned unchanged.
                return TimeZone.CurrentTimeZone.ToLocalTime(model.Created);
            }
        }

        public string ShortDate
        {
            get
            {
                // Compares calendar dates only. A statement created at 23:50 two days ago gives
                // the BeforeYesterday label, and anything older falls back to the culture's short
                // date.
                if (DateTime.Now.Date == TimeZone.CurrentTimeZone.ToLocalTime(Created).Date)
                    return (string)Application.Current.Resources["Today"];
                if (DateTime.Now.Date.AddDays(-1) == TimeZone.CurrentTimeZone.ToLocalTime(Created).Date)
                    return (string)Application.Current.Resources["Yesterday"];
                if (DateTime.Now.Date.AddDays(-2) == TimeZone.CurrentTimeZone.ToLocalTime(Created).Date)
                    return (string)Application.Current.Resources["BeforeYesterday"];
                return Created.ToShortDateString();
            }
        }
        
        public string Time
        {
            get
            {
                return model.Time;
            }
        }

        public string Title
        {
            get
            {
                return model.Title;
            }
        }

        public bool IsImportant
        {
            get
            {
                return model.IsImportant;
            }
        }

        private bool _userAccepted;
        public bool UserAccepted
        {
            get => _userAccepted;
            set => SetProperty(ref _userAccepted, value);
        }

        private UserVM author;
        public UserVM Author 
        {
            get => author;
            set => SetProperty(ref author, value);
        }

        public bool IsSelected { get; set; }

        public System.Windows.Input.ICommand AcceptCommand;
                
        /// <summary>
        /// AcceptCommand and Author are set only when a service is passed; in that case userService
        /// is also used to look up the author. Without a service, both stay null.
        /// </summary>
        public StatementVM(Statement statement, StatementService service = null, UserService userService = null)
        {
            this.model = statement;
            if (service != null)
            {
                this.service = service;
                var author = userService.GetUser(model.AuthorId);
                Author = Factories.UserFactory.Instance.Create(author);
                AcceptCommand = new DelegateCommand(AcceptStatement, CanAcceptStatement);
            }
            OnPropertyChanged(() => Text);
        }
        
        private void AcceptStatement()
        {
            UserAccepted = true;
        }

        /// <summary>
        /// The command can run only until the statement has been accepted.
        /// </summary>
        private bool CanAcceptStatement()
        {
            return !UserAccepted;
        }

    }
}
