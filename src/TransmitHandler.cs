/*
 * Lazily creates a single TransmitHandler on a new GameObject named "TransmitHandler".
 */
using UnityEngine;

public class TransmitHandler : MonoBehaviour {
    private static TransmitHandler instance;

    public static TransmitHandler Instance() {
        // Unity's null check is also true for a destroyed component, so a new object is made after
        // the old one is gone.
        if (instance == null) {
            instance = new GameObject("TransmitHandler").AddComponent<TransmitHandler>();
        }
        return instance;
    }
}
