using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The picker's scrolling list: one row per option, scrolled so that the selected row sits in
/// the middle.
/// </summary>
public class PickerScrollViewController : MonoBehaviour
{
    [SerializeField]
    private RectTransform Content;
    [SerializeField]
    private Text ItemPrefab;

    public int SelectedIndex { get; private set; }

    public void Setup(List<string> options, int selectedIndex)
    {
        foreach (string option in options)
        {
            Instantiate(ItemPrefab, Content, false).text = option;
        }
        ChangeSelectedItem(selectedIndex);
    }

    public void ChangeSelectedItem(int index)
    {
        SelectedIndex = index;
        Content.anchoredPosition = new Vector2(Content.anchoredPosition.x, index * ItemPrefab.rectTransform.rect.height);
    }
}
