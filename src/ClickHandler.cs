/*
 * Toggles a graph between its normal parent and a full-screen parent when the graph is
 * double-clicked. Entering full screen subscribes to the back-press callback on
 * SunEnergyHandler.Instance, reparents the graph and forces landscape, and leaving reverses each
 * step. The current state is mirrored onto SunEnergyHandler.Instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickHandler : MonoBehaviour, IPointerDownHandler {
    public GameObject graph;
    public Transform oldParent;
    public Transform newParent;
    public GameObject graphChild;
    public GameObject oriLegend;
    public GameObject subLegend;
    private float lastClick;
    private Vector2 oldSize;
    private bool isFullScreen;
    // Start is called before the first frame update
    void Start() {
        isFullScreen = false;
        oldSize = graph.GetComponent<RectTransform>().sizeDelta;
        lastClick = 0f;
    }

    // Update is called once per frame
    void Update() {

    }

    public void OnPointerDown(PointerEventData eventData) {
        // Two presses under 0.3 seconds apart count as a double click, so presses at 5.0 and 5.2
        // seconds (gap 0.2) toggle the view.
        if (Time.time - lastClick < 0.3) {
            Debug.Log("Double click");
            GoToFullScreen();
            // Resetting to zero makes a third quick press start a new pair instead of toggling
            // again.
            lastClick = 0f;
        } else {
            lastClick = Time.time;
        }

    }

    private void GoToFullScreen() { 
        isFullScreen = !isFullScreen;
        if (isFullScreen) {
            SunEnergyHandler.Instance.OnBackPressedCallback += OnBackPressedCallback;
            // Passing false keeps the graph's local layout relative to the new parent.
            graph.transform.SetParent(newParent, false);
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        } else {
            SunEnergyHandler.Instance.OnBackPressedCallback -= OnBackPressedCallback;
            Debug.Log(Screen.height + " " + Screen.width);
            graph.transform.SetParent(oldParent, false);
            Screen.orientation = ScreenOrientation.Portrait;
        }
        SunEnergyHandler.Instance.isFullScreen = isFullScreen;
        
    }

    /// <summary>
    /// A back press only exits full screen and never enters it.
    /// </summary>
    private void OnBackPressedCallback() {
        if (isFullScreen) {
            GoToFullScreen();
        }
    }
}
