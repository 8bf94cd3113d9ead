/*
 * Builds one key object per letter of a layout table, plus a trailing empty key named Backspace,
 * as children of this object, then shows or hides those keys. Setup must run before the other
 * methods, which only walk the Keys list it fills. ShouldUpdateKeyboard compares a layout code
 * with the one the last Setup used, so a caller can decide whether to rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Velrolia.CodyCross.Service;

namespace Velrolia.CodyCross.Controller.Keyboard
{
    /// <summary>
    /// The puzzle's keyboard: one key per letter of the player's preferred layout, then backspace,
    /// whose key is empty.
    /// </summary>
    public class KeyboardController : MonoBehaviour
    {
        private const string KEY_PREFAB = "Prefabs/Keyboard/KeyboardKey";

        /// <summary>
        /// Only the codes en and fr are present; any other layout code from the device makes the
        /// lookup in Setup throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, string> Layouts = new Dictionary<string, string>
        {
            { "en", "QWERTYUIOPASDFGHJKLZXCVBNM" },
            { "fr", "AZERTYUIOPQSDFGHJKLMWXCVBN" }
        };

        private string Layout;
        private readonly List<KeyboardKeyController> Keys = new List<KeyboardKeyController>();

        /// <summary>
        /// Builds the keys again, in the layout the device now prefers.
        /// </summary>
        public void Setup(IKeyboardKeyClickHandler clickHandler)
        {
            // The old keys are destroyed first, so a repeated Setup does not keep two sets in the
            // list; Destroy takes effect at the end of the frame, so the old objects still exist
            // until then.
            foreach (KeyboardKeyController key in Keys)
            {
                Destroy(key.gameObject);
            }
            Keys.Clear();

            Layout = PlayerService.GetDevice().PreferedKeyboardLayout;
            GameObject keyPrefab = Resources.Load(KEY_PREFAB) as GameObject;
            // Each char becomes a one-letter string, then string.Empty is appended: for en that
            // gives 26 letter keys and one backspace, 27 in all, in that order.
            foreach (string letter in Layouts[Layout].Select(c => c.ToString()).Concat(new[] { string.Empty }))
            {
                KeyboardKeyController key = Instantiate(keyPrefab, transform, false).GetComponent<KeyboardKeyController>();
                // The empty letter would give an empty object name, so that key is named Backspace
                // instead.
                key.name = letter.Length > 0 ? letter : "Backspace";
                key.Setup(clickHandler, letter);
                Keys.Add(key);
            }
        }

        public bool ShouldUpdateKeyboard(string layout)
        {
            // Before any Setup, Layout is null, so any non-null code returns true.
            return layout != Layout;
        }

        /// <summary>
        /// Hides every key but the one for the given letter, and returns that one.
        /// </summary>
        public KeyboardKeyController ShowOnlyKey(string key)
        {
            KeyboardKeyController shown = null;
            foreach (KeyboardKeyController keyController in Keys)
            {
                // Case is ignored, so "q" matches the key Q. With no match every key is hidden and
                // null is returned; if several keys match, the last one is returned.
                if (string.Equals(keyController.Key, key, StringComparison.OrdinalIgnoreCase))
                {
                    keyController.Show();
                    shown = keyController;
                }
                else
                {
                    keyController.Hide();
                }
            }
            return shown;
        }

        public void HideKeys()
        {
            foreach (KeyboardKeyController key in Keys)
            {
                key.Hide();
            }
        }

        public void ShowKeys()
        {
            foreach (KeyboardKeyController key in Keys)
            {
                key.Show();
            }
        }
    }
}
