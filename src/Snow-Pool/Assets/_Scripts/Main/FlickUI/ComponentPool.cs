/*
 * Pools Component instances on top of the UniRx ObjectPool, making each new instance by cloning a
 * prefab under a given parent.
 */
using UnityEngine;
using UniRx.Toolkit;

/// <summary>
/// Componentを保持するプール
/// </summary>
public class ComponentPool<T> : ObjectPool<T> where T : Component {

	private readonly T prefab;
	private readonly Transform parentTransform;

	public ComponentPool(Transform parentTransform, T prefab) {
		this.parentTransform = parentTransform;
		this.prefab = prefab;
	}

	/// <summary>
	/// The base pool calls this when it has no spare instance, and each clone is parented under
	/// parentTransform.
	/// </summary>
	protected override T CreateInstance() {
		var obj = Object.Instantiate(prefab);
		obj.transform.SetParent(parentTransform);
		return obj;
	}
}
