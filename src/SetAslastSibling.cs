using UnityEngine;

public class SetAslastSibling : MonoBehaviour {
    // Start is called before the first frame update
    void Start() {
        // In a UI canvas the last sibling draws above its siblings.
        transform.SetAsLastSibling();
    }
}
