/*
 * Tests canvas layering by cloning the bg object ten at a time under the same parent.
 */
using UnityEngine;

namespace Velrolia.CodyCross.Controller.Test
{
    public class GraphicTestController : MonoBehaviour {

        public GameObject bg;
        public int objs;

        void Awake()
        {
            objs = 0;
        }

        void OnGUI(){

            GUILayout.BeginVertical();
			GUILayout.Space(100);
			if (GUILayout.Button("copy")){
                for (int i = 0; i < 10; i++)
                {
                    // objs keeps counting across clicks, so the second click gives sorting orders
                    // 11 to 20 and z positions -11 to -20; each clone sorts above the one before
                    // it and sits closer on z.
                    objs++;
                    GameObject g = Instantiate(bg, bg.transform.parent);
                    g.GetComponent<Canvas>().overrideSorting = true;
                    g.GetComponent<Canvas>().sortingOrder = objs;
                    g.transform.localPosition = new Vector3(g.transform.localPosition.x, g.transform.localPosition.y, -objs);
                }
			}
			GUILayout.EndVertical();
		}
        
    }
}
