using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class BetterToggleGroup : ToggleGroup {

	public delegate void ChangedEventHandler(Toggle newActive);


	public event ChangedEventHandler OnChange;

	// Use this for initialization
	public void Start () {
		// Every direct child needs a Toggle. Turning off is ignored, so each switch reports once.
		foreach (Transform t in this.gameObject.transform) {
			var tog = t.gameObject.GetComponent<Toggle>();
			tog.onValueChanged.AddListener((isSelected) =>
			{
				if (!isSelected)
					return;

					var active = Active();

					DoOnChange(active);
			});
		}
	}

	public Toggle Active()
	{
		// Null when no toggle is on.
		return ActiveToggles().FirstOrDefault();
	}

	/// <summary>
	/// Will notify all listeners that the current Toggle has changed.
	/// </summary>
	protected virtual void DoOnChange(Toggle newactive)
	{
		var del = OnChange;
		if (del != null) del(newactive);
	}
}
