using System;

namespace ZenleRo.Forms
{
	/// <summary>
	/// Platform hook for the phone number sign-in and the profile picture.
	/// </summary>
	public interface IFirebaseAuth
	{
		User GetCurrentUser();
		void SignOut();
		void VerifyPhoneNumber(string phoneNumber, Action codeSend, Action invalidCredentials, Action tooManyRequests, Action failed, Action signedIn, Action invalidCredentialsCode);
		void SignInWithPhoneAuthCredential(string code);
		void UploadProfilePicture();
		string GetIdToken();
	}
}
