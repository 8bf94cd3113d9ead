/*
 * Opens the settings, achievements and shop modals from IMGUI buttons, and offers a login button
 * that loads the player before refreshing products and achievements.
 */
using UnityEngine;

using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Domain;

namespace Velrolia.CodyCross.Controller.Test
{
    public class ModalTestController : MonoBehaviour {
		void OnGUI(){
			GUILayout.BeginVertical();
				GUILayout.Space(100);
				// The && short-circuits, so the player lookup runs only on a click, and the click
				// does nothing when a player already exists; products and achievements refresh
				// only inside the login callback.
				if (GUILayout.Button("init login") && PlayerService.GetPlayer() == null) {
					PlayerService.Login(string.Empty, delegate
						(Player player, bool newPlayer)
						{
							ProductService.UpdateProducts();
							AchievementService.Update((success) => {

							});
						}
					);
				}
			GUILayout.Space(20);
				if (GUILayout.Button("settings")) {
					ModalMenuManager.Instance.LoadSettings();
				}
			GUILayout.Space(20);
				if (GUILayout.Button("achievements")) {
					ModalMenuManager.Instance.LoadAchievements();
				}
			GUILayout.Space(20);
				if (GUILayout.Button("shop")) {
					ModalMenuManager.Instance.LoadShop();
				}
			GUILayout.EndVertical();
		}
	}
}
