using UnityEngine;

public class VRRemove : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // The object is kept on every platform except the Windows editor.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            Destroy(gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
