/*
 * Lists each world as a button and loads the map scene for the world that is tapped. Init stops
 * the music and marks the scene ready. It then clones the Btn template into Container once for
 * each world number from 1 up to the count LanguageService reports. Each button is labelled with
 * the number and name from that world's locally stored summary.
 */
using Velrolia.CodyCross.Controller.Loading;
using Velrolia.CodyCross.Controller.Map;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Service;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Test
{
    public class DebugMapSelectionSceneController : SceneController<DebugMapSelectionSceneData>
    {
        [SerializeField] private Transform Container;
        [SerializeField] private Button Btn;

        /// <summary>
        /// Inits the specified data.
        /// </summary>
        /// <param name="data">Data.</param>
        public override void Init(DebugMapSelectionSceneData data)
        {
            SoundManager.Instance.SwitchMusic(SoundManager.Musics.NONE, true);
            
            // SetReady runs before the buttons are built, so the scene is reported ready while
            // this call is still filling the list.
            SetReady();

            var numberOfWorlds = LanguageService.GetNumberOfWorlds();

            for (int i = 1; i <= numberOfWorlds; i++)
            {
                var mundoResumo = PuzzleService.GetMundoResumoLocal(i);
                
                var btn = Instantiate(Btn, Container);

                // C# shares one i across all iterations of a for loop, so without this copy every
                // listener would see the final value, one past the last world.
                int idx = i;
                
                btn.onClick.AddListener(() =>
                {
                    GoToMap(idx);
                });

                // The button template needs a child named Text that has a Text component;
                // otherwise Find returns null and this line throws.
                var text = btn.transform.Find("Text").GetComponent<Text>();

                text.text = mundoResumo.Numero + " - " + mundoResumo.Nome;
            }
        }

        /// <summary>
        /// Go the map specified.
        /// </summary>
        /// <param name="numero">Numero.</param>
        void GoToMap(int numero)
        {
            // Replaces the current scene (Single mode) with the map for the chosen world number,
            // using the LOAD preloader mode.
            GameManager.Instance.LoadScene< MapSceneData >( new MapSceneData( numero ), LoadSceneMode.Single, false, null, preloaderMode: PreloaderController.LoadMode.LOAD);
        }
    }
}
