using UnityEngine;

/// <summary>
/// Marks the colour tween of a level select menu, which BuildLevelSelectMenu looks up.
/// </summary>
public class LevelSelectColorTween : MonoBehaviour
{
}
