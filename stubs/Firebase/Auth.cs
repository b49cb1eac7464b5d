// Stand-in for Firebase Authentication (Firebase.Auth): anonymous sign-in only, as the game uses it.
// The first anonymous sign-in makes a user with a new id and keeps it in Engine.DataFolder/cloud/
// auth.json; the user is signed in on later runs (CurrentUser), and signing in again while one is
// kept gives that same user back. Profile changes (the display name) are kept in the same file.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using LitJson;
using UnityEngine;

namespace Firebase.Auth
{
	public sealed class FirebaseAuth
	{
		static FirebaseAuth s_Default;
		static readonly object s_Lock = new object();

		readonly string m_Folder;
		readonly string m_File;
		FirebaseUser m_User;

		/// <summary>Raised when the signed-in user changes (a new user signed in).</summary>
		public event EventHandler StateChanged;

		FirebaseAuth(string folder)
		{
			m_Folder = folder;
			m_File = CloudFolder.File("auth.json");
			m_User = Load();
		}

		/// <summary>The auth of the app. A new data folder (a test's) gives a fresh instance that
		/// reads that folder's kept user, with no handlers attached.</summary>
		public static FirebaseAuth DefaultInstance
		{
			get
			{
				lock (s_Lock)
				{
					string folder = CloudFolder.Path;
					if (s_Default == null || s_Default.m_Folder != folder) s_Default = new FirebaseAuth(folder);
					return s_Default;
				}
			}
		}

		/// <summary>The signed-in user (kept from an earlier run), or null; the same object each time.</summary>
		public FirebaseUser CurrentUser { get { lock (s_Lock) return m_User; } }

		public Task<FirebaseUser> SignInAnonymouslyAsync()
		{
			FirebaseUser user;
			bool changed = false;
			lock (s_Lock)
			{
				if (m_User == null)
				{
					m_User = new FirebaseUser(this, NewUserId(), "");
					Save();
					changed = true;
					Debug.Log("FirebaseAuth: new anonymous user " + m_User.UserId);
				}
				user = m_User;
			}
			if (changed && StateChanged != null) StateChanged(this, EventArgs.Empty);
			return Task.FromResult(user);
		}

		// An id of 28 letters and digits, as the service's user ids look.
		static string NewUserId()
		{
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			byte[] bytes = new byte[28];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
			StringBuilder sb = new StringBuilder();
			foreach (byte b in bytes) sb.Append(chars[b % chars.Length]);
			return sb.ToString();
		}

		FirebaseUser Load()
		{
			if (!File.Exists(m_File)) return null;
			JsonData d = JsonMapper.ToObject(File.ReadAllText(m_File));
			if (!d.IsObject || !d.ContainsKey("uid")) return null;
			string name = d.ContainsKey("displayName") && d["displayName"] != null ? (string)d["displayName"] : "";
			return new FirebaseUser(this, (string)d["uid"], name);
		}

		internal void Save()
		{
			lock (s_Lock)
			{
				if (m_User == null) { if (File.Exists(m_File)) File.Delete(m_File); return; }
				JsonWriter w = new JsonWriter { PrettyPrint = true };
				w.WriteObjectStart();
				w.WritePropertyName("uid"); w.Write(m_User.UserId);
				w.WritePropertyName("isAnonymous"); w.Write(true);
				w.WritePropertyName("displayName"); w.Write(m_User.DisplayName);
				w.WriteObjectEnd();
				CloudFolder.Write(m_File, w.ToString());
			}
		}
	}

	public sealed class FirebaseUser
	{
		readonly FirebaseAuth m_Auth;
		readonly string m_UserId;
		string m_DisplayName;

		internal FirebaseUser(FirebaseAuth auth, string userId, string displayName)
		{
			m_Auth = auth;
			m_UserId = userId;
			m_DisplayName = displayName ?? "";
		}

		public string UserId { get { return m_UserId; } }
		public string DisplayName { get { return m_DisplayName; } }

		/// <summary>Changes the profile; a field left null stays as it was. Kept with the user.</summary>
		public Task UpdateUserProfileAsync(UserProfile profile)
		{
			if (profile == null) return Task.FromException(new ArgumentNullException("profile"));
			if (profile.DisplayName != null) m_DisplayName = profile.DisplayName;
			m_Auth.Save();
			return Task.FromResult(true);
		}
	}

	public sealed class UserProfile
	{
		public string DisplayName { get; set; }
	}
}
