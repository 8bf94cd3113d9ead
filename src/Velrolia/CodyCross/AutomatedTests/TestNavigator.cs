/*
 * Each public method sets one serialized screen object active, which also activates its children
 * unless they are inactive themselves. Nothing in this class sets any of them inactive again. The
 * methods keep no state, so they can be called in any order or more than once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.AutomatedTests
{
    /// <summary>
    /// Opens the screens that ScreenshotTest captures. Each screen is an object wired in the scene
    /// and shown by activating it; the test closes it by pressing its back button.
    /// </summary>
    public class TestNavigator : MonoBehaviour
    {
        /// <summary>
        /// Assigned in the scene; a field left unassigned makes its method throw when called.
        /// </summary>
        [SerializeField] private GameObject ModalSetting;
        [SerializeField] private GameObject ModalCodyHelp;
        [SerializeField] private GameObject ModalMenuTokens;
        [SerializeField] private GameObject ModalLeaderboard;
        [SerializeField] private GameObject ModalMission;
        [SerializeField] private GameObject ModalCores;
        [SerializeField] private GameObject ModalAchievement;
        [SerializeField] private GameObject ScreenDailyChallenge;

        /// <summary>
        /// These are public, so they can be assigned in the inspector without the SerializeField
        /// attribute that the screen fields above use.
        /// </summary>
        public GameObject btnBackAjudaCody;
        public GameObject btnBackMenuTokens;
        public GameObject btnBackLeaderboard;
        public GameObject btnBackMision;
        public GameObject btnBackCores;
        public GameObject btnBackAchievement;
        public ScrollRect scrollRectLeaderboard;

        public void AbreModalSetting()
        {
            // SetActive(true) on an object that is already active changes nothing, so repeated
            // calls have no further effect.
            ModalSetting.SetActive(true);
        }

        public void AbreModalCodyHelp()
        {
            ModalCodyHelp.SetActive(true);
        }

        public void AbreModalMenuTokens()
        {
            ModalMenuTokens.SetActive(true);
        }

        public void AbreModalLeaderboard()
        {
            ModalLeaderboard.SetActive(true);
        }

        public void AbreModalMission()
        {
            ModalMission.SetActive(true);
        }

        public void AbreModalCores()
        {
            ModalCores.SetActive(true);
        }

        public void AbreModalAchievement()
        {
            ModalAchievement.SetActive(true);
        }

        public void AbreScreenDailyChallenge()
        {
            ScreenDailyChallenge.SetActive(true);
        }
    }
}
