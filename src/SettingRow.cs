using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Each settings row shows a command's name and a colour chosen by its index.
/// </summary>
public class SettingRow : MonoBehaviour {

    public Button button;

    void ScrollCellIndex(int idx) {
        button.GetComponentInChildren<Text> ().text = SettingCommand.settingCommands.ElementAt (idx).commandName.Replace ("_", " ");
		// An index equal to the number of commands gives progress 1, which wraps to the same red as
		// index 0. Higher indices clamp there too.
		button.image.color = Rainbow (idx / (float)SettingCommand.settingCommands.Count);
    }

	public static Color Rainbow (float progress) {
		progress = Mathf.Clamp01 (progress);
		float r = 0.0f;
		float g = 0.0f;
		float b = 0.0f;
		// Hue is split into six segments. For example, progress 0.5 gives i 3 and f 0, which is
		// cyan (0,1,1).
		int i = (int)(progress * 6);
		float f = progress * 6 - i;
		float q = 1 - f;
		switch (i % 6) {
			case 0:
				r = 1;
				g = f;
				b = 0;
				break;
			case 1:
				r = q;
				g = 1;
				b = 0;
				break;
			case 2:
				r = 0;
				g = 1;
				b = f;
				break;
			case 3:
				r = 0;
				g = q;
				b = 1;
				break;
			case 4:
				r = f;
				g = 0;
				b = 1;
				break;
			case 5:
				r = 1;
				g = 0;
				b = q;
				break;
		}
		return new Color(r, g, b);
	}

}
