/*
 * Returns component T of the first descendant with the given name, inactive ones included and go
 * itself excluded, or null when nothing matches.
 */
using UnityEngine;

public static class GameObjectExtension
{
	/// <summary>
	/// 按名字找子孙物体上的组件
	/// </summary>
	public static T FindChild<T>(this GameObject go, string name) where T : Component
	{
		foreach (Transform child in go.GetComponentsInChildren<Transform>(true))
		{
			if (child != go.transform && child.name == name)
			{
				return child.GetComponent<T>();
			}
		}
		return null;
	}
}
