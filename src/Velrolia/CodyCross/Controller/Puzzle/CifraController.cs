/*
 * Builds and drives the on-screen row for one Cifra of a puzzle. Setup links the Cifra back to
 * this controller, spawns one slot object per domain slot, sizes the question box from the slot
 * height, and picks the box's sprite or orientation from the row's position. Clicks on the row go
 * to the PuzzleController. Pressing and holding the question for half a second opens a zoomed hint
 * and selects this Cifra. UpdateUI recolours the question box from the current selection state and
 * does nothing until Setup has assigned a Cifra.
 */
using System.Collections;
using System.Collections.Generic;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Domain.Interface;
using UnityEngine;
using Velrolia.CodyCross.Extensions;
using UnityEngine.UI;
using Velrolia.CodyCross.Util.Coroutine;

namespace Velrolia.CodyCross.Controller.Puzzle
{
    public class CifraController : MonoBehaviour, ICifraController
    {
        public GameObject slot;
        public AudioClip clickSound;
        public AudioClip wrongAnswerSound;

        public RectTransform questionContainer;
        public Image questionImage;
        public Text questionText;
        public Color questionBgNormal;
        public Color questionBgHighlight;
        public Color questionTextNormal;
        public Color questionTextHighlight;

        public Text debugStateText;
        
        [HideInInspector]
        public bool complete;
        /// <summary>
        /// Pending delayed hint-zoom routine from the last press, kept so a new press or a release
        /// can stop it.
        /// </summary>
        private IEnumerator HintZoomCoroutine;

        public Cifra Cifra { get; private set; }
        private PuzzleController PuzzleController { get; set; }
        public List<SlotController> SlotsControllers { get; private set; }
        
        private void OnDestroy()
        {
            PuzzleController = null;
            slot = null;
            // Drops references to the spawned slot controllers by swapping in an empty list.
            SlotsControllers = new List<SlotController>();
        }

        private void Awake()
        {
            // The Inspector values for the four question colours are replaced here by fixed hex
            // colours on wake.
            questionBgNormal = ColorExtension.FromHexString(default(Color), "#1d005e");
            questionBgHighlight = ColorExtension.FromHexString(default(Color), "#224ca6");
            questionTextNormal = ColorExtension.FromHexString(default(Color), "#ffffff");
            questionTextHighlight = ColorExtension.FromHexString(default(Color), "#ffde00");
        }

        public void Setup(
            PuzzleController puzzleController,
            Domain.Puzzle puzzle,
            Cifra cifra,
            float cifraWidth,
            float questionWidth,
            float slotWidth)
        {
            PuzzleController = puzzleController;
            // Init runs before the Cifra is stored, with this controller and the puzzle passed in.
            cifra.Init(this, puzzle);
            Cifra = cifra;
            SlotsControllers = new List<SlotController>();
            
            questionText.text = Cifra.Dica;
            // Ends up holding the height derived from the last slot spawned, e.g. slotWidth 100
            // with aspect ratio 0.8 gives 125; stays 0 when there are no slots.
            float slotHeight = 0;
            foreach (var slotCifra in Cifra.Slots)
            {
                var slotInstance = Instantiate(slot);
                // Passing false keeps the prefab's local layout values instead of preserving its
                // world position under the new parent.
                slotInstance.transform.SetParent(transform, false);
                var rectTransform = slotInstance.GetComponent<RectTransform>();
                rectTransform.sizeDelta = new Vector2(slotWidth, rectTransform.rect.height);
                slotHeight = slotWidth / slotInstance.GetComponent<AspectRatioFitter>().aspectRatio;
                var controller = slotInstance.GetComponent<SlotController>();
                controller.Setup(puzzleController, this, cifra, slotCifra);
                SlotsControllers.Add(controller);
            }

            // A zero or negative question width hides the question box entirely.
            if (questionWidth <= 0)
            {
                questionContainer.gameObject.SetActive(false);
            }
            else
            {
                questionContainer.sizeDelta = new Vector2(questionWidth, slotHeight);
                // Row 0 keeps its sprite, rows between the first and last clear it, and the last
                // row (Indice at Count - 1 or beyond) has its image flipped 180 degrees about X.
                // For example, with 5 cifras, Indice 2 clears and Indice 4 flips.
                if (Cifra.Indice > 0)
                {
                    if (Cifra.Indice < puzzle.Cifras.Count - 1)
                    {
                        questionImage.sprite = null;
                    }
                    else
                    {
                        questionImage.rectTransform.rotation = Quaternion.Euler(180f, 0, 0);
                    }
                }

                questionContainer.gameObject.SetActive(true);
            }
        }

        public void OnClick()
        {
            // Passes this row's GameObject, so the PuzzleController identifies the row by its
            // object.
            PuzzleController.OnCifraClick(gameObject);
        }

        public void OnQuestionDown()
        {
            // A press while an earlier one is pending or zoomed cancels it and hides the zoom
            // before starting over.
            if (HintZoomCoroutine != null)
            {
                StopCoroutine(HintZoomCoroutine);
                    
                PuzzleController.HideHintZoom();
            }
                
            // The zoom and the selection happen only if the press lasts 0.5 seconds, since
            // OnQuestionUp stops this routine on release.
            HintZoomCoroutine = this.RunDelayed(0.5f, () =>
            {
                PuzzleController.ShowHintZoom(questionText, transform.localPosition.y);
                PuzzleController.Puzzle.SelecionarCifra(Cifra, true);
            });
                
            StartCoroutine(HintZoomCoroutine);
        }

        public void OnQuestionUp()
        {
            StopCoroutine(HintZoomCoroutine);
            
            PuzzleController.HideHintZoom();
        }

        public void UpdateUI()
        {
            if (Cifra == null)
            {
                return;
            }
            
            // The box is highlighted only while this Cifra has a selected slot and the puzzle's
            // main answer is not the selection.
            if (Cifra.SlotSelecionado != null && !Cifra.Puzzle.RespostaPrincipalSelecionada)
            {
                questionImage.color = questionBgHighlight;
                questionText.color = questionTextHighlight;
            }
            else
            {
                questionImage.color = questionBgNormal;
                questionText.color = questionTextNormal;
            }
        }
    }
}
