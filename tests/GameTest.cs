using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one world per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh engine, fresh game statics and the English texts.</summary>
public abstract class GameTest
{
	protected GameTest()
	{
		Engine.Reset();
		typeof(BillingManager).GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		BillingManager.simulatedIAP_Complete = BillingManager.simulatedIAP_World_2 = false;
		BillingManager.simulatedIAP_World_3 = BillingManager.simulatedIAP_World_4 = false;
		BillingManager.simulatedShare2 = BillingManager.simulatedShare3 = BillingManager.simulatedShare4 = false;
		StartMenu.audioControllerObject = null;
		GoogleCloud.cloudSavePermission = false;
		LevelManagement.levelToLoad = 0;
		LevelManagement.m_currentLevel = 0;
		LevelManagement.IgnoreStartCutscene = false;
		BuyLevelPack.menuToLoad = "StartMenu";
		StageList.DetermineWorldLevelCount();
		Localization.LoadCSV((TextAsset)Resources.Load("Localization", typeof(TextAsset)), false);
		Localization.language = "English";
	}

	protected static GameObject Make(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent)
			go.transform.parent = parent.transform;
		return go;
	}

	protected static T Make<T>(string name, GameObject parent = null) where T : Component, new()
	{
		return Make(name, parent).AddComponent<T>();
	}

	protected static GameObject At(GameObject go, float x, float y)
	{
		go.transform.position = new Vector3(x, y, 0);
		return go;
	}

	/// <summary>An object with a legacy Animation of the given clips, each lasting the given time.</summary>
	protected static Animation Animated(string name, GameObject parent, float length, params string[] clips)
	{
		Animation animation = Make<Animation>(name, parent);
		foreach (string clip in clips)
			animation.AddClip(clip, length);
		return animation;
	}

	/// <summary>The clouds a menu fades with.</summary>
	protected static Animation Clouds(GameObject parent = null)
	{
		return Animated("CloudBlende", parent, 0.5f, "MoveIn", "MoveOut");
	}

	/// <summary>A UI button: sprite, button and collider.</summary>
	protected static GameObject Button(string name, GameObject parent = null)
	{
		GameObject go = Make(name, parent);
		go.AddComponent<UISprite>();
		go.AddComponent<UIButton>();
		go.AddComponent<BoxCollider>();
		return go;
	}

	/// <summary>A UI toggle with a collider whose change runs the target's method.</summary>
	protected static UIToggle Toggle(string name, MonoBehaviour target, string method, GameObject parent = null)
	{
		UIToggle toggle = Make<UIToggle>(name, parent);
		toggle.gameObject.AddComponent<BoxCollider>();
		toggle.onChange.Add(new EventDelegate(target, method));
		return toggle;
	}

	/// <summary>What the UI camera does on a tap: the click reaches a button whose collider is on.</summary>
	protected static void Tap(GameObject button)
	{
		if (button.collider.enabled)
			button.SendMessage("OnClick");
	}

	protected static bool Wait(Func<bool> done, int frames = 600)
	{
		return Engine.RunUntil(done, frames);
	}

	/// <summary>Runs frames until the game asks for a scene; gives its name.</summary>
	protected static string NextScene(int frames = 120)
	{
		Engine.RunUntil(() => Engine.LoadedScene != null, frames);
		return Engine.LoadedScene;
	}
}
