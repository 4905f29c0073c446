/*
 * Marks a pool-spawned object with the SimpleObjectPool that created it.
 */
using UnityEngine;

public class PooledObject : MonoBehaviour 
{
	public SimpleObjectPool pool;
}
