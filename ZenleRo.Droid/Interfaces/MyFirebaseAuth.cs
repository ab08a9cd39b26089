/*
 * Wraps Firebase phone-number sign-in for the shared Forms code. VerifyPhoneNumber stores the
 * caller's callbacks in static fields and then starts verification. Firebase reports back through
 * the nested callback classes, which read those statics because they hold no reference to an
 * instance. When a code is sent, its verification id is stored so that
 * SignInWithPhoneAuthCredential(string) can pair it with the code the user types. That overload
 * only works after OnCodeSent has run.
 */
using Android.App;
using Firebase;
using Firebase.Auth;
using Java.Util.Concurrent;
using System;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(ZenleRo.Droid.Interfaces.MyFirebaseAuth))]

namespace ZenleRo.Droid.Interfaces
{
    public class MyFirebaseAuth : ZenleRo.Forms.IFirebaseAuth
    {
        /// <summary>
        /// Set by OnCodeSent and shared by every instance, so a later verification overwrites it.
        /// </summary>
        static string verificationId;
        static Action onCodeSent = null;
        static Action onVerificationFailedInvalidCredentials = null;
        static Action onVerificationFailedTooManyRequests = null;
        static Action onVerificationFailed = null;
        static Action onSignedIn = null;
        static Action onInvalidCredentials = null;

        public ZenleRo.Forms.User GetCurrentUser()
        {
            // Returns null when nobody is signed in.
            if (FirebaseAuth.Instance.CurrentUser == null)
                return null;

            return new ZenleRo.Forms.User()
            {
                DisplayName = FirebaseAuth.Instance.CurrentUser.DisplayName,
                UID = FirebaseAuth.Instance.CurrentUser.Uid,
                PhoneNumber = FirebaseAuth.Instance.CurrentUser.PhoneNumber
            };
        }

        public void SignOut()
        {
            FirebaseAuth.Instance.SignOut();
        }

        public void VerifyPhoneNumber(string phoneNumber, Action codeSend, Action invalidCredentials, Action tooManyRequests, Action failed, Action signedIn, Action invalidCredentialsCode)
        {
            onCodeSent = codeSend;
            onVerificationFailedInvalidCredentials = invalidCredentials;
            onVerificationFailedTooManyRequests = tooManyRequests;
            onVerificationFailed = failed;
            onSignedIn = signedIn;
            onInvalidCredentials = invalidCredentialsCode;

            // Firebase gets 60 seconds to detect the SMS code, and the flow is bound to
            // MainActivity.mainActivity. The callbacks are stored before this call because results
            // can arrive as soon as it runs.
            PhoneAuthProvider.Instance.VerifyPhoneNumber(phoneNumber, 60, TimeUnit.Seconds, MainActivity.mainActivity, new OnVerificationStateChangedCallbacks());
        }

        public void SignInWithPhoneAuthCredential(string code)
        {
            SignInWithPhoneAuthCredential(new PhoneAuthCredential(verificationId, code));
        }

        public void SignInWithPhoneAuthCredential(PhoneAuthCredential phoneAuthCredential)
        {
            // Completion goes to OnCompleteListener, which fires onSignedIn or
            // onInvalidCredentials.
            FirebaseAuth.Instance.SignInWithCredential(phoneAuthCredential).AddOnCompleteListener(new OnCompleteListener());
        }

        public void UploadProfilePicture()
        {
            MainActivity.mainActivity.ChangeProfilePicture();
        }

        public string GetIdToken()
        {
            // Blocks the caller until the token arrives and needs a signed-in user. Passing true
            // forces a fresh token from the server instead of a cached one.
            return Task.Run(async () =>
            {
                return (await FirebaseAuth.Instance.CurrentUser.GetIdTokenAsync(true)).Token;
            }).Result;
        }

        class OnVerificationStateChangedCallbacks : PhoneAuthProvider.OnVerificationStateChangedCallbacks
        {
            public override void OnVerificationCompleted(PhoneAuthCredential credential)
            {
                // When verification completes automatically, sign-in happens directly without the
                // user typing a code.
                new MyFirebaseAuth().SignInWithPhoneAuthCredential(credential);
            }

            public override void OnVerificationFailed(FirebaseException exception)
            {
                // The exception type picks which stored callback runs; any type other than these
                // two goes to onVerificationFailed.
                if (exception is FirebaseAuthInvalidCredentialsException)
                {
                    onVerificationFailedInvalidCredentials();
                }
                else if (exception is FirebaseTooManyRequestsException)
                {
                    onVerificationFailedTooManyRequests();
                }
                else
                {
                    onVerificationFailed();
                }
            }

            public override void OnCodeSent(string verificationId, PhoneAuthProvider.ForceResendingToken forceResendingToken)
            {
                MyFirebaseAuth.verificationId = verificationId;
                onCodeSent();
            }
        }

        class OnCompleteListener : Java.Lang.Object, Android.Gms.Tasks.IOnCompleteListener
        {
            public void OnComplete(Android.Gms.Tasks.Task task)
            {
                if (task.IsSuccessful)
                {
                    onSignedIn();
                }
                else
                {
                    // A failure of any other type invokes no callback.
                    if (task.Exception is FirebaseAuthInvalidCredentialsException)
                    {
                        onInvalidCredentials();
                    }
                }
            }
        }
    }
}
