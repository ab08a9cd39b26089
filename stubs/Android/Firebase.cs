// Stand-in for Firebase (Firebase, Firebase.Auth, Firebase.Storage; not served): a plain phone
// number sign-in service that sends its codes to the phone stand-in's SMS inbox, and a file store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.OS;
using AndroidHost;

namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        public static FirebaseApp Instance { get; private set; }

        public static FirebaseApp InitializeApp(Android.Content.Context context)
        {
            return Instance = Instance ?? new FirebaseApp();
        }
    }

    public class FirebaseException : Java.Lang.Exception
    {
        public FirebaseException(string message) : base(message)
        {
        }
    }

    public class FirebaseTooManyRequestsException : FirebaseException
    {
        public FirebaseTooManyRequestsException(string message) : base(message)
        {
        }
    }
}

namespace Firebase.Auth
{
    public class FirebaseAuthInvalidCredentialsException : FirebaseException
    {
        /// <summary>
        /// The error code is dropped here, whereas Firebase keeps it as ErrorCode.
        /// </summary>
        public FirebaseAuthInvalidCredentialsException(string errorCode, string message) : base(message)
        {
        }
    }

    public class AuthCredential : Java.Lang.Object
    {
    }

    public class PhoneAuthCredential : AuthCredential
    {
        public PhoneAuthCredential(string verificationId, string smsCode)
        {
            VerificationId = verificationId;
            SmsCode = smsCode;
        }

        public string VerificationId { get; private set; }
        public string SmsCode { get; private set; }
    }

    public class GetTokenResult : Java.Lang.Object
    {
        public string Token { get; internal set; }
    }

    public class FirebaseUser : Java.Lang.Object
    {
        public string Uid { get; internal set; }
        public string DisplayName { get; internal set; }
        public string PhoneNumber { get; internal set; }

        /// <summary>
        /// The token is a random value followed by the Uid, not a signed JWT as Firebase issues,
        /// and forceRefresh is ignored.
        /// </summary>
        public Task<GetTokenResult> GetIdTokenAsync(bool forceRefresh)
        {
            return Task.Run(() => new GetTokenResult { Token = Convert.ToBase64String(Guid.NewGuid().ToByteArray()) + "." + Uid });
        }
    }

    public class FirebaseAuth : Java.Lang.Object
    {
        public static FirebaseAuth Instance { get; } = new FirebaseAuth();
        /// <summary>Whether the service answers at all (the phone is online and it is up).</summary>
        public static bool Reachable = true;

        internal readonly Dictionary<string, KeyValuePair<string, string>> Verifications = new Dictionary<string, KeyValuePair<string, string>>();
        internal readonly Dictionary<string, int> RequestCounts = new Dictionary<string, int>();

        public FirebaseUser CurrentUser { get; private set; }

        public void SignOut()
        {
            CurrentUser = null;
        }

        /// <summary>Signs in when the code is the one sent for the verification.</summary>
        public Android.Gms.Tasks.Task SignInWithCredential(AuthCredential credential)
        {
            // The task's result is the user itself, where Firebase returns an AuthResult.
            var phoneCredential = (PhoneAuthCredential)credential;
            return new Android.Gms.Tasks.Task(Task.Run(() =>
            {
                KeyValuePair<string, string> sent;
                if (!Reachable)
                    throw new FirebaseException("A network error has occurred.");
                if (phoneCredential.VerificationId == null || !Verifications.TryGetValue(phoneCredential.VerificationId, out sent) || sent.Value != phoneCredential.SmsCode)
                    throw new FirebaseAuthInvalidCredentialsException("ERROR_INVALID_VERIFICATION_CODE", "The sms verification code used to create the phone auth credential is invalid.");
                CurrentUser = new FirebaseUser { Uid = "uid" + sent.Key.GetHashCode().ToString("x8"), PhoneNumber = sent.Key };
                return (Java.Lang.Object)CurrentUser;
            }));
        }
    }

    public class PhoneAuthProvider : Java.Lang.Object
    {
        public static PhoneAuthProvider Instance { get; } = new PhoneAuthProvider();
        const int MaxRequestsPerNumber = 5;

        public class ForceResendingToken : Java.Lang.Object
        {
        }

        public abstract class OnVerificationStateChangedCallbacks : Java.Lang.Object
        {
            public abstract void OnVerificationCompleted(PhoneAuthCredential credential);
            public abstract void OnVerificationFailed(FirebaseException exception);

            public virtual void OnCodeSent(string verificationId, ForceResendingToken forceResendingToken)
            {
            }
        }

        /// <summary>
        /// Sends a six-digit code by SMS for a well-formed number (+ and 7 to 15 digits); the
        /// callbacks run on the main looper.
        /// </summary>
        public void VerifyPhoneNumber(string phoneNumber, long timeout, Java.Util.Concurrent.TimeUnit unit, Android.App.Activity activity, OnVerificationStateChangedCallbacks callbacks)
        {
            // The timeout and activity are ignored, and OnVerificationCompleted is never called.
            // Firebase can complete a verification by itself, without the code being entered.
            FirebaseAuth auth = FirebaseAuth.Instance;
            string number = (phoneNumber ?? "").Replace(" ", "");
            int count;
            auth.RequestCounts.TryGetValue(number, out count);
            auth.RequestCounts[number] = ++count;
            if (!FirebaseAuth.Reachable)
                Looper.MainLooper.Post(() => callbacks.OnVerificationFailed(new FirebaseException("A network error has occurred.")));
            else if (!System.Text.RegularExpressions.Regex.IsMatch(number, @"^\+[0-9]{7,15}$"))
                Looper.MainLooper.Post(() => callbacks.OnVerificationFailed(new FirebaseAuthInvalidCredentialsException("ERROR_INVALID_PHONE_NUMBER", "The format of the phone number provided is incorrect.")));
            else if (count > MaxRequestsPerNumber)
                Looper.MainLooper.Post(() => callbacks.OnVerificationFailed(new FirebaseTooManyRequestsException("We have blocked all requests from this device due to unusual activity.")));
            else
            {
                string verificationId = Guid.NewGuid().ToString("N");
                string code = new Random().Next(0, 1000000).ToString("000000");
                auth.Verifications[verificationId] = new KeyValuePair<string, string>(number, code);
                Phone.SmsInbox.Add(code + " ist dein Bestätigungscode.");
                Looper.MainLooper.Post(() => callbacks.OnCodeSent(verificationId, new ForceResendingToken()));
            }
        }
    }
}

namespace Firebase.Storage
{
    public class FirebaseStorage : Java.Lang.Object
    {
        public static FirebaseStorage Instance { get; } = new FirebaseStorage();
        /// <summary>The stored files by path.</summary>
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

        public StorageReference GetReferenceFromUrl(string url)
        {
            if (!url.StartsWith("gs://"))
                throw new ArgumentException("The storage Uri could not be parsed.");
            return new StorageReference("");
        }
    }

    public class StorageReference : Java.Lang.Object
    {
        public StorageReference(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public StorageReference Child(string pathString)
        {
            return new StorageReference(Path == "" ? pathString : Path + "/" + pathString);
        }

        /// <summary>Uploads the local file that the URI names.</summary>
        public Android.Gms.Tasks.Task PutFile(Android.Net.Uri uri)
        {
            // The task's result is the reference itself, where Firebase gives an upload snapshot.
            return new Android.Gms.Tasks.Task(Task.Run(() =>
            {
                FirebaseStorage.Instance.Files[Path] = File.ReadAllBytes(uri.Path);
                return (Java.Lang.Object)this;
            }));
        }
    }
}
