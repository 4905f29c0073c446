using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Holds the UI references for one scenario entry in a list; it has no behaviour of its own.
/// </summary>
public class ScenarioTile : MonoBehaviour
{
    public Button button;
    public Image thumbnail;
    public TextMeshProUGUI company;
    public TextMeshProUGUI title;
    public TextMeshProUGUI description;
    public TextMeshProUGUI views;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
