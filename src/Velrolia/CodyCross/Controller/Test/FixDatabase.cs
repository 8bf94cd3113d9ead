/*
 * Draws one IMGUI login button, shifted 100 pixels right and 100 down by the spaces inside the
 * horizontal and vertical groups; clicking it calls PlayerService.Login with an empty string and
 * does not use the result.
 */
using UnityEngine;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Domain;

namespace Velrolia.CodyCross.Controller.Test
{
    public class FixDatabase : MonoBehaviour {
		void OnGUI(){
			GUILayout.BeginHorizontal();
				GUILayout.Space(100);
				GUILayout.BeginVertical();
					GUILayout.Space(100);
					
					if (GUILayout.Button("login")) {
						PlayerService.Login(string.Empty, delegate
						(Player p, bool isNewP)
						{
						
						});
					}
				GUILayout.EndVertical();
			GUILayout.EndHorizontal();
		}
	}
}
