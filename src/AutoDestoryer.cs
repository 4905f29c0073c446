/*
 * Destroys its GameObject once delay seconds have passed after Start.
 */
using System.Collections;
using UnityEngine;

public class AutoDestoryer : MonoBehaviour
{
    public float delay = 2;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(delay);
        Destroy(gameObject);
    }

    private void Update()
    {
    }
}
