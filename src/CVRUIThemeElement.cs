/*
 * Base component that asks the theme manager singleton to recolor it on Start or from an inspector
 * button; the color element adds a color choice.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Services;
using NaughtyAttributes;

public class CVRUIThemeElement : MonoBehaviour
{   
    public virtual void Start()
    {
        Refresh();
    }

    [Button]
    public virtual void Refresh()
    {
        Singleton<CVRUIThemeManager>.Instance.UpdateMe(this);
    }
}

public class CVRUIColorElement : CVRUIThemeElement
{   
    public ColorType colorType;
}
