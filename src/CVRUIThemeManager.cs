/*
 * Applies the current theme asset's colors to theme element components, choosing what to set by
 * each element's concrete type. Elements call UpdateMe from their own Start, and RefreshAll
 * repaints all active elements after each scene load or on demand. Alpha comes from a shared table
 * mapping elevation levels to percentages, built in Awake or, in the editor, in OnValidate; it
 * must exist before any UpdateMe call, since every branch looks it up. Changing the theme takes
 * SetTheme followed by RefreshAll.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Services;
using TMPro;
using NaughtyAttributes;
using UnityEngine.SceneManagement;
using UnityEngine.XR.Interaction.Toolkit;

[ExecuteInEditMode]
public class CVRUIThemeManager : Singleton<CVRUIThemeManager>
{
    public CVRUIThemeData themeData;
    /// <summary>
    /// Percent opacity per elevation level, from 0 at LEVEL0 in steps of 10 up to 90 at LEVEL9,
    /// with NONE fully opaque at 100; callers divide by 100 to get an alpha between 0 and 1.
    /// </summary>
    public Dictionary<EelevationLevel, float> elevationOpacityMapping;
    /// <summary>
    /// Lets OnValidate skip rebuilding the table once Awake or an earlier OnValidate has built it.
    /// </summary>
    bool isSetup;
    /// <summary>
    /// Builds a fresh dictionary each time, so a second call does not hit duplicate keys from Add.
    /// </summary>
    void Setup()
    {
        // setup elevation opacity mapping
        elevationOpacityMapping = new Dictionary<EelevationLevel, float>();
        elevationOpacityMapping.Add(EelevationLevel.LEVEL0, 0f);
        elevationOpacityMapping.Add(EelevationLevel.LEVEL1, 10f);
        elevationOpacityMapping.Add(EelevationLevel.LEVEL2, 20f);
        elevationOpacityMapping.Add(EelevationLevel.LEVEL3, 30f);
        elevationOpacityMapping.Add(EelevationLevel.LEVEL4, 40f);
        elevationOpacityMapping.Add(EelevationLevel.LEVEL5, 50f);
        elevationOpacityMapping.Add(EelevationLevel.LEVEL6, 60f);
        elevationOpacityMapping.Add(EelevationLevel.LEVEL7, 70f);
        elevationOpacityMapping.Add(EelevationLevel.LEVEL8, 80f);
        elevationOpacityMapping.Add(EelevationLevel.LEVEL9, 90f);
        elevationOpacityMapping.Add(EelevationLevel.NONE, 100f);
        isSetup = true;
    }

    [Button]
    public void RefreshAll()
    {
        // FindObjectsOfType returns only active objects, so disabled elements keep their old
        // colors until they are refreshed later.
        CVRUIThemeElement[] elements = GameObject.FindObjectsOfType<CVRUIThemeElement>();
        foreach (CVRUIThemeElement element in elements)
        {
            UpdateMe(element);
        }
    }

    /// <summary>
    /// Only swaps the asset; nothing is repainted until RefreshAll runs or elements refresh
    /// themselves.
    /// </summary>
    public void SetTheme(CVRUIThemeData data)
    {
        themeData = data;
    }

    protected override void Awake()
    {
        base.Awake();
        Setup();
        // Each scene load triggers RefreshAll, so elements in the newly loaded scene pick up the
        // current theme.
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    /// <summary>
    /// Each branch tests the element's concrete type and writes colors to components on the same
    /// GameObject; a missing component is skipped, so an element without a matching component
    /// changes nothing.
    /// </summary>
    public void UpdateMe(CVRUIThemeElement element)
    {
        // update default image
        if (element is ThemeColorSetterBG)
        {
            ThemeColorSetterBG colorSetter = (element as ThemeColorSetterBG);
            Color newColor = GetThemeColor(colorSetter.colorType);
            // Example: elevationLevel LEVEL3 maps to 30, giving alpha 0.3 while RGB comes from the
            // chosen theme color; the same color goes to both Image and RawImage if both exist.
            newColor.a = elevationOpacityMapping[colorSetter.elevationLevel]/100f;
            var img = colorSetter.GetComponent<Image>();
            if(img != null)
            {               
                img.color = newColor;
            }

            // raw image
            var rimg = colorSetter.GetComponent<RawImage>();
            if (rimg != null)
            {
                rimg.color = newColor;
            }
        }

        // update text
        if(element is ThemeColorSetterText)
        {
            ThemeColorSetterText colorSetter = (element as ThemeColorSetterText);
            Color newColor = GetThemeColor(colorSetter.colorType);
            newColor.a = elevationOpacityMapping[colorSetter.elevationLevel] / 100f;

            // set new color on text
            var txt = colorSetter.GetComponent<Text>();
            if (txt != null)
            {
                txt.color = newColor;
            }

            // set new color on TMptext
            var tmptxt = colorSetter.GetComponent<TextMeshProUGUI>();
            if(tmptxt != null)
            {
                tmptxt.color = newColor;
            }
        }

        // update button colors
        if(element is ThemeColorSetterButton)
        {
            ThemeColorSetterButton colorSetter = (element as ThemeColorSetterButton);
            Color newColor = GetThemeColor(colorSetter.colorType);

            // get color transition
            Button button = colorSetter.GetComponent<Button>();
            if(button != null)
            {
                // ColorBlock is a struct, so this copy is edited and then assigned back; without
                // that assignment the button would keep its old colors.
                ColorBlock transition = button.colors;
                // normal
                newColor.a = elevationOpacityMapping[EelevationLevel.LEVEL4] / 100f;
                transition.normalColor = newColor;

                // highlighted
                newColor.a = elevationOpacityMapping[EelevationLevel.LEVEL8] / 100f;
                transition.highlightedColor = newColor;

                // pressed
                newColor.a = elevationOpacityMapping[EelevationLevel.LEVEL6] / 100f;
                transition.pressedColor = newColor;

                button.colors = transition;

            }
        }

        // update toggle colors
        if (element is ThemeColorSetterToggle)
        {
            ThemeColorSetterToggle colorSetter = (element as ThemeColorSetterToggle);
            Color newColor = GetThemeColor(colorSetter.colorType);

            // get color transition
            Toggle toggle = colorSetter.GetComponent<Toggle>();
            if (toggle != null)
            {
                // Same fixed alphas as buttons: normal 0.4, highlighted 0.8, pressed 0.6.
                ColorBlock transition = toggle.colors;
                // normal
                newColor.a = elevationOpacityMapping[EelevationLevel.LEVEL4] / 100f;
                transition.normalColor = newColor;

                // highlighted
                newColor.a = elevationOpacityMapping[EelevationLevel.LEVEL8] / 100f;
                transition.highlightedColor = newColor;

                // pressed
                newColor.a = elevationOpacityMapping[EelevationLevel.LEVEL6] / 100f;
                transition.pressedColor = newColor;

                toggle.colors = transition;

                // set this same color on checkmark
                Transform checkmark = toggle.transform.FindChildRecursiveByName("Checkmark");
                if(checkmark != null)
                {
                    checkmark.GetComponent<Image>().color = transition.normalColor;
                }
            }
        }

        // update input field colors
        if (element is ThemeColorSetterInputField)
        {
            ThemeColorSetterInputField colorSetter = (element as ThemeColorSetterInputField);
            Color newColor = GetThemeColor(colorSetter.colorType);
            // Only the text selection highlight is themed, at half opacity from LEVEL5.
            newColor.a = elevationOpacityMapping[EelevationLevel.LEVEL5] / 100f;
            TMP_InputField inputField = colorSetter.GetComponent<TMP_InputField>();
            if(inputField != null)
            {
                // highlight color
                inputField.selectionColor = newColor;
            }
        }

        // update toggle dropdown heading
        if(element is ThemeColorSetterToggleDropDown)
        {
            ThemeColorSetterToggleDropDown colorSetter = (element as ThemeColorSetterToggleDropDown);
            Color newColor = GetThemeColor(colorSetter.colorType);
            // get color transition
            Toggle toggle = colorSetter.GetComponent<Toggle>();
            if (toggle != null)
            {
                ColorBlock transition = toggle.colors;
                // normal
                newColor.a = elevationOpacityMapping[EelevationLevel.LEVEL0] / 100f;
                transition.normalColor = newColor;

                // highlighted
                newColor.a = elevationOpacityMapping[EelevationLevel.LEVEL4] / 100f;
                transition.highlightedColor = newColor;

                // pressed
                newColor.a = elevationOpacityMapping[EelevationLevel.LEVEL5] / 100f;
                transition.pressedColor = newColor;

                toggle.colors = transition;
            }
        }
    }

    /// <summary>
    /// Maps a ColorType to a field of the theme asset, or to fixed white or black, which do not
    /// depend on the theme.
    /// </summary>
    private Color GetThemeColor(ColorType colorType)
    {
        switch (colorType)
        {
            case ColorType.PRIMARY:
                return themeData.primary;
            case ColorType.PRIMARY_VARIENT:
                return themeData.primaryVariant;
            case ColorType.SECONDARY:
                return themeData.secondary;
            case ColorType.SECONDARY_VARIENT:
                return themeData.secondaryVariant;
            case ColorType.BACKGROUND_BASE:
                return themeData.backgroundBase;
            case ColorType.ERROR:
                return themeData.error;
            case ColorType.SUCCESS:
                return themeData.success;
            case ColorType.WHITE:
                return Color.white;
            case ColorType.BLACK:
                return Color.black;
        }

        // Any ColorType not handled above falls back to the primary color.
        return themeData.primary;
    }

    private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        RefreshAll();
    }

    /// <summary>
    /// Runs in the editor when inspector values change, so edit-mode updates have the opacity table
    /// even if Awake has not built it.
    /// </summary>
    public void OnValidate()
    {
        if (!isSetup)
        {
            Setup();
        }
    }

    private ColorBlock SetColorBlockFromTheme(ColorBlock cb)
    {
        return cb;
    }


}
