// Stand-in for the phone plug-in's singletons and small services (SA_Singleton, ImmersiveMode,
// SPFacebook, AndroidDialog): one kept object for each service; dialogs wait for the host's answer.
using System;
using UnityEngine;

public class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour, new()
{
	static T s_instance;

	/// <summary>The service's one object, named after it and kept over scene loads.</summary>
	public static T instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject(typeof(T).Name);
				s_instance = go.AddComponent<T>();
				DontDestroyOnLoad(go);
			}
			return s_instance;
		}
	}

	public static T Instance { get { return instance; } }
}

public class ImmersiveMode : SA_Singleton<ImmersiveMode>
{
	/// <summary>Whether the game asked to hide the system bars.</summary>
	public bool immersive;

	public void EnableImmersiveMode() { immersive = true; }
}

/// <summary>The social service; nobody is ever logged in here.</summary>
public class SPFacebook : SA_Singleton<SPFacebook>
{
	public bool IsLoggedIn { get { return false; } }
}

public class AndroidDialog : MonoBehaviour
{
	public string title;
	public string message;
	public string yes;
	public string no;

	public event Action<AndroidDialogResult> ActionComplete;

	public static AndroidDialog Create(string title, string message, string yes, string no)
	{
		AndroidDialog dialog = new GameObject("AndroidDialog").AddComponent<AndroidDialog>();
		dialog.title = title;
		dialog.message = message;
		dialog.yes = yes;
		dialog.no = no;
		return dialog;
	}

	/// <summary>Host: the player's answer.</summary>
	public void Answer(AndroidDialogResult result)
	{
		if (ActionComplete != null)
			ActionComplete(result);
	}
}
