/*
 * Drives the map modal that lists the levels of one group, using a pool of five cells built once.
 * Init creates and stacks the cells, applies the tablet layout and parks the modal off-screen.
 * Show or ShowInstant moves it back to the origin and fills the cells from the group and the
 * player's progress. It then either plays a DOTween intro that ends in ShowBackground and the
 * staggered ShowContent coroutine, or sets the final state at once. Hide fades the CanvasGroup out
 * and parks the view again, so the next animated Show must restore alpha. ShowTickFor and
 * OnFinishShowingTick let a just-finished level animate its tick and, when the whole group is
 * done, close the modal and report the group to MapSceneController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Util.Device;
using Velrolia.CodyCross.Util;
using Velrolia.CodyCross.Util.Localizable;
using DG.Tweening;
using Velrolia.CodyCross.Extensions;
using Device = Velrolia.CodyCross.Util.Device.Device;

namespace Velrolia.CodyCross.Controller.Map
{
    public class ModalFasesController : BackableMonoBehaviour
    {
        [HeaderAttribute("Prefabs")]
        public GameObject ModalFasesCellPrefab;

        /// <summary>
        /// Set in Init; progress queries, sounds, play requests and the off-screen offset all go
        /// through it, so Init must run before any other method.
        /// </summary>
        MapSceneController mapController = null;

        private RectTransform BodyContentTrans;
        private Text grupoLabel;

        /// <summary>
        /// Created once in Init and reused for every group; Show indexes it by level, so a group
        /// must not have more levels than the pool holds.
        /// </summary>
        private ModalFasesCell[] cells;

        [HideInInspector]
        public bool Open { get; set; }

        private int currentGroupIdx;
        /// <summary>
        /// True only when every level of the shown group is finished and the caller asked to move
        /// the pin; OnFinishShowingTick uses it to decide whether to close.
        /// </summary>
        private bool groupIsComplete;

        /// <summary>
        /// Kept so Hide can kill an intro that is still running.
        /// </summary>
        private Sequence MainShowSequence;

        /// <summary>
        /// Guards OnCloseButton against repeated taps; the private Show clears it.
        /// </summary>
        private bool Closing = false;

        public void Init(MapSceneController controller)
        {
            mapController = controller;

            BodyContentTrans = this.GetComponent<RectTransform>().Find("Body/Content") as RectTransform;
            grupoLabel = this.GetComponent<RectTransform>().Find("Header/BG/GroupName").GetComponent<Text>();

            // Stacks the cells: each cell is placed at the running Y, and the running Y then
            // advances by that cell's Bottom(). So cell 0 sits at 0 and cell 1 at cell 0's
            // Bottom().
            float lastPosY = 0;
            int cellMax = 5;

            cells = new ModalFasesCell[cellMax];
            for (int idx = 0; idx < cellMax; idx++)
            {
                GameObject g = Instantiate<GameObject>(ModalFasesCellPrefab, BodyContentTrans);

                cells[idx] = g.GetComponent<ModalFasesCell>();
                cells[idx].SetupBackground(idx, cellMax);

                g.GetComponent<RectTransform>().localPosition = new Vector3(g.GetComponent<RectTransform>().localPosition.x, lastPosY);

                lastPosY += cells[idx].Bottom();
            }

            if (Device.IsTablet)
            {
                ChangeLayoutForTablet();
            }

            // The object stays active but is moved off-screen; Show brings it back by resetting
            // localPosition, not by toggling activity.
            this.gameObject.SetActive(true);
            Deactivate();
        }

        /// <summary>
        /// Applies fixed tablet sizes to the header, close button, title text and body; it runs
        /// once from Init, so the sizes persist across shows.
        /// </summary>
        private void ChangeLayoutForTablet()
        {
            var viewTransform = this.GetComponent<RectTransform>();
            // Header
            (viewTransform.Find("Header/BG") as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 118);
            (viewTransform.Find("Header/BG") as RectTransform).SetAnchoredPositionY(59);
            (viewTransform.Find("Header/CloseButton") as RectTransform).sizeDelta = new Vector2(50, 50);
            (viewTransform.Find("Header/CloseButton") as RectTransform).anchoredPosition = new Vector2(-38, 25);
            viewTransform.Find("Header/BG/GroupName").GetComponent<Text>().resizeTextMaxSize = 28;

            // Body
            (viewTransform.Find("Body") as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 530);

        }


        /// <summary>
        /// Walks the group's levels in order and stops at the first unfinished one; a group with no
        /// levels counts as complete because the loop never runs.
        /// </summary>
        public bool IsGroupComplete(GrupoDeFases grupo)
        {

            bool isComplete = true;

            int qtdFases = grupo.Fases.Count;
            for (int idx = 0; idx < qtdFases; idx++)
            {
                isComplete = mapController.Progresso.FaseFinalizada(mapController.CurrentWorld, grupo.Indice, idx);
                if (!isComplete)
                {
                    break;
                }
            }

            return isComplete;
        }

        /// <summary>
        /// Opens with no sound, no animation and no PrepareCellsForShow. completedIndex names a
        /// cell whose tick is left hidden so ShowTickFor can animate it later; -1 hides no tick.
        /// </summary>
        public void ShowInstant(GrupoDeFases grupo, int completedIndex = -1, bool shouldMovePin = false)
        {
            this.GetComponent<RectTransform>().localPosition = Vector3.zero;
            Open = true;
            Show(grupo, isAnimating: false, justCompletedIndex: completedIndex, shouldMovePin: shouldMovePin);
        }

        /// <summary>
        /// Animated open: resets the cells and restores the CanvasGroup alpha that Hide faded to 0.
        /// It also enables the content mask and collapses the content to the top 11% of its parent
        /// (anchorMin y 0.89), which the intro later expands.
        /// </summary>
        public void Show(GrupoDeFases grupo, bool shouldMovePin = false)
        {
            PrepareCellsForShow();

            this.GetComponent<CanvasGroup>().alpha = 1;

            BodyContentTrans.GetComponent<RectMask2D>().enabled = true;
            BodyContentTrans.anchorMin = new Vector2(0, 0.89f);
            BodyContentTrans.Translate(1, 0, 0); // Force UI update
            BodyContentTrans.Translate(-1, 0, 0);

            this.GetComponent<RectTransform>().localPosition = Vector3.zero;
            Open = true;

            SoundManager.Instance.PlaySound(mapController.sounds.modalFases);

            Show(grupo, isAnimating: true, justCompletedIndex: -1, shouldMovePin: shouldMovePin);
        }

        private void PrepareCellsForShow()
        {
            for (int idx = 0; idx < cells.Length; idx++)
            {
                cells[idx].PrepareForShow();
            }
        }

        public override ContextPriority Priority
        {
            get { return ContextPriority.INTERNAL; }
        }

        /// <summary>
        /// Shared by both public Show paths. It builds the header title from the localized template
        /// and the group number, then sets up one cell per level from the player's progress in the
        /// current world.
        /// </summary>
        private void Show(GrupoDeFases grupo, bool isAnimating, int justCompletedIndex, bool shouldMovePin = false)
        {
            base.Show();
            Closing = false;

            currentGroupIdx = grupo.Indice;

            grupoLabel.text = String.Format(Localizable.GetTranslation("map_group_levels_title"), grupo.Numero);

            groupIsComplete = IsGroupComplete(grupo) && shouldMovePin;

            int qtdFases = grupo.Fases.Count;
            for (int idx = 0; idx < qtdFases; idx++)
            {
                bool faseCompleta = mapController.Progresso.FaseFinalizada(mapController.CurrentWorld, grupo.Indice, idx);
                cells[idx].Setup(idx, qtdFases, faseCompleta, grupo.Fases[idx].Puzzle, this);
            }

            // limpa as outras que sobraram (ex: poucas fases na página)
            if (qtdFases < 5)
            {
                // Cells past the level count are switched off; for example, a 3-level group turns
                // off cells 3 and 4.
                for (int idx = qtdFases; idx < 5; idx++)
                {
                    cells[idx].DeactivateWholeCell();
                }
            }

            RectTransform viewRT = this.GetComponent<RectTransform>();
            RectTransform bodyBGRT = viewRT.Find("Body/BG") as RectTransform;
            Image bodyBGImage = bodyBGRT.GetComponent<Image>();
            RectTransform headerBGRT = viewRT.Find("Header/BG") as RectTransform;
            Image headerBGImage = headerBGRT.GetComponent<Image>();
            RectTransform headerCloseButtonRT = viewRT.Find("Header/CloseButton") as RectTransform;
            Image headerCloseButtonImage = headerCloseButtonRT.GetComponent<Image>();
            Text GroupNameText = viewRT.Find("Header/BG/GroupName").GetComponent<Text>();

            // Intro timing: part1 starts at 0.1 s and lasts 0.7 s (the header's Y scale is its
            // longest tween), so content is revealed at 0.8 s. part2 then fades the title in and
            // grows the content's anchorMin from 0.89 to 0 over 0.4 s, and ShowBackground fires at
            // 1.2 s.
            if (isAnimating)
            {
                // Reset animable objects states:
                bodyBGRT.localScale = new Vector3(0, 0, 1);
                headerBGRT.localScale = new Vector3(1, 0, 1);
                headerCloseButtonRT.localScale = new Vector3(0, 0, 1);
                headerBGImage.SetAlpha(1);
                headerCloseButtonImage.SetAlpha(1);
                GroupNameText.SetAlpha(0);
                BodyContentTrans.anchorMin = new Vector2(0, 0.89f);
                BodyContentTrans.offsetMin = Vector2.zero;
                BodyContentTrans.gameObject.SetActive(false);

                Sequence part1 = DOTween.Sequence();
                Sequence part2 = DOTween.Sequence();

                MainShowSequence = DOTween.Sequence();

                part1.Insert(0, headerBGRT.DOScaleY(1, 0.70f).SetEase(Ease.InCirc));
                part1.Insert(0.05f, bodyBGRT.DOScale(1, 0.54f).SetEase(Ease.OutCubic));
                // Blendable scale adds one to each axis of the button's zero X/Y scale set above,
                // bringing X and Y to 1.
                part1.Insert(0, headerCloseButtonRT.DOBlendableScaleBy(Vector3.one, 0.3f));
                // Content stays hidden while the backgrounds grow and is re-enabled here with its
                // collapsed anchors reapplied, so part2 always starts from the same layout.
                part1.AppendCallback(delegate
                {
                    BodyContentTrans.gameObject.SetActive(true);
                    BodyContentTrans.Translate(1, 0, 0); // Force UI update
                    BodyContentTrans.Translate(-1, 0, 0);
                    GroupNameText.gameObject.SetActive(true);
                    BodyContentTrans.anchorMin = new Vector2(0, 0.89f);
                    BodyContentTrans.offsetMin = Vector2.zero;
                });
                part2.Insert(0, DOTween.ToAlpha(() => GroupNameText.color, x => GroupNameText.color = x, 1, 0.4f));
                part2.Insert(0, BodyContentTrans.DOAnchorMin(Vector2.zero, 0.40f));

                // Mixa as duas partes:
                MainShowSequence.Insert(0.1f, part1);
                MainShowSequence.Append(part2);
                MainShowSequence.AppendCallback(() => ShowBackground());

                MainShowSequence.PlayForward();
            }
            else
            {
                // The instant path sets every animated element straight to its end state.
                bodyBGRT.localScale = headerBGRT.localScale = headerCloseButtonRT.localScale = Vector3.one;
                this.BodyContentTrans.anchorMin = Vector2.zero;
                this.BodyContentTrans.gameObject.SetActive(true);
                GroupNameText.gameObject.SetActive(true);
                bodyBGImage.SetAlpha(1);
                headerBGImage.SetAlpha(1);
                headerCloseButtonImage.SetAlpha(1);
                GroupNameText.SetAlpha(1);

                for (int idx = 0; idx < qtdFases; idx++)
                {
                    cells[idx].ShowInstant();
                    if (justCompletedIndex == idx)
                    {
                        cells[justCompletedIndex].HideTick();
                    }
                }
            }
        }

		/// <summary>
		/// Plays the tick on one cell; the index must be within the five-cell pool.
		/// </summary>
		public void ShowTickFor(int justCompletedIndex) {
			cells [justCompletedIndex].ShowTickAnimation ();
		}



        /// <summary>
        /// Closes only when groupIsComplete was set for this showing; otherwise the modal stays
        /// open after the tick.
        /// </summary>
        public void OnFinishShowingTick() {
            if (groupIsComplete) {
                Hide();
                mapController.FinishedGroup(currentGroupIdx);
            }
        }

        /// <summary>
        /// Runs at the end of the intro. Turning the mask off stops clipping the cells, and
        /// ShowContent then reveals them.
        /// </summary>
        public void ShowBackground()
        {
            BodyContentTrans.GetComponent<RectMask2D>().enabled = false;

            for (int idx = 0; idx < this.cells.Length; idx++)
            {
                this.cells[idx].GetComponent<RectTransform>().Translate(Vector3.zero); // Force UI update
            }

            StartCoroutine(this.ShowContent());
        }

        /// <summary>
        /// Reveals the cells one at a time, the first after 0.15 s and then one every 0.1 s, so the
        /// fifth appears 0.55 s after ShowBackground.
        /// </summary>
        public IEnumerator ShowContent()
        {
            yield return new WaitForSeconds(0.15f);

            foreach (ModalFasesCell cell in cells)
            {
                cell.Show();
                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Killing the intro here stops its ShowBackground callback from starting the cell reveal
        /// after closing. The 0.3 s fade then parks the view off-screen.
        /// </summary>
        public override void Hide()
        {
            base.Hide();
            Open = false;

            this.GetComponent<CanvasGroup>().DOFade(0, 0.3f).OnComplete(delegate ()
            {
                Deactivate();
            });

            if (MainShowSequence != null && MainShowSequence.IsActive())
            {
                MainShowSequence.Kill();
            }
        }

        internal void Deactivate()
        {
            // Parks the view one screen width to the left in canvas units; for example, 1080
            // pixels at a scale factor of 2 gives x = -540.
            this.GetComponent<RectTransform>().localPosition = new Vector3(-Screen.width / mapController.GetCanvasScaleFactor(), 0, 0);
        }

        public void OnCloseButton()
        {
            if (Closing)
            {
                return;
            }

            AnalyticsService.CrashlyticsLog("[MAP] Clicked close for ModalDeFases for group " + currentGroupIdx + " in " + LanguageService.GetLanguage().Nome);

            // Set before hiding, so taps during the 0.3 s fade are ignored until the next Show.
            Closing = true;
            AnalyticsService.MapLevelGroupClose(currentGroupIdx);
            this.Hide();
        }

        /// <summary>
        /// Adds the shown group's index to the cell's puzzle and position before passing the
        /// request to the map controller.
        /// </summary>
        public void OnPlayButton(Guid puzzleGUID, int cellIdx)
        {
            mapController.OnPlayButton(puzzleGUID, currentGroupIdx, cellIdx);
        }

        public override void OnBack()
        {
            AnalyticsService.CrashlyticsLog("[ModalFases] Close Modal Fases");
            this.Hide();
        }
    }
}
