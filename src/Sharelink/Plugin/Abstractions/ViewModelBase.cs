using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Sharelink.Data.Abstractions.ViewModels;

namespace Sharelink.Plugin.Abstractions
{
    /// <summary>
    /// Base of the app's view models and models: property change notification, the busy flag and
    /// titles a page shows, and appearing/disappearing hooks. PropertyChanged is raised on the
    /// setter's thread.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged, IViewModelBase, IDisposable
    {
        private bool isBusy;
        private string title = string.Empty;
        private string subTitle = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each change also raises PropertyChanged for IsNotBusy.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                if (SetProperty(ref isBusy, value))
                {
                    RaisePropertyChanged(() => IsNotBusy);
                }
            }
        }

        public bool IsNotBusy => !IsBusy;

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        public string SubTitle
        {
            get { return subTitle; }
            set { SetProperty(ref subTitle, value); }
        }

        public virtual void OnAppearing()
        {
        }

        public virtual void OnDisappearing()
        {
        }

        /// <summary>
        /// Raises PropertyChanged with the name of the property the expression reads, as in
        /// RaisePropertyChanged(() => Name).
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            RaisePropertyChanged(((MemberExpression)propertyExpression.Body).Member.Name);
        }

        /// <summary>
        /// Stores value and raises PropertyChanged, only when value differs from the field.
        /// Returns whether it did.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, Expression<Func<T>> propertyExpression)
        {
            return SetProperty(ref field, value, ((MemberExpression)propertyExpression.Body).Member.Name);
        }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
            {
                return false;
            }
            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
