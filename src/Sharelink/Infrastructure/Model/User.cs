/*
 * A user view model whose Name starts as an empty string.
 */
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Plugin.Abstractions;

namespace Sharelink.Infrastructure.Model
{
	public class User : ViewModelBase, IUser
	{
		private string name = string.Empty;
		public string Name
		{
			get { return this.name; }
			// Every assignment raises a change notification, even when the value is unchanged.
			set
			{
				this.name = value;
				this.RaisePropertyChanged(() => Name);
			}
		}

		public User() { }
	}
}
