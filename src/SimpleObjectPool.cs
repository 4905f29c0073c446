/*
 * Reuses instances of one prefab: GetObject pops an inactive instance or instantiates and marks a
 * new one, and ReturnObject parks it deactivated under the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class SimpleObjectPool : MonoBehaviour
{
	public GameObject prefab;
	private Stack<GameObject> inactiveInstances = new Stack<GameObject>();

	public GameObject GetObject()
	{
		GameObject spawnedGameObject;

		if (inactiveInstances.Count > 0)
		{
			spawnedGameObject = inactiveInstances.Pop();
		}
		else
		{
			spawnedGameObject = GameObject.Instantiate(prefab);
			// The marker lets ReturnObject recognise instances this pool made.
			PooledObject pooledObject = spawnedGameObject.AddComponent<PooledObject>();
			pooledObject.pool = this;
		}

		spawnedGameObject.transform.SetParent(null);
		spawnedGameObject.SetActive(true);

		return spawnedGameObject;
	}

	public void ReturnObject(GameObject toReturn)
	{
		PooledObject pooledObject = toReturn.GetComponent<PooledObject>();

		// Objects without a PooledObject, or marked with another pool, are destroyed instead of
		// stored.
		if (pooledObject != null && pooledObject.pool == this)
		{
			toReturn.transform.SetParent(transform);
			toReturn.SetActive(false);

			inactiveInstances.Push(toReturn);

			return;
		}

		Debug.LogWarning(toReturn.name + " was returned to a pool it wasn't spawned from! Destroying.");
		Destroy(toReturn);
	}
}
