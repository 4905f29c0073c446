/*
 * Switches a header between its main and search layouts by toggling three panels. Show and Hide
 * are exact inverses, while ShowResults keeps the search header but hides the search-hide panel.
 */
using UnityEngine;

public class SearchHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject mainHeaderPanel;
    [SerializeField]
    private GameObject searchHeaderPanel;
    [SerializeField]
    private GameObject searchHidePanel;

    public void Start()
    {
    }

    public void Show()
    {
        searchHeaderPanel.SetActive(true);
        searchHidePanel.SetActive(true);
        mainHeaderPanel.SetActive(false);
    }

    public void Hide()
    {
        searchHeaderPanel.SetActive(false);
        searchHidePanel.SetActive(false);
        mainHeaderPanel.SetActive(true);
    }

    public void ShowResults()
    {
        searchHidePanel.SetActive(false);
        mainHeaderPanel.SetActive(false);
        searchHeaderPanel.SetActive(true);
    }
}
