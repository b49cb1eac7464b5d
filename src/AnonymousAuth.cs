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
	volatile bool isSignInEnd;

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
		// set for every outcome, last, so a poller that sees it also sees isSignIn and user;
		// isSignIn only on success.
		auth.SignInAnonymouslyAsync().ContinueWith(authTask =>
		{

			if (!authTask.IsCanceled && !authTask.IsFaulted && authTask.IsCompleted)
			{
				user = authTask.Result;
				isSignIn = true;
			}
			isSignInEnd = true;

		});
	}

	void Start()
	{
		isSignIn = false;
		isSignInEnd = false;
	}

}
