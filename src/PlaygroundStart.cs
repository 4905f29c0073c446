using UnityEngine;
using TalnoFen;

public class PlaygroundStart : MonoBehaviour {

    // Use this for initialization
	void Start () {
        //Iris stuff
        Iris.LoadJSON("C:\\Users\\Sample User\\Downloads\\Questions_Set_html5\\scenario.json", "asdf");
        // The scene must be current before object "4" is looked up by id.
        Iris.setCurrSceneById("1");

        GameObject.Find("Image").GetComponent<ImagePrefab>().Init("4", () => {});
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
