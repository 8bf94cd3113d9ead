/*
 * Lazily builds one persistent list of achievement notifications and removes it when the last
 * notification leaves. Instance asks the current scene to create the list, hides it and keeps it
 * across scene loads. ShowAchievement reveals the list, adds a notification and raises the
 * counter. AchievementNotificationOut lowers the counter and destroys the list at zero, so the
 * next Instance access builds a fresh one.
 */
using Velrolia.CodyCross.Domain;
using UnityEngine;

namespace Velrolia.CodyCross.Controller.Achievement {
    public class AchievementNotificationListController : MonoBehaviour {

        [SerializeField]
        private GameObject AchievementNotificationPrefab = null;

        [SerializeField]
        private Transform AchievementList = null;

        /// <summary>
        /// Counts notifications shown but not yet reported out; for example, two shown and one out
        /// leaves 1, so the list stays up.
        /// </summary>
        private int ActiveAchievementsCount = 0;
        
        private static AchievementNotificationListController _instance;
        public static AchievementNotificationListController Instance {
            get {
                if (_instance == null) {
                    var achievementNotificationListController = SceneController.Current.InstantiateAchievementNotification();
                    _instance = achievementNotificationListController.GetComponent<AchievementNotificationListController>();
                    _instance.Setup();
                    DontDestroyOnLoad(_instance.gameObject);
                }

                return _instance;
            }
        }

        public static void ForceDestroy() {
            if (_instance != null) {
                Destroy(_instance.gameObject);
                _instance = null;
            }
        }


        private void Setup() {
            _instance.gameObject.SetActive(false);
            ActiveAchievementsCount = 0;
        }

        public void ShowAchievement(Velrolia.CodyCross.Domain.Achievement achievement) {
            _instance.gameObject.SetActive(true);

            var achievementNotification = Instantiate(AchievementNotificationPrefab, AchievementList);
            achievementNotification.GetComponent<AchievementNotificationController>().Setup(achievement);

            ActiveAchievementsCount++;
        }

        public void AchievementNotificationOut() {
            ActiveAchievementsCount--;

            // The <= check also destroys the list when extra out calls push the count below zero.
            if(ActiveAchievementsCount <= 0) {
                Destroy(_instance.gameObject);
                _instance = null;
            }
        }
    }
}
