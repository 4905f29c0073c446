using UnityEngine;

public class ScaleMultiplier : MonoBehaviour
{
    public float multiplier = 1f;
    // Start is called before the first frame update
    void Start()
    {
        // Applied once at start. Scale is multiplied, so 2 doubles it.
        transform.localScale *= multiplier;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
