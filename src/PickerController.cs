using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A list picker made from its prefab: OnOk reports the chosen option's index, OnCancel reports
/// nothing; either way the picker destroys itself.
/// </summary>
public class PickerController : MonoBehaviour
{
    [SerializeField]
    private Text Title;
    [SerializeField]
    private PickerScrollViewController ScrollView;

    private Action<int> OkCallback;
    private Action CancelCallback;

    /// <summary>
    /// The list starts at the option equal to deflt, ignoring case, or at the first one.
    /// </summary>
    public void Setup(string title, List<string> options, string deflt, Action<int> onOk, Action onCancel = null)
    {
        Title.text = title;
        OkCallback = onOk;
        CancelCallback = onCancel;
        ScrollView.Setup(options, Math.Max(0, options.FindIndex(option => string.Equals(option, deflt, StringComparison.OrdinalIgnoreCase))));
    }

    public void OnOk()
    {
        Destroy(gameObject);
        if (OkCallback != null)
        {
            OkCallback(ScrollView.SelectedIndex);
        }
    }

    public void OnCancel()
    {
        Destroy(gameObject);
        if (CancelCallback != null)
        {
            CancelCallback();
        }
    }
}
