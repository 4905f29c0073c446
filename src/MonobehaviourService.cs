using System.Collections;
using UnityEngine;

/// <summary>
/// A scene service. By default it registers itself with the CVRServiceLocator once the locator
/// exists; subclasses that override Start do their own registration.
/// </summary>
public abstract class MonobehaviourService : MonoBehaviour
{
    public virtual IEnumerator Start()
    {
        yield return new WaitUntil(() => Services.Singleton<CVRServiceLocator>.Instance != null);
        Services.Singleton<CVRServiceLocator>.Instance.Register(this);
    }
}
