/*
 * Keeps one persistent auth manager and exposes its user and sign-in status through static
 * methods, which return defaults when no instance exists. AnonymousAuthSignIn-style flow:
 * AnonymousSignIn starts sign-in on the sibling AnonymousAuth component and sets state 1, and
 * Update then polls that component every frame and copies its result once it reports the end.
 * Start subscribes to the auth state-change event and calls the handler once at once, so user
 * matches the current Firebase user before any event arrives.
 */
using UnityEngine;
using Firebase.Auth;

public class AuthMng : MonoBehaviour
{

	public static AuthMng instance = null;


	FirebaseAuth auth;
	FirebaseUser user;

	AnonymousAuth anonymous;

	int state;
	bool isSignIn;
	bool isSignInEnd;


	// user情報を取得する
	public static FirebaseUser GetUserInfo()
	{

		if (instance != null)
		{

			return instance.user;
		}

		return null;

	}


	// nameを変更して保存する
	public static void ChangeProfile(string name)
	{

		if (instance != null)
		{

			instance.changeProfile(name);
		}
	}


	public static void AnonymousSignIn()
	{

		if (instance != null)
		{

			instance.anonymous.SignIn();
			instance.state = 1;
			instance.isSignInEnd = false;
			instance.isSignIn = false;
		}

	}

	/// <summary>
	/// With no instance this returns true, so a caller waiting for the end does not wait forever.
	/// </summary>
	public static bool IsSignInEnd()
	{

		if (instance != null)
		{
			return instance.isSignInEnd;
		}

		return true;
	}

	public static bool IsSignIn()
	{

		if (instance != null)
		{

			return instance.isSignIn;
		}

		return false;
	}


	// instance化 & DontDestroyOnLoadする
	void Awake()
	{
		if (null == instance)
		{
			instance = this.GetComponent<AuthMng>();
			DontDestroyOnLoad(this.gameObject);
		}
		else
		{
			// シーンに二つ目単品で存在している場合は破棄する(Hierarchy　上に複数個配置している場合の対策)
			Destroy(this.gameObject);
		}
	}


	void Start()
	{

		state = 0;

		auth = FirebaseAuth.DefaultInstance;
		auth.StateChanged += AuthStateChanged;
		AuthStateChanged(this, null);

		// AnonymousAuth must sit on the same GameObject; AnonymousSignIn and Update dereference
		// it.
		anonymous = GetComponent<AnonymousAuth>();

	}


	void Update()
	{

		switch (state)
		{

			case 0:

				break;


			// Waits until anonymous sign-in ends. A cancelled or failed sign-in also ends it, with
			// IsSignIn false.
			case 1:

				if (anonymous.IsSignInEnd())
				{

					isSignIn = anonymous.IsSignIn();
					if (isSignIn)
					{
						user = anonymous.GetSignInUser();
					}
					isSignInEnd = true;
					state = 0;
				}
				break;
		}
	}

	void AuthStateChanged(object sender, System.EventArgs eventArgs)
	{

		if (auth.CurrentUser != user)
		{
			// Reached only when the two users differ, so this is true exactly when a non-null user
			// replaced the stored one.
			bool signedIn = user != auth.CurrentUser && auth.CurrentUser != null;
			if (!signedIn && user != null)
			{
				Debug.Log("Signed out " + user.UserId);
			}
			user = auth.CurrentUser;
			if (signedIn)
			{
				Debug.Log("Signed in " + user.UserId);
			}
		}
	}

	private void changeProfile(string name)
	{

		if (user == null) return;


		if (user.DisplayName == name)
		{

			return;

		}


		UserProfile profile = new UserProfile
		{
			DisplayName = name,
		};

		user.UpdateUserProfileAsync(profile);

	}
}
