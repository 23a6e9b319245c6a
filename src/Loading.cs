/*
 * Keeps one persistent loading overlay whose spinner spins only while the object is active. Awake
 * registers the first instance as Instance and hides it, and callers toggle it with ShowLoading.
 */
using UnityEngine;

public class Loading : MonoBehaviour {
    //Instance
    private static Loading instance;

    public static Loading Instance {
        get {
            return instance;
        }
    }
    //
    public GameObject spinner;    

    void Awake()
    {                   
        //Create instance
        if (instance != null && instance != this)
        { 
            //Duplicated instance
        }
        else
        { 
            instance = this;
            DontDestroyOnLoad(gameObject);
        }    
        // Every copy, including an unregistered duplicate, starts hidden, so the spinner tween
        // first runs when ShowLoading(true) enables it.
        this.gameObject.SetActive(false);
    }
           
    private void OnEnable ()
    {              
        //Do animation
        LeanTween.rotateAround(spinner, new Vector3(0f, 0f, 1f), -360.0f, 1.5f).setLoopClamp();
    }

    private void OnDisable()
    {        
        //End animation        
        LeanTween.cancel (spinner);
    }

    public void ShowLoading(bool isShow) {
        gameObject.SetActive(isShow);
    }


}
