using UnityEngine;

/// <summary>
/// The loading spinner of the current scene. The scene's one instance registers itself on Awake;
/// ShowLoading shows or hides its indicator object. The indicator keeps the state it has in the
/// scene until the first call.
/// </summary>
public class AnimateLoadingIndicator : MonoBehaviour
{
    static AnimateLoadingIndicator instance;

    public GameObject loadingIndicator;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Does nothing in a scene without an indicator.
    /// </summary>
    public static void ShowLoading(bool show)
    {
        if (instance != null && instance.loadingIndicator != null)
        {
            instance.loadingIndicator.SetActive(show);
        }
    }
}
