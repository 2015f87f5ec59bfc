// Stand-in for Prism 6's commands (Prism.Commands): delegate and composite commands really execute.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly HashSet<string> observedProperties = new HashSet<string>();

        public event EventHandler CanExecuteChanged;

        protected abstract void Execute(object parameter);

        protected abstract bool CanExecute(object parameter);

        void ICommand.Execute(object parameter) => this.Execute(parameter);

        bool ICommand.CanExecute(object parameter) => this.CanExecute(parameter);

        public void RaiseCanExecuteChanged() => this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        protected void ObservesPropertyInternal<T>(Expression<Func<T>> propertyExpression)
        {
            var member = (MemberExpression)propertyExpression.Body;
            if (member.Expression is ConstantExpression owner && owner.Value is INotifyPropertyChanged source
                && this.observedProperties.Add(member.Member.Name))
                source.PropertyChanged += (s, e) => { if (e.PropertyName == member.Member.Name) this.RaiseCanExecuteChanged(); };
        }
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action executeMethod;
        private readonly Func<bool> canExecuteMethod;

        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true) { }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute() => this.executeMethod();

        public bool CanExecute() => this.canExecuteMethod();

        protected override void Execute(object parameter) => this.Execute();

        protected override bool CanExecute(object parameter) => this.CanExecute();
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> executeMethod;
        private readonly Func<T, bool> canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, _ => true) { }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute(T parameter) => this.executeMethod(parameter);

        public bool CanExecute(T parameter) => this.canExecuteMethod(parameter);

        protected override void Execute(object parameter) => this.Execute((T)parameter);

        protected override bool CanExecute(object parameter) => this.CanExecute((T)parameter);

        public DelegateCommand<T> ObservesProperty<TType>(Expression<Func<TType>> propertyExpression)
        {
            this.ObservesPropertyInternal(propertyExpression);
            return this;
        }
    }

    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> registeredCommands = new List<ICommand>();

        public event EventHandler CanExecuteChanged;

        public IList<ICommand> RegisteredCommands
        {
            get { lock (this.registeredCommands) return this.registeredCommands.ToList(); }
        }

        public virtual void RegisterCommand(ICommand command)
        {
            if (command == this)
                throw new ArgumentException("A composite command cannot register itself.");
            lock (this.registeredCommands)
            {
                if (this.registeredCommands.Contains(command))
                    throw new InvalidOperationException("The command is already registered.");
                this.registeredCommands.Add(command);
            }
            command.CanExecuteChanged += this.OnRegisteredCommandCanExecuteChanged;
            this.OnRegisteredCommandCanExecuteChanged(this, EventArgs.Empty);
        }

        public virtual bool CanExecute(object parameter)
        {
            var commands = this.RegisteredCommands;
            return commands.Count > 0 && commands.All(c => c.CanExecute(parameter));
        }

        public virtual void Execute(object parameter)
        {
            foreach (var command in this.RegisteredCommands)
                command.Execute(parameter);
        }

        private void OnRegisteredCommandCanExecuteChanged(object sender, EventArgs e)
            => this.CanExecuteChanged?.Invoke(this, e);
    }
}
