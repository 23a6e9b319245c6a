/*
 * Provides a lazily created singleton by building a new GameObject carrying this component on
 * first access.
 */
using UnityEngine;

public class ReceiveHandler : MonoBehaviour {
    //Instance
    private static ReceiveHandler instance;

    public static ReceiveHandler Instance() {
        if (instance == null) {
            instance = new GameObject("ReceiveHandler").AddComponent<ReceiveHandler>();
        }
        return instance;
    }				    	
}
