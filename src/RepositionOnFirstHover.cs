using UnityEngine;

public class RepositionOnFirstHover : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        gameObject.GetComponent<MeshRenderer>().sortingLayerName = "Cursor";
    }

    // Update is called once per frame
    void Update()
    {
        // If the parent is more than 3 units from its origin, this object snaps back to the
        // parent's origin.
        if( Vector3.Distance(transform.parent.transform.localPosition, new Vector3(0,0,0) ) > 3)
        {
            transform.localPosition = new Vector3(0, 0, 0);
        }
    }
}
