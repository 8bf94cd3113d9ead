/*
 * Runs UI tests on the map screen: it presses buttons by sending pointer events, scrolls the map,
 * and captures screenshots while moving from map to map. Scrolling and screenshots run through the
 * shared TestCommons singleton. That singleton also holds the screenshot folder name, file prefix
 * and counter, so a test must set them before its first capture. The teardown destroys the objects
 * named "GameManager" and "GAv4(Clone)" so each test starts without them.
 */
using Velrolia.CodyCross.Controller.Map;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

namespace Velrolia.CodyCross.AutomatedTests
{
    /// <summary>
    /// Map tests.
    /// </summary>
    class MapTests : UITest
    {
        /// <summary>
        /// Same singleton every test class gets, so any field set through tc changes screenshot
        /// naming for all of them.
        /// </summary>
        private TestCommons tc = TestCommons.GetInstance;

        public MapTests() { }

        [UISetUpAttribute]
        public IEnumerable Init()
        {
            yield break;
        }

        [UITearDownAttribute]
        public IEnumerable Reset()
        {
            // Object.Destroy only takes effect at the end of the frame, so the final yield lets
            // one frame pass before the next test starts.
            object[] gos = Object.FindObjectsOfType(typeof(GameObject));
            for (int i = 0; i < gos.Length; i++)
            {
                if (((GameObject)gos[i]).name == "GameManager" || ((GameObject)gos[i]).name == "GAv4(Clone)")
                {
                    Object.Destroy((GameObject)gos[i]);
                }
            }
            yield return null;
        }

        [UITestAttribute]
        public IEnumerable AbreAchievementMenuSuperiorMapa()
        {
			// A pointer-down, a wait of one physics step, then a pointer-click on the same button,
			// mimicking a press and release.
			GameObject.Find ("BtnAchievement").GetComponent<EventTrigger> ().OnPointerDown (new PointerEventData (EventSystem.current));
			yield return new WaitForFixedUpdate();
			GameObject.Find ("BtnAchievement").GetComponent<EventTrigger> ().OnPointerClick (new PointerEventData (EventSystem.current));
			// The test is done once the back button is shown, the spinner is gone and a 0.5 s
			// pause has passed for the screen to settle.
			yield return WaitFor( new ObjectAppeared( "ModaBackButton" ) );
			yield return WaitFor( new ObjectDisappeared( "LoadingSpinner" ) );
			yield return new WaitForSeconds(0.5f);
        }

        [UITestAttribute]
        public IEnumerable VeModalFacebookLogin()
        {
            yield break;
        }

        [UITestAttribute]
        public IEnumerable PassaPorTodosOsMapas()
        {
			// Captures go to Screenshots/<nomeScreenshot>/<abreviacao><n>.png, with n counting up
			// from 0.
			tc.nomeScreenshot = "PassaPorTodosOsMapas";
			tc.abreviacao = "pptom";
			tc.numeroScreenshot = 0;

			// Each pass captures the map at its current scroll and again after scrolling
			// "Scroller" to the right edge, then presses ChangeLevel. It waits for "Cody" to
			// appear and then vanish. The loop stops once a "ComingSoon" object exists, and the
			// last map gets the same two captures afterward. With 3 passes this makes 8 files,
			// numbered 0 to 7. If "ComingSoon" never appears, the loop does not end.
			while (GameObject.Find ("ComingSoon") == null)
			{
				yield return new WaitForSeconds(2f);
				yield return TiraScreenshot (true);
				yield return scrollParaDireita ("Scroller", 1f);
				yield return new WaitForSeconds(2f);
				yield return TiraScreenshot (true);
				GameObject.Find ("ChangeLevel").GetComponent<EventTrigger> ().OnPointerDown (new PointerEventData (EventSystem.current));
				yield return WaitFor (new ObjectAppeared ("Cody"));
				yield return WaitFor (new ObjectDisappeared ("Cody"));
			}

			yield return new WaitForSeconds(2f);
			yield return TiraScreenshot (true);
			yield return scrollParaDireita ("Scroller", 1f);
			yield return new WaitForSeconds(2f);
			yield return TiraScreenshot (true);
        }

		/// <summary>
		/// Each wrapper runs the singleton's IEnumerator as a coroutine on this test object so a
		/// test can yield on it. Horizontal normalized position 1 is the right edge and 0 is the
		/// left.
		/// </summary>
		public Coroutine scrollParaDireita(string nome, float posicao = 1f)
		{
			return StartCoroutine (TestCommons.GetInstance.scrollParaDireitaInternal (nome, posicao));
		}

		public Coroutine scrollParaEsquerda(string nome, float posicao = 0f)
		{
			return StartCoroutine (TestCommons.GetInstance.scrollParaEsquerdaInternal(nome, posicao));
		}

		/// <summary>
		/// With true, "CollectTokens(Clone)" is destroyed before the capture so it does not appear
		/// in the image.
		/// </summary>
		public Coroutine TiraScreenshot(bool matarModalCollect = true)
		{
			return StartCoroutine (TestCommons.GetInstance.TiraScreenshotInternal (matarModalCollect));
		}

        /// <summary>
        /// Finds a "LevelText" whose text is the group number and presses its grandparent. After 3
        /// s it finds the "LevelText" reading "Puzzle &lt;n&gt;" and presses the first Button under
        /// that text's parent. For grupo 2 and puzzle 5 it matches "2", then "Puzzle 5". Every
        /// match is pressed. If nothing matches, the code still goes on to wait for the "Puzzle"
        /// scene.
        /// </summary>
        public IEnumerator AbrePuzzle(int grupo, int puzzle)
        {
            Text[] texts = Object.FindObjectsOfType<Text>();
            foreach (Text text in texts)
            {
                if (text.text.Equals(grupo.ToString()) && text.gameObject.name.Equals("LevelText"))
                {
                    yield return Press(text.transform.parent.parent.gameObject);
                }
            }

            yield return new WaitForSeconds(3.0f);

            texts = Object.FindObjectsOfType<Text>();
            foreach (Text text in texts)
            {
                if (text.text.Equals("Puzzle " + puzzle.ToString()) && text.gameObject.name.Equals("LevelText"))
                {
                    yield return Press(text.transform.parent.gameObject.GetComponentInChildren<Button>().gameObject);
                }
            }

            // Returns only after the Puzzle scene is loaded and its preloader clone is gone.
            yield return WaitFor(new SceneLoaded("Puzzle"));
            yield return WaitFor(new ObjectDisappeared("Preloader(Clone)"));
        }

        public IEnumerator CompletaPuzzle()
        {
            yield break;
        }
    }
}
