// Stand-ins for the Android-side packages (not served): AndroidClientHandler, Xamarin.Auth,
// Xamarin.Contacts, Firebase (a sign-in and storage service, plain), Android.Gms.Tasks and the
// Android init calls of Rg.Plugins.Popup and PullToRefresh.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using AndroidHost;
using Newtonsoft.Json;

namespace Xamarin.Android.Net
{
    /// <summary>
    /// An HttpClientHandler that sends a request for a host named in the setting ZENLERO_HOSTS
    /// ("host=http://127.0.0.1:PORT;host2=...") to that address, as a hosts entry on a device
    /// would; other hosts are not reachable.
    /// </summary>
    public class AndroidClientHandler : HttpClientHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Interlocked.Increment(ref Phone.Busy);
            try
            {
                HttpResponseMessage response = await Forward(request, cancellationToken);
                await response.Content.LoadIntoBufferAsync();
                return response;
            }
            finally
            {
                Interlocked.Decrement(ref Phone.Busy);
            }
        }

        Task<HttpResponseMessage> Forward(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var hosts = (Environment.GetEnvironmentVariable("ZENLERO_HOSTS") ?? "")
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(entry => entry.Split(new[] { '=' }, 2))
                .Where(pair => pair.Length == 2)
                .ToDictionary(pair => pair[0].Trim(), pair => new Uri(pair[1].Trim()), StringComparer.OrdinalIgnoreCase);
            Uri target;
            if (!hosts.TryGetValue(request.RequestUri.Host, out target))
                throw new HttpRequestException("Unable to resolve host \"" + request.RequestUri.Host + "\"");
            request.RequestUri = new UriBuilder(request.RequestUri) { Scheme = target.Scheme, Host = target.Host, Port = target.Port }.Uri;
            return base.SendAsync(request, cancellationToken);
        }
    }
}

namespace Xamarin.Auth
{
    public class Account
    {
        public string Username { get; set; }
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>Keeps the accounts of each service in a file in the app's files folder.</summary>
    public class AccountStore
    {
        /// <summary>
        /// In this stub the accounts are a plain JSON file in the files folder, unlike Xamarin.Auth
        /// on Android, which keeps them in a password-protected key store file.
        /// </summary>
        static string FilePath => Path.Combine(Phone.FilesDir, "accounts.json");

        public static AccountStore Create()
        {
            return new AccountStore();
        }

        Dictionary<string, List<Account>> Read()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, List<Account>>>(File.ReadAllText(FilePath))
                : new Dictionary<string, List<Account>>();
        }

        void Write(Dictionary<string, List<Account>> accounts)
        {
            Directory.CreateDirectory(Phone.FilesDir);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(accounts));
        }

        public IEnumerable<Account> FindAccountsForService(string serviceId)
        {
            List<Account> accounts;
            return Read().TryGetValue(serviceId, out accounts) ? accounts : new List<Account>();
        }

        public void Save(Account account, string serviceId)
        {
            var all = Read();
            if (!all.ContainsKey(serviceId))
                all[serviceId] = new List<Account>();
            all[serviceId].RemoveAll(a => a.Username == account.Username);
            all[serviceId].Add(account);
            Write(all);
        }

        public void Delete(Account account, string serviceId)
        {
            var all = Read();
            if (all.ContainsKey(serviceId))
                all[serviceId].RemoveAll(a => a.Username == account.Username);
            Write(all);
        }
    }
}

namespace Xamarin.Contacts
{
    public class Phone
    {
        public string Number { get; set; }
        public string Label { get; set; }
    }

    public class Contact
    {
        public string FirstName { get; set; }
        public string DisplayName { get; set; }
        public List<Phone> Phones { get; set; } = new List<Phone>();
    }

    /// <summary>The contacts of the phone stand-in.</summary>
    public class AddressBook : IEnumerable<Contact>
    {
        public AddressBook(global::Android.Content.Context context)
        {
        }

        public IEnumerator<Contact> GetEnumerator()
        {
            return AndroidHost.Phone.Contacts.ToList().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// Does nothing in this stub, whereas the plugin's Android Init records the context it is
        /// given.
        /// </summary>
        public static void Init(global::Android.Content.Context context, Bundle bundle)
        {
        }
    }
}

namespace Refractored.XamForms.PullToRefresh.Droid
{
    public class PullToRefreshLayoutRenderer
    {
        public static void Init()
        {
        }
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }

    /// <summary>A task of the service; its listeners are called on the main looper once it is done.</summary>
    public class Task : Java.Lang.Object
    {
        readonly System.Threading.Tasks.Task<Java.Lang.Object> work;

        public Task(System.Threading.Tasks.Task<Java.Lang.Object> work)
        {
            this.work = work;
            Interlocked.Increment(ref Phone.Busy);
            work.ContinueWith(t => Looper.MainLooper.Post(() => Interlocked.Decrement(ref Phone.Busy)));
        }

        public bool IsSuccessful => work.Status == TaskStatus.RanToCompletion;
        public Exception Exception => work.Exception?.InnerException;

        public Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            work.ContinueWith(t => Looper.MainLooper.Post(() => { if (IsSuccessful) listener.OnSuccess(t.Result); }));
            return this;
        }

        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            work.ContinueWith(t => Looper.MainLooper.Post(() => listener.OnComplete(this)));
            return this;
        }
    }
}
