// Stand-in for the UI add-on's widgets, buttons, grid, panels and camera (UILabel, UISprite,
// UIButton, UIButtonScale, UIToggle, UIGrid, UIPanel, SpringPanel, UICamera, UIRoot, NGUITools).
// Nothing is drawn; widgets keep what the game sets, buttons run their delegates on OnClick,
// toggles flip their value on OnClick and then run their onChange delegates.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName = "";

	/// <summary>Asks for a redraw; there is nothing to redraw here.</summary>
	public void MarkAsChanged() { }
}

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public Color defaultColor = Color.white;

	/// <summary>The click message: runs the delegates while the button is enabled.</summary>
	void OnClick()
	{
		if (enabled)
			EventDelegate.Execute(onClick);
	}
}

public class UIButtonScale : MonoBehaviour { }

public class UIToggle : MonoBehaviour
{
	public bool value;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary>The click message: flips the value and runs the delegates while the toggle is enabled.</summary>
	void OnClick()
	{
		if (enabled)
		{
			value = !value;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UIRoot : MonoBehaviour { }

public class UIPanel : MonoBehaviour
{
	public int depth;
}

/// <summary>Lays its children out in a row of cellWidth steps.</summary>
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;

	public void AddChild(Transform trans)
	{
		trans.parent = transform;
		List<Transform> children = GetChildList();
		for (int i = 0; i < children.Count; i++)
			children[i].localPosition = new Vector3(i * cellWidth, 0f, 0f);
	}

	public List<Transform> GetChildList()
	{
		List<Transform> children = new List<Transform>();
		foreach (Transform child in transform)
			children.Add(child);
		return children;
	}
}

/// <summary>While enabled, moves its object's local position to the target, then turns itself off.</summary>
public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	void Update()
	{
		Vector3 position = transform.localPosition;
		position = Vector3.Lerp(position, target, strength * Time.deltaTime);
		if ((position - target).magnitude < 0.01f)
		{
			position = target;
			enabled = false;
		}
		transform.localPosition = position;
	}
}

/// <summary>The pointer's state, as the host sets it.</summary>
public class UICamera : MonoBehaviour
{
	public static bool isOverUI;
	public static GameObject hoveredObject;

	static UICamera()
	{
		Engine.Resetting += () => { isOverUI = false; hoveredObject = null; };
	}
}

public static class NGUITools
{
	/// <summary>The first enabled camera that shows the layer.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		foreach (Camera camera in Object.FindObjectsOfType<Camera>())
			if (camera.enabled && (camera.cullingMask & (1 << layer)) != 0)
				return camera;
		return null;
	}
}
