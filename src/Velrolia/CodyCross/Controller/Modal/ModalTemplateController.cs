/*
 * Shows one modal window at a time, filling its scroll view with the settings, shop or
 * achievements prefab. Each load swaps in modal music while saving the previous track, replaces
 * any earlier content, shows the window and deactivates the current scene. Unloading restores the
 * music, can reactivate and notify the scene, then lets the content clean up before destroying it
 * and hiding the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Util.Localizable;
using Velrolia.CodyCross.Service;

namespace Velrolia.CodyCross.Controller.Modal
{
    public class ModalTemplateController : MonoBehaviour
    {
        #region singleton

        private static ModalTemplateController _instance;

        /// <summary>
        /// On first access the window is created from the Modal/ModalTemplate resource, starts
        /// hidden and is kept across scene loads.
        /// </summary>
        public static ModalTemplateController Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = (GameObject)Instantiate(Resources.Load("Modal/ModalTemplate"));
                    _instance = go.GetComponent<ModalTemplateController>();
                    _instance.gameObject.SetActive(false);
                    DontDestroyOnLoad(_instance.gameObject);
                }

                return _instance;
            }
        }

        #endregion

        [SerializeField]
        private AudioClip BGSound;
        [System.Serializable]
        public struct ModalMenu
        {
            public GameObject SettingsMenu;
            public GameObject ShopMenu;
            public GameObject AchievementsMenu;
        };
        internal GameObject Content;
        public Text ModalTitle;
        public ScrollRect ScrollView;

        public ModalMenu Menu;
        public bool Opened { get; private set; }

        /// <summary>
        /// The first copy claims the singleton, and any later copy destroys its own object.
        /// </summary>
        void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
            else if (_instance != this)
            {
                Destroy(gameObject);
            }
            DontDestroyOnLoad(gameObject);
        }

        public void LoadSettings()
        {
            Load(Menu.SettingsMenu, Localizable.GetTranslation("settings_title"));
        }

        public void LoadAchievements()
        {
            Load(Menu.AchievementsMenu, Localizable.GetTranslation("achievements_title"));
        }

        public void LoadShop()
        {
            Load(Menu.ShopMenu, Localizable.GetTranslation("store_title"));
        }

        /// <summary>
        /// The old content is destroyed before the new prefab is created under the scroll view,
        /// which is then pointed at the new copy's RectTransform.
        /// </summary>
        private void Load(GameObject contentPrefab, string modalTitle)
        {
            AnalyticsService.CrashlyticsLog("[MODAL] Load called for Modal: " + modalTitle);

            SoundManager.Instance.SwitchMusic(BGSound, savePrevious: true);
            Opened = true;
            if (Content != null)
            {
                Destroy(Content);
            }
            _instance.gameObject.SetActive(true);
            Content = Instantiate(contentPrefab, ScrollView.transform, false);
            ScrollView.content = Content.GetComponent<RectTransform>();
            ModalTitle.text = modalTitle;

            SceneController.Current.DeactivateScene();
        }

        public void Unload()
        {
            this.Unload(true);
        }

        /// <summary>
        /// Pass false to close without reactivating or notifying the scene. The music is restored
        /// before the content check, so it runs even with nothing loaded, and then Opened and the
        /// window's state stay unchanged.
        /// </summary>
        public void Unload(bool reactivateScene)
        {
            
            if (reactivateScene)
            {
                SceneController.Current.ActivateScene();
                SceneController.Current.OnModalMenuClosed();
            }

            SoundManager.Instance.SwitchToPreviousMusic();
            if (Content == null)
            {
                return;
            }

            Opened = false;
            // The content prefab must carry an IModalContentController, which cleans up before its
            // object is destroyed.
            Content.GetComponent<IModalContentController>().Unload();
            Destroy(Content);
            _instance.gameObject.SetActive(false);
        }

        public void Back()
        {
            AnalyticsService.CrashlyticsLog("[MODAL] Back called for Modal: " + (this.ModalTitle != null ? this.ModalTitle.text : "Unknown"));

            // A settings menu handles Back itself and calls Unload through the callback, while
            // other content closes at once.
            SettingsMenuController settingsMenuController = Content.GetComponent<SettingsMenuController>();

            if(settingsMenuController != null)
            {
                settingsMenuController.Back(() => this.Unload());
            }
            else
            {
                this.Unload();
            }
        }

        public void OnCloseClick()
        {
            SoundManager.Instance.PlayClickSound();
            Unload();
        }
    }
}
