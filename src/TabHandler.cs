/*
 * Links tab toggles to the HorizontalScrollSnap pages. A toggle turning on moves the snap to its
 * page, and each page change, whether from a toggle or a swipe, is passed to
 * SunEnergyHandler.ChangeTab and schedules the transition speed back to 200.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class TabHandler : MonoBehaviour {
    public HorizontalScrollSnap tab;
    public SunEnergyHandler sunEnergy;

    private int selectedScreen;

    void OnEnable() {
        tab.OnSelectionPageChangedEvent.AddListener(OnSelectionPageChangedEvent);
    }

    void OnDisable() {
        // RemoveAllListeners clears every listener on the event, not only the one added in
        // OnEnable.
        tab.OnSelectionPageChangedEvent.RemoveAllListeners();
    }

    public void OnTabChange(Toggle toggle) {
        if (toggle.isOn) {
            // Toggle names are 1-based; a toggle named "2" goes to page 1.
            selectedScreen = int.Parse(toggle.name) - 1;
            tab.GoToScreen(selectedScreen);
        }
    }

    private void OnSelectionPageChangedEvent(int page) {
        print(page);
        sunEnergy.ChangeTab(page);

        CancelInvoke("ResetSpeed");
        Invoke("ResetSpeed", 0.5f);
    }

    private void ResetSpeed()
    {
        tab.transitionSpeed = 200f;
    }
}
