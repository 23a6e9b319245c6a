/*
 * A single persistent modal dialog that other code reaches through Dialog.Instance to show a
 * notification, a confirmation or an error. Each Show method activates dialogContent, chooses
 * between the two-button group and the single button, and sets the title and message. Enabling
 * scales the first child up from zero over 0.2 seconds and wires the single and cancel buttons to
 * hide the content after a 0.2 second delay. Disabling clears every button listener, so the
 * listeners do not pile up across repeated enables.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Dialog : MonoBehaviour {

    // Dialog event handler.
    public delegate void DialogEventHandler();

    // Dialog callback.
    public event DialogEventHandler DialogCallback;

    private static Dialog instance;

	// Title. Message.
	public Text title, message;

    // Button group.
    public GameObject buttonGroup;

    // Button.
    public Button singleButton, confirmButton, cancelButton;

    public GameObject dialogContent;

    // Get instance.
    public static Dialog Instance {
        get {
            return instance;
        }
    }

    private void Awake() {
        // The first instance is kept and survives scene loads, and any later copy destroys its own
        // GameObject.
        if (instance != null && instance != this) {
            Destroy(this.gameObject);
        } else {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }

    private void OnEnable(){
        this.gameObject.transform.GetChild(0).localScale = Vector3.zero;
        LeanTween.scale(this.gameObject.transform.GetChild(0).gameObject, Vector3.one, 0.2f);
        singleButton.onClick.AddListener(() => {
            // The name string must match HideDialog exactly, and the delay lets the click finish
            // before the content is hidden.
            Invoke("HideDialog", 0.2f);
        });
        cancelButton.onClick.AddListener(() => {
            Invoke("HideDialog", 0.2f);
        });
    }

    private void OnDisable() {
        singleButton.onClick.RemoveAllListeners();
        cancelButton.onClick.RemoveAllListeners();
        confirmButton.onClick.RemoveAllListeners();
    }

    public void HideDialog() {
        // Only dialogContent is deactivated, so the singleton object and its listeners stay in
        // place for the next Show call.
        dialogContent.SetActive(false);
    }

    public void ShowNotificationDialog(string title, string message) {
        dialogContent.SetActive(true);
        buttonGroup.SetActive(false);
        this.singleButton.gameObject.SetActive(true);
        this.title.text = title;
        this.message.text = message;
    }

    public void ShowConfirmDialog(string title, string message, UnityAction action) {
        dialogContent.SetActive(true);
        buttonGroup.SetActive(true);
        this.singleButton.gameObject.SetActive(false);
        this.title.text = title;
        this.message.text = message;
        // The confirm button gets no hide listener here, so only the cancel button closes this
        // dialog unless the given action hides it.
        confirmButton.onClick.RemoveAllListeners();
        confirmButton.onClick.AddListener(action);
    }

    public void ShowErrorDialog(string title, string message, UnityAction action) {
        dialogContent.SetActive(true);
        buttonGroup.SetActive(false);
        this.singleButton.gameObject.SetActive(true);
        // Clearing the listeners also removes the hide listener added in OnEnable, so the single
        // button then runs only the given action.
        singleButton.onClick.RemoveAllListeners();
        singleButton.onClick.AddListener(action);
        this.title.text = title;
        this.message.text = message;
    }
}
