/*
 * Keeps one persistent manager that opens the settings, shop and achievements menus. Load starts
 * asynchronous Resources loads, tracks the pending names in ResourcesToLoad, and acts only once
 * that list is empty. Settings and achievements content goes into a template instance that is kept
 * until Unload. The shop prefab is instantiated on its own after an app invite refresh. Unload
 * tears down whichever of the two is held and clears Opened.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Velrolia.CodyCross.Controller.Loading;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Localizable;
using UnityEngine;

namespace Velrolia.CodyCross.Controller.Modal
{
    public class ModalMenuManager : MonoBehaviour
    {
        public static ModalMenuManager Instance { get; private set; }

        public bool Opened { get; private set; }
        private enum MenuType { Settings, Shop, Achievement }

        ModalMenuTemplateController ModalMenuTemplate;
        ShopMenuController ShopMenu;
        GameObject ModalMenuContentPrefab;
        List<string> ResourcesToLoad { get; set; }

        /// <summary>
        /// The first instance becomes the singleton, and any later copy destroys its own object.
        /// </summary>
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }
            DontDestroyOnLoad(gameObject);
        }

        public void LoadSettings()
        {
            Load(MenuType.Settings);
        }
        public void LoadShop()
        {
            Load(MenuType.Shop, true);
        }
        public void LoadAchievements()
        {
            Load(MenuType.Achievement);
        }

        /// <summary>
        /// Dropping the template reference means the next settings or achievements Load creates a
        /// new template.
        /// </summary>
        public void Unload(bool reactivateScene)
        {
            if (ModalMenuTemplate != null)
            {
                ModalMenuTemplate.Unload(reactivateScene);
                ModalMenuTemplate = null;
            }

            if (ShopMenu != null)
            {
                ShopMenu.Unload(reactivateScene);
                ShopMenu = null;
            }

            Opened = false;
        }

        /// <summary>
        /// A held template skips all loading for non-independent menus. The shop always passes
        /// independent, so it reloads on every call.
        /// </summary>
        void Load(MenuType menuType, bool independent = false)
        {
            if (ModalMenuTemplate == null || independent)
            {
                SoundManager.Instance.SwitchMusic(SoundManager.Musics.SETTINGS, true);
                OverlayController.Instance.Show("modal_menu_manager");

                // A new list is made for each load, and the wait below ends when every load
                // started here has removed its name.
                ResourcesToLoad = new List<string>();

                string id = string.Empty;
                switch (menuType)
                {
                    case MenuType.Settings:
                        {
                            id = ResourcesHash.Prefab.MenuSettings;
                            break;
                        }
                    case MenuType.Shop:
                        {
                            id = ResourcesHash.Prefab.MenuShop;
                            break;
                        }
                    case MenuType.Achievement:
                        {
                            id = ResourcesHash.Prefab.MenuAchievements;
                            break;
                        }
                }

                StartCoroutine(LoadResource(id, (prefab) =>
                {
                    ModalMenuContentPrefab = prefab;
                }));

                if (independent)
                {
                    // StartCoroutine runs each LoadResource up to its first yield at once, so its
                    // name is already listed before the wait first checks the count. Starting the
                    // wait first could let it finish before anything loaded.
                    StartCoroutine(WaitForResourcesToLoad(() =>
                    {
                        ShareService.AppInviteRefresh((playerAppInvite) =>
                        {
                            ShopMenu = Instantiate(ModalMenuContentPrefab).GetComponent<ShopMenuController>();
                            ShopMenu.Show();
                            // The shop is instantiated from the prefab loaded above, and the
                            // shared field is then cleared.
                            ModalMenuContentPrefab = null;
                        });
                    }));
                }
                else
                {
                    StartCoroutine(LoadResource(ResourcesHash.Prefab.MenuTemplate, (prefab) =>
                    {
                        ModalMenuTemplate = Instantiate(prefab).GetComponent<ModalMenuTemplateController>();
                    }));

                    StartCoroutine(WaitForResourcesToLoad(() =>
                    {
                        OverlayController.Instance.Hide("modal_menu_manager");
                        Show(menuType);
                    }));
                }
            }
            else
            {
                Show(menuType);
            }
        }

        /// <summary>
        /// Only Settings and Achievement have a case. Load sends the shop down the independent
        /// path, so it does not reach this method.
        /// </summary>
        void Show(MenuType menuType, bool independent = false)
        {
            Opened = true;

            switch (menuType)
            {
                case MenuType.Settings:
                    {
                        ModalMenuTemplate.Show(ModalMenuContentPrefab, Localizable.GetTranslation("settings_title"));
                        break;
                    }
                case MenuType.Achievement:
                    {
                        ModalMenuTemplate.Show(ModalMenuContentPrefab, Localizable.GetTranslation("achievements_title"));
                        break;
                    }
            }

            ModalMenuContentPrefab = null;
        }

        /// <summary>
        /// Requires a template: ModalMenuTemplate is null before the first load completes and after
        /// Unload.
        /// </summary>
        public Transform GetTemplateTransform()
        {
            return ModalMenuTemplate.transform;
        }

        /// <summary>
        /// Polls once per frame until the list is empty, then runs the callback in that frame.
        /// </summary>
        IEnumerator WaitForResourcesToLoad(Action onComplete)
        {
            while (ResourcesToLoad.Count > 0)
            {
                yield return null;
            }

            onComplete();
        }

        /// <summary>
        /// The name stays in ResourcesToLoad from the request's start until it completes, and it is
        /// removed before the callback runs.
        /// </summary>
        IEnumerator LoadResource(string resourceName, Action<GameObject> onComplete)
        {
            ResourceRequest request = Resources.LoadAsync(resourceName);
            ResourcesToLoad.Add(resourceName);

            yield return request;

            // The prefab is null when the asset isn't found or isn't a GameObject.
            GameObject prefab = request.asset as GameObject;
            ResourcesToLoad.Remove(resourceName);

            onComplete(prefab);
        }
    }
}
