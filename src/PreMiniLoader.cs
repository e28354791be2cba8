/*
 * Keeps a mini-loading overlay alive across scenes. The first access to Inst reuses an object
 * named "@PreMiniLoader" or instantiates the loading/pref_miniLoading prefab from the asset
 * bundle. Show and Hide toggle its first child.
 */
using UnityEngine;
using Game;
public class PreMiniLoader : MonoBehaviour {
    private static PreMiniLoader _inst;
    public static PreMiniLoader Inst
    {
        get
        {
            if (null == _inst)
            {
                string objectName = "@" + typeof(PreMiniLoader);
                GameObject go = GameObject.Find(objectName);
                if (go == null)
                {
                    go = GameObject.Instantiate(AssetBundleManager.instance.loadFromFile<GameObject>("loading/pref_miniLoading"));
                }
                _inst = go.AddComponent<PreMiniLoader>();
                _inst.gameObject.name = "@" + typeof(PreMiniLoader);
                _inst.gameObject.transform.position = new Vector3(5.0f, 10.0f, 0.0f);
                DontDestroyOnLoad(_inst.gameObject);
            }
            return _inst;
        }
    }

    GameObject _objLoading;

    void Awake()
    {
        if(null == _objLoading)
        {
            // The first child is taken as the loading visual, so the prefab needs at least one
            // child before Show or Hide can work.
            _objLoading = transform.GetChild(0).gameObject;
        }
    }

    public void Show()
    {
        _objLoading.SetActive(true);
    }
    public void Hide()
    {
        _objLoading.SetActive(false);
    }
}
