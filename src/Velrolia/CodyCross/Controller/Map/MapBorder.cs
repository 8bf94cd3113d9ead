/*
 * Controls a border element at the map edge that leads to the neighbouring world. Init mirrors the
 * left one and stores the level it opens, and OnButtonClick asks MapSceneController to go there.
 * MakeComingSoon instead swaps it for a notice whose text depends on PuzzleService's world
 * countdown.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Velrolia.CodyCross.Util.Localizable;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Util.Device;
using System.Globalization;

namespace Velrolia.CodyCross.Controller.Map {
    public class MapBorder : MonoBehaviour {
        public RectTransform backgroundImage;
        public GameObject changeLevelTrans;
        public GameObject comingSoonTrans;
        public Text comingSoonText;
        public Button BtnUpdateNow;

        public int destinationLevel;

        MapSceneController mapController;

        public void Init(bool isLeftBorder, int currentLevel, MapSceneController controller) {
            mapController = controller;

            if (isLeftBorder) {
                // The left border is mirrored horizontally and targets the previous level; e.g.
                // current level 3 gives 2 on the left and 4 on the right.
                transform.localScale = new Vector3(-1, 1, 1);
                destinationLevel = currentLevel - 1;
            } else {
                destinationLevel = currentLevel + 1;
            }
        }

        public void MakeComingSoon() {
            changeLevelTrans.SetActive(false);
            comingSoonTrans.SetActive(true);

            MundoCountdown countdown =  PuzzleService.GetMundoCountdown();
            // Default text, kept when there is no countdown, or when its unlock date has passed
            // and NovosMundos is not set.
            var message = Localizable.GetTranslation("map_more_levels");

            if (countdown != null)
            {
                if (countdown.NovosMundos)
                {
                    message = Localizable.GetTranslation("map_puzzles_available_now");
                    BtnUpdateNow.gameObject.SetActive(true);
                }
                else if (countdown.UnlockDate > System.DateTime.Now)
                {
                    BtnUpdateNow.gameObject.SetActive(false);

                    LocaleWrapper systemLocale = DeviceInfo.GetLocale();

                    CultureInfo culture;
                    try
                    {
                        // Builds a language-country culture from the device locale for the short
                        // date pattern "d"; if that name is rejected, a fixed culture is used
                        // instead.
                        culture = new CultureInfo(string.Format("{0}-{1}", systemLocale.Language, systemLocale.Country));
                    }
                    catch
                    {
                        culture = new CultureInfo(string.Format("pt-BR"));
                    }

                    // The date is wrapped in a rich-text colour tag so it stands out from the
                    // message.
                    message = Localizable.GetTranslation("map_estimated_puzzles")+"\n<color=#29ECFE>"+countdown.UnlockDate.ToString("d", culture)+" </color>";
                }
            }

            comingSoonText.text = message;
        }

        public void OnButtonClick () {
            mapController.GoToWorld(destinationLevel);
        }

        public void OnUpdateNowClick()
        {
            Application.OpenURL("market://details?id=com.velrolia.cody");
        }
    }
}
