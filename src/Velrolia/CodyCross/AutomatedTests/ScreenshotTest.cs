/*
 * Captures screenshots of the app's modals and store screens as they look on a new install. The
 * setup deletes the local LiteDB.db and loads Launch. It skips the intro, finishes the guided
 * first puzzle by calling its completion handler directly, and clears the objects that carry over
 * before reloading Launch. The test then opens each modal through the TestNavigator on "_UIRoot",
 * captures it without removing the collect popup, and closes it. Screenshot naming comes from the
 * TestCommons singleton, and this class never sets it, so captures use whatever name, prefix and
 * counter the singleton already holds.
 */
using Velrolia.CodyCross.Controller.Puzzle;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.AutomatedTests {
    class ScreenshotTest : UITest {
        private TestCommons tc;

        public ScreenshotTest() { }

        [UISetUpAttribute]
        public IEnumerable Init() {
            tc = TestCommons.GetInstance;

            // Delete a database, deixando como se tivessemos acabado de instalando o app
            if (System.IO.File.Exists( UnityEngine.Application.persistentDataPath + "/LiteDB.db" ))
                System.IO.File.Delete( UnityEngine.Application.persistentDataPath + "/LiteDB.db" );

            yield return LoadScene( "Launch" );
            yield return WaitFor( new ObjectAppeared( "SkipButton" ) );
            yield return Press( "SkipButton" );

            //// Completa o primeiro puzzle

            yield return WaitFor( new ObjectAppeared( "JogadaGuiadaGameplay(Clone)" ) );
            // Calling the handler directly completes the guided puzzle with no input.
            GameObject.Find( "Puzzle" ).GetComponent<PuzzleController>().OnCompleteTourFinish();
            // The persistent objects are destroyed, and a frame is allowed to pass, before Launch
            // reloads; otherwise the old ones would still exist in the new scene.
            object[] gos = Object.FindObjectsOfType( typeof( GameObject ) );
            for (int i = 0; i < gos.Length; i++) {
                if (((GameObject)gos[i]).name == "GameManager" || ((GameObject)gos[i]).name == "GAv4(Clone)") {
                    Object.Destroy( (GameObject)gos[i] );
                }
            }

            yield return null;

            yield return LoadScene( "Launch" );
        }

        [UITearDownAttribute]
        public IEnumerable Reset() {
            object[] gos = Object.FindObjectsOfType( typeof( GameObject ) );

            for (int i = 0; i < gos.Length; i++) {
                if (((GameObject)gos[i]).name == "GameManager" || ((GameObject)gos[i]).name == "GAv4(Clone)") {
                    Object.Destroy( (GameObject)gos[i] );
                }
            }
            yield return null;
        }

        [UITestAttribute]
        public IEnumerable TiraScreenshotsDasModais()
        {
            // Whichever of the two buttons shows up first ends the wait.
            yield return WaitFor( delegate () { if (GameObject.Find( "btnPlay" ) != null || GameObject.Find( "btnStoryMode" ) != null) return true; return false; } );

            // Every later step reads TestNavigator from this object, so "_UIRoot" must exist here.
            GameObject go = GameObject.Find( "_UIRoot" );

            // Pega configurações
            go.GetComponent<TestNavigator>().AbreModalSetting();
            // false keeps "CollectTokens(Clone)" in place for the capture.
            yield return TiraScreenshot( false );
            yield return Press( "BtnBackSideMenu" );

            yield return Press( "BtnMenu" );
            yield return WaitFor( new ObjectAppeared( "BackButton" ) );
            yield return TiraScreenshot( false );
            yield return Press( "BackButton" );

            // Pega Dia a Dia
            go.GetComponent<TestNavigator>().AbreScreenDailyChallenge();

            // Selects item 6 of the "ScrollerDay" picker before capturing.
            yield return scrollParaIndice( "ScrollerDay", 6 );
            yield return TiraScreenshot( false );
            yield return Press( "BtnMenuBottomLeft_Mapa" );

            // Pega Ajuda Cody
            go.GetComponent<TestNavigator>().AbreModalCodyHelp();
            // The default index is 0, so the Cody help modal is captured at items 0, 1 and 2 in
            // turn.
            yield return scrollParaIndice( "ScrollerDay" );
            yield return TiraScreenshot( false );
            yield return scrollParaIndice( "ScrollerDay", 1 );
            yield return TiraScreenshot( false );
            yield return scrollParaIndice( "ScrollerDay", 2 );
            yield return TiraScreenshot( false );
            yield return Press( go.GetComponent<TestNavigator>().btnBackAjudaCody );

            // Pega Tokens
            go.GetComponent<TestNavigator>().AbreModalMenuTokens();
            yield return TiraScreenshot( false );
            yield return Press( go.GetComponent<TestNavigator>().btnBackMenuTokens );

            // Pega Leaderboard
            go.GetComponent<TestNavigator>().AbreModalLeaderboard();
            // The leaderboard is found by its object name: first scrolled to the top (vertical
            // position 1), then moved to picker items 1 and 2. The index moves need a
            // PickerScrollViewController on the same object.
            yield return scrollParaCima( go.GetComponent<TestNavigator>().scrollRectLeaderboard.gameObject.name );
            yield return TiraScreenshot( false );
            yield return scrollParaIndice( go.GetComponent<TestNavigator>().scrollRectLeaderboard.gameObject.name, 1 );
            yield return TiraScreenshot( false );
            yield return scrollParaIndice( go.GetComponent<TestNavigator>().scrollRectLeaderboard.gameObject.name, 2 );
            yield return TiraScreenshot( false );
            yield return Press( go.GetComponent<TestNavigator>().btnBackLeaderboard );

            // Pega Missões
            go.GetComponent<TestNavigator>().AbreModalMission();
            yield return TiraScreenshot( false );
            yield return Press( go.GetComponent<TestNavigator>().btnBackMision );

            // Pega Cores
            go.GetComponent<TestNavigator>().AbreModalCores();
            yield return TiraScreenshot( false );
            yield return Press( go.GetComponent<TestNavigator>().btnBackCores );

            // Pega Conquistas
            go.GetComponent<TestNavigator>().AbreModalAchievement();
            yield return TiraScreenshot( false );
            yield return Press( go.GetComponent<TestNavigator>().btnBackAchievement );

            // When the modals were opened over the Puzzle scene, the puzzle is finished and the
            // test returns home to reach the screens that follow completion.
            if (Application.loadedLevelName.Equals( "Puzzle" )) {
                // Finaliza esse puzzle para pegar os Prints pós-finalização
                yield return WaitFor( new ObjectAppeared( "JogadaGuiadaGameplay(Clone)" ) );
                GameObject.Find( "Puzzle" ).GetComponent<PuzzleController>().OnCompleteTourFinish();

                yield return Press( "BackHomeButton" );
            }

            yield return WaitFor( delegate () { if (GameObject.Find( "btnPlay" ) != null || GameObject.Find( "btnStoryMode" ) != null) return true; return false; } );

            // Pega o IAB da Capa
            yield return WaitFor( new ObjectAppeared( "BtnPremiumContent" ) );
            // onClick.Invoke runs the button's listeners directly, with no pointer events.
            GameObject.Find( "BtnPremiumContent" ).GetComponent<Button>().onClick.Invoke();
            yield return WaitFor( new ObjectAppeared( "StoreContainer(Clone)" ) );
            yield return TiraScreenshot( false );
            yield return Press( "BtnCloseStore" );
            // Waiting for the store to close keeps the next step from finding its leftover
            // objects.
            yield return WaitFor( new ObjectDisappeared( "StoreContainer(Clone)" ) );

            // Pega o IAB do Modal de Collect
            go.GetComponent<TestNavigator>().AbreModalMenuTokens();
            yield return WaitFor( new ObjectAppeared( "ModalTokenPopup(Clone)" ) );
            GameObject.Find( "BtnCollectMenuTokens" ).GetComponent<Button>().onClick.Invoke();
            yield return WaitFor( new ObjectAppeared( "BtnIAB" ) );
            GameObject.Find( "BtnIAB" ).GetComponent<Button>().onClick.Invoke();
            yield return WaitFor( new ObjectAppeared( "StoreContainer(Clone)" ) );
            yield return TiraScreenshot( false );
            yield return Press( "BtnCloseStore" );
            yield return WaitFor( new ObjectDisappeared( "StoreContainer(Clone)" ) );
        }

        /// <summary>
        /// Vertical normalized position 0 is the bottom and 1 the top; each wrapper runs the
        /// singleton's coroutine on this test object.
        /// </summary>
        public Coroutine scrollParaBaixo(string nome, float posicao = 0f)
        {
            return StartCoroutine(TestCommons.GetInstance.scrollParaBaixoInternal(nome, posicao));
        }

        public Coroutine scrollParaIndice(string nome, int indice = 0)
        {
            return StartCoroutine(TestCommons.GetInstance.scrollParaIndiceInternal(nome, indice));
        }

        public Coroutine scrollParaCima(string nome, float posicao = 1f)
        {
            return StartCoroutine(TestCommons.GetInstance.scrollParaCimaInternal(nome, posicao));
        }

        public Coroutine TiraScreenshot(bool matarModalCollect = true)
        {
            return StartCoroutine(TestCommons.GetInstance.TiraScreenshotInternal(matarModalCollect));
        }
    }
}
