/*
 * Highlights the report-word button by copying it into this overlay on its own spot and placing
 * the pointing hand over its right side; the OK button destroys the overlay.
 */
using Velrolia.CodyCross.Controller.Sound;
using System.Collections;
using UnityEngine;

namespace Velrolia.CodyCross.Controller.JogadaGuiada
{
    public class JogadaGuiadaReportWordController : MonoBehaviour
    {
        [SerializeField] private GameObject CodyHand;

        public void StartGuide(GameObject btnReportWord)
        {
            StartCoroutine(StartGuideCoroutine(btnReportWord));
        }

        private IEnumerator StartGuideCoroutine(GameObject btnReportWord)
        {
            // Waits one frame before copying, so the button's position is read a frame later.
            yield return null;

            var btn = Instantiate(btnReportWord, this.transform, true);
            btn.transform.position = btnReportWord.transform.position;

            CodyHand.transform.SetAsLastSibling();
            float btnWidth = btn.GetComponent<RectTransform>().rect.width;

            // The hand sits a quarter of the button's width right of its centre, converted to
            // world units by the canvas scale factor.
            CodyHand.transform.position = new Vector2(btnReportWord.transform.position.x + btnWidth / 4 * SceneController.Current.GetCanvasScaleFactor(), btnReportWord.transform.position.y);
        }

        public void OnOkClick()
        {
            EndGuide();
        }

        public void EndGuide()
        {
            Destroy(this.gameObject);
        }
    }
}
