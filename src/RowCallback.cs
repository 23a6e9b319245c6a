/*
 * Fills one label/value row of a table, lets callers recolor only the value text, and can fix the
 * row at 150 units tall and preferred width.
 */
using UnityEngine;
using UnityEngine.UI;

public class RowCallback : MonoBehaviour
{
    public Text rowName;
    public Text rowValue;

    public void SetRow (string name, string value)
    {
        rowName.text = name;
        rowValue.text = value;
    }

    public void SetColor (Color color)
    {        
        rowValue.color = color;
    }

    public void SetSize ()
    {
        RectTransform parent = GetComponent<RectTransform>();
        parent.sizeDelta = new Vector2(parent.sizeDelta.x, 150f);
        GetComponent<LayoutElement>().preferredWidth = 150f;
    }

}
