/*
 * Debug overlay with a single "show" button that looks up a randomly chosen achievement by its
 * identifier and passes it to the notification list, so its pop-up can be checked.
 */
using UnityEngine;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Controller.Achievement;
using System.Linq;

namespace Velrolia.CodyCross.Controller.Test
{
    public class AchievementTestController : MonoBehaviour
    {
        private static string[] Identificadores = new string[] {
            "achievement.facebookconnect",
            "achievement.facebookshare",
            "achievement.puzzle.[1]",
            "achievement.puzzle.[10]",
            "achievement.puzzle.[50]",
            "achievement.puzzle.[150]",
            "achievement.puzzle.[500]",
            "achievement.world.[1]",
            "achievement.world.[2]",
            "achievement.world.[3]",
            "achievement.world.[4]",
            "achievement.world.[5]",
            "achievement.world.[6]"
        };

        void OnGUI()
        {
            GUILayout.BeginVertical();

            if (GUILayout.Button("show"))
            {
                // Integer Random.Range excludes the upper bound, so any of the 13 entries can be
                // picked and the index never falls outside the array.
                Domain.Achievement achievement = AchievementService.FindByIdentificador(Identificadores[Random.Range(0, Identificadores.Count())]);

                AchievementNotificationListController.Instance.ShowAchievement(achievement);
            }

            GUILayout.EndVertical();
        }
    }
}
