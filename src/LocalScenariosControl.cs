/*
 * Keeps a single instance alive across scene loads and holds the scroll data that is loaded, saved
 * or deleted under one storage key. Awake and Start both call Init: the first instance becomes
 * control, and any later copy destroys its own GameObject.
 */
using UnityEngine;
using Services;
using Models;

public class LocalScenariosControl : MonoBehaviour
{
    private const string SCROLLDATA = "scrollData";

    public static LocalScenariosControl control;

    public ScrollData scrollData;

    private void Awake()
    {
        Init();
    }

    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    void Init()
    {
        if (control == null)
        {
            DontDestroyOnLoad(this.gameObject);
            control = this;
        }
        else if (control != this)
        {
            Destroy(this.gameObject);
        }
    }

    public void Load()
    {
        Debug.Log("Loading ....");
        StorageHandler storage = new StorageHandler();
        // The cast throws InvalidCastException if the stored object is not ScrollData; a null
        // result stays null.
        this.scrollData = (ScrollData)storage.LoadData(SCROLLDATA);
    }

    public void Save()
    {
        StorageHandler storage = new StorageHandler();
        storage.SaveData(this.scrollData, SCROLLDATA);
    }

    public void Delete()
    {
        StorageHandler storage = new StorageHandler();
        storage.DeleteData(SCROLLDATA);
        this.scrollData = null;
    }
}
