/*
 * Keeps one user name and password for the app in the Xamarin.Auth account store, using
 * App.AppName as the service ID. Each read opens the store and takes the first account for that
 * service. Saving first deletes the first stored account and then writes a new one, with the
 * password kept as an account property.
 */
using System.Linq;
using Xamarin.Auth;
using ZenleRo.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(ZenleRo.Droid.CredentialsService))]

namespace ZenleRo.Droid
{
	public class CredentialsService : ICredentialsService
    {
		public string UserName
		{
			get
			{
				var account = AccountStore.Create().FindAccountsForService(App.AppName).FirstOrDefault();
				return (account != null) ? account.Username : null;
			}
		}

		public string Password
		{
			get
			{
				var account = AccountStore.Create().FindAccountsForService(App.AppName).FirstOrDefault();
				return (account != null) ? account.Properties["Password"] : null;
			}
		}

        public void SaveCredentials(string userName, string password)
        {
			DeleteCredentials();
			// Blank or whitespace input only clears what was stored, so nothing is left saved.
			if (!string.IsNullOrWhiteSpace(userName) && !string.IsNullOrWhiteSpace(password)) {
				AccountStore store = AccountStore.Create();
				var account = new Account();
				account.Username = userName;
				account.Properties.Add("Password", password);
				store.Save(account, App.AppName);
			}
        }

        public void DeleteCredentials()
        {
			var account = AccountStore.Create().FindAccountsForService(App.AppName).FirstOrDefault();
			// Only the first account for the service is removed.
			if (account != null)
			{
				AccountStore.Create().Delete(account, App.AppName);
			}
        }

		public bool DoCredentialsExist() 
	    {
			// True when any account is stored under App.AppName, whatever its properties.
			return AccountStore.Create ().FindAccountsForService (App.AppName).Any ();
		}
	}
}
