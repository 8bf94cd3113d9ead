/*
 * A one-button debug overlay: on each GUI pass it draws a "show" button in a vertical layout
 * group, and pressing it calls RateMyAppController.Start.
 */
using Velrolia.CodyCross.Controller.Map;
using UnityEngine;

namespace Velrolia.CodyCross.Controller.Test
{
    public class RateMyAppTestController : MonoBehaviour
    {
        private void OnGUI()
        {
            GUILayout.BeginVertical();
            if (GUILayout.Button("show"))
            {
                RateMyAppController.Start();
            }

            GUILayout.EndVertical();
        }
    }
}
