using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Util.Localizable
{
    /// <summary>
    /// Sets the Text beside it to the translation of Key in Start; RefreshString sets it again,
    /// e.g. after code wrote other text there.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class LocalizableText : MonoBehaviour
    {
        [SerializeField]
        private string Key;

        private void Start()
        {
            RefreshString();
        }

        public void RefreshString()
        {
            GetComponent<Text>().text = Localizable.GetTranslation(Key);
        }
    }
}
