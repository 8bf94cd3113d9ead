/*
 * Debug panel drawn with IMGUI on the left half of the screen. One button writes device, locale,
 * language and build details into the txt label. Another runs the whole set of service calls, and
 * the remaining buttons run each call alone, play the Tik clip or log in. The box is 300 pixels
 * tall, but the button rows go down to y 350, so the lower rows sit below it. No state is kept
 * between frames; each action runs in the GUI event where its button is clicked.
 */
using UnityEngine;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Util.Device;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Controller.Test;

namespace Velrolia.CodyCross.Controller.Test
{
    public class DebugSceneController : MonoBehaviour {

        public UnityEngine.UI.Text txt;

        public AudioClip Tik;
        public AudioClip Wrong;

        void OnGUI()
        {
            // With a 1080-pixel-wide screen this gives 540; the box is inset 5 on each side (530
            // wide) and the wide buttons another 5 (520 wide).
            int width = Screen.width / 2;

            GUI.Box(new Rect(5, 5, width - 10, 300), "Debug");

            if (GUI.Button(new Rect(10, 50, width-20, 40), "Internet Test"))
            {
            }

            if (GUI.Button(new Rect(10, 100, width-20, 40), "Device Info"))
            {
                // Clears the label first, so a second click replaces the report instead of adding
                // to it.
                txt.text = string.Empty;

                //device infos
                txt.text += "internetReachability:   " + Application.internetReachability.ToString() + "\n";
                txt.text += "systemLanguage:         " + Application.systemLanguage.ToString() + "\n";
                txt.text += "deviceName:             " + SystemInfo.deviceName + "\n";
                txt.text += "deviceModel:            " + SystemInfo.deviceModel + "\n";
                txt.text += "deviceType:             " + SystemInfo.deviceType + "\n";
                txt.text += "deviceUniqueIdentifier: " + DeviceInfo.GetIdentifierForVendor() + "\n";
                // Reads the locale once and uses it for the code, language and country lines
                // below.
                var locale = DeviceInfo.GetLocale();
                txt.text += "deviceLocale:           " + locale.Code + "\n";
                txt.text += "deviceLanguage:         " + locale.Language + "\n";
                txt.text += "deviceCountry:          " + locale.Country + "\n";
                txt.text += "selectedLanguage:       " + LanguageService.GetLanguage() + "\n";
                txt.text += "selectedCountry:        " + CountryService.GetCountry() + "\n";


                txt.text += "unityVersion:           " + Application.unityVersion + "\n";
                txt.text += "version:                " + Application.version + "\n";
                
            }

            // Runs the nine calls from the three rows of small buttons below, in the same
            // left-to-right, top-to-bottom order.
            if (GUI.Button(new Rect(10, 150, width - 20, 40), "Chamadas become active"))
            {
                PlayerService.AppAberto();
                NotificationService.UnscheduleAll();
                ConfigService.CheckVersion();
                ConfigService.UpdateGlobalSettings();
                LanguageService.UpdateLanguages();
                CountryService.UpdateCountries();
                PuzzleService.UpdateMundosResumo();
                PlayerService.SincronizarProgressoComBackend();
                ProductService.UpdateProducts();
            }

            // Small buttons are 100 wide at x 10, 110 and 210, so the three in each row touch with
            // no gap, and rows are 50 pixels apart.
            if (GUI.Button(new Rect(10, 200, 100, 40), "AppAberto"))
            {
                PlayerService.AppAberto();
            }

            if (GUI.Button(new Rect(110, 200, 100, 40), "UnscheduleAll"))
            {
                NotificationService.UnscheduleAll();
            }

            if (GUI.Button(new Rect(210, 200, 100, 40), "CheckVersion"))
            {
                ConfigService.CheckVersion();
            }

            if (GUI.Button(new Rect(10, 250, 100, 40), "UpdateGlobalSettings"))
            {
                ConfigService.UpdateGlobalSettings();
            }

            if (GUI.Button(new Rect(110, 250, 100, 40), "UpdateLanguages"))
            {
                LanguageService.UpdateLanguages();
            }
            if (GUI.Button(new Rect(210, 250, 100, 40), "UpdateCountries"))
            {
                // Only this button passes a callback, which does nothing; the combined button
                // above uses the parameterless form.
                CountryService.UpdateCountries((success) => {

                });
            }

            if (GUI.Button(new Rect(10, 300, 100, 40), "UpdateMundosResumo"))
            {
                PuzzleService.UpdateMundosResumo();
            }
            if (GUI.Button(new Rect(110, 300, 100, 40), "SincronizarProgressoComBackend"))
            {
                PlayerService.SincronizarProgressoComBackend();
            }
            
            if (GUI.Button(new Rect(210, 300, 100, 40), "UpdateProducts"))
            {
                ProductService.UpdateProducts();
            }

            if (GUI.Button(new Rect(10, 350, 100, 40), "som tik"))
            {
                // RandomizeSfx is given the Tik clip assigned in the inspector.
                SoundManager.Instance.RandomizeSfx(Tik);
            }

            if (GUI.Button(new Rect(110, 350, 100, 40), "Login"))
            {
                // Logs in with an empty string; the player and new-player flag passed back are not
                // used.
                PlayerService.Login(string.Empty, delegate
                (Player player, bool newPlayer)
                {
                
                });
            }
        }

    }

}
