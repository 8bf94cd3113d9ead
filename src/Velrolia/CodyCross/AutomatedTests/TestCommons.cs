/*
 * A shared singleton for UI tests that holds screenshot naming state and helper coroutines. The
 * helpers set ScrollRect positions, select picker items, save a screenshot, and save player
 * progress. Each helper acts once, then yields a WaitForFixedUpdate, so a caller that starts it as
 * a coroutine resumes after the next physics step. Because one instance serves every test class,
 * the name, prefix and counter persist between tests until a test sets them.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Velrolia.CodyCross.AutomatedTests
{
    public sealed class TestCommons : UITest
    {
		/// <summary>
		/// Goes up by one after each capture; callers reset it to start numbering over.
		/// </summary>
		public int numeroScreenshot = 0;
		public string nomeScreenshot = string.Empty;
		public string abreviacao = string.Empty;

        private TestCommons() { }
        /// <summary>
        /// Built once when the type is initialized; the private constructor blocks any other
        /// instance.
        /// </summary>
        private static readonly TestCommons instance = new TestCommons();

        public static TestCommons GetInstance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Finds the object by name and sets its ScrollRect's vertical position (0 bottom, 1 top).
        /// A missing object or ScrollRect throws.
        /// </summary>
        public IEnumerator scrollParaBaixoInternal(string nome, float posicao = 0f)
        {
            GameObject.Find(nome).GetComponent<ScrollRect>().verticalNormalizedPosition = posicao;
            yield return new WaitForFixedUpdate();
        }

        public IEnumerator scrollParaIndiceInternal(string nome, int indice)
        {
            // The valid index range is whatever the picker on the named object accepts.
            PickerScrollViewController pickerView = GameObject.Find(nome).GetComponent<PickerScrollViewController>();
            pickerView.ChangeSelectedItem(indice);
            yield return new WaitForFixedUpdate();
        }

        public IEnumerator scrollParaCimaInternal(string nome, float posicao = 1f)
        {
            GameObject.Find(nome).GetComponent<ScrollRect>().verticalNormalizedPosition = posicao;
            yield return new WaitForFixedUpdate();
        }

        /// <summary>
        /// For nomeScreenshot "PassaPorTodosOsMapas", abreviacao "pptom" and numeroScreenshot 3,
        /// the file is Screenshots/PassaPorTodosOsMapas/pptom3.png and the counter becomes 4.
        /// </summary>
        public IEnumerator TiraScreenshotInternal(bool matarModalCollect)
        {
            if (matarModalCollect)
                Object.Destroy(GameObject.Find("CollectTokens(Clone)"));

            string path = Application.persistentDataPath + "/";
            // Both folders are created first because ScreenCapture does not create missing
            // directories.
            if (!Directory.Exists(path + "Screenshots"))
                Directory.CreateDirectory(path + "Screenshots");

			if (!Directory.Exists(path + "Screenshots/" + nomeScreenshot))
				Directory.CreateDirectory(path + "Screenshots/" + nomeScreenshot);

			// Folders are created under persistentDataPath; mobile resolves the relative capture path
			// there, other platforms get it prefixed with persistentDataPath.
			path = "Screenshots/" + nomeScreenshot + "/" + abreviacao + numeroScreenshot + ".png";
			string capturePath = Application.isMobilePlatform ? path : Application.persistentDataPath + "/" + path;
            // The counter is raised after the path is built, so this capture keeps the old number.
            numeroScreenshot++;
            // Unity saves the image at the end of the frame, not at this call.
            ScreenCapture.CaptureScreenshot(capturePath);
            Debug.Log("[SCREENSHOT] " + path);

            yield return new WaitForFixedUpdate();
        }

		/// <summary>
		/// Horizontal normalized position: 0 is the left edge and 1 the right.
		/// </summary>
		internal IEnumerator scrollParaDireitaInternal(string nome, float posicao = 1f)
		{
			GameObject.Find(nome).GetComponent<ScrollRect>().horizontalNormalizedPosition = posicao;
			yield return new WaitForFixedUpdate();
		}

		internal IEnumerator scrollParaEsquerdaInternal(string nome, float posicao = 0f)
		{
			GameObject.Find(nome).GetComponent<ScrollRect>().horizontalNormalizedPosition = posicao;
			yield return new WaitForFixedUpdate();
		}

        /// <summary>
        /// Loads the world with number indiceMundo in the current language through a new repository
        /// session, then saves the given group and phase as the player's progress.
        /// </summary>
        public void AvancaProgresso(int indiceMundo, int indiceGrupo, int indiceFase)
        {
            Domain.Mundo mundo = new DataMapper.Repository.MundoRepository( new DataMapper.Session() )
                .GetMundoByNumeroAndLanguage( indiceMundo , Service.LanguageService.GetLanguage().Id );

            Service.PlayerService.SalvarProgresso(mundo, indiceGrupo, indiceFase);
        }
    }
}
