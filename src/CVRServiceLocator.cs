using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of the running services, one per service type. A later registration of the same type
/// replaces the earlier one.
/// </summary>
public class CVRServiceLocator : Services.Singleton<CVRServiceLocator>
{
    private readonly Dictionary<Type, MonobehaviourService> services = new Dictionary<Type, MonobehaviourService>();

    public void Register(MonobehaviourService service)
    {
        services[service.GetType()] = service;
        Debug.Log("Service registered: " + service.GetType().Name);
    }
}
