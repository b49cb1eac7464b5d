using Firebase.Auth;
using UnityEngine;

/// <summary>
/// Signs in anonymously. The result arrives on a task continuation and is exposed through flags
/// that AuthMng polls.
/// </summary>
public class AnonymousAuth : MonoBehaviour
{


	FirebaseAuth auth;
	FirebaseUser user;

	int state;
	bool isSignIn;
	bool isSignInEnd;

	public FirebaseUser GetSignInUser()
	{

		return user;
	}

	public bool IsSignInEnd()
	{
		return isSignInEnd;
	}

	public bool IsSignIn()
	{

		return isSignIn;
	}


	public void SignIn()
	{

		auth = FirebaseAuth.DefaultInstance;
		isSignIn = false;
		isSignInEnd = false;

		// The continuation may run off the Unity main thread; it only sets fields. isSignInEnd is
		// set for every outcome, isSignIn only on success.
		auth.SignInAnonymouslyAsync().ContinueWith(authTask =>
		{

			isSignInEnd = true;
			if (authTask.IsCanceled)
			{
				return;
			}

			if (authTask.IsFaulted)
			{
				return;
			}

			if (authTask.IsCompleted)
			{
				user = authTask.Result;
				isSignIn = true;
			}

		});
	}

	void Start()
	{
		isSignIn = false;
		isSignInEnd = false;
	}

}
