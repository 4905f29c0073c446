using System.Collections;
using UnityEngine;

/// <summary>
/// The hint that shows which controller buttons to use. Show displays the scene's tooltip object
/// for showSeconds, then hides it again.
/// </summary>
public class ShowControllerTooltip : MonoBehaviour
{
    static ShowControllerTooltip instance;

    public GameObject tooltip;
    public float showSeconds = 5f;

    private Coroutine hiding;

    void Awake()
    {
        instance = this;
        if (tooltip != null)
        {
            tooltip.SetActive(false);
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Does nothing in a scene without a tooltip. A second Show restarts the time shown.
    /// </summary>
    public static void Show()
    {
        if (instance != null && instance.tooltip != null)
        {
            instance.ShowTooltip();
        }
    }

    void ShowTooltip()
    {
        if (hiding != null)
        {
            StopCoroutine(hiding);
        }
        tooltip.SetActive(true);
        hiding = StartCoroutine(HideAfter(showSeconds));
    }

    IEnumerator HideAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        tooltip.SetActive(false);
        hiding = null;
    }
}
