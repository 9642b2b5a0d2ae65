/*
 * Base for bindable operation results. It holds a success flag, an error message that starts
 * empty, and a value of type T. Each setter stores its value and raises a change notification,
 * even when the value is unchanged.
 */
using Sharelink.Plugin.Abstractions;
using Sharelink.Data.Abstractions.ViewModels;

namespace Sharelink.Infrastructure.Model
{
    public abstract class ResponseViewModel<T> : ViewModelBase, IResponseViewModel<T>
    {

        private bool success;
        private string error = string.Empty;
        /// <summary>
        /// Holds default(T) until Value is set.
        /// </summary>
        private T generic_value;

        public bool Success
        {
            get { return success; }
            set
            {
                success = value;
                RaisePropertyChanged(() => Success);
            }
        }
        public string Error
        {
            get { return error; }
            set
            {
                error = value;
                RaisePropertyChanged(() => Error);
            }
        }
        public T Value
        {
            get
            {
                return generic_value;
            }
            set
            {
                generic_value = value;
                RaisePropertyChanged(() => Value);
            }
        }
    }

}
