/*
 * Shows a collapsible nag on the map that cycles through server-provided pack promotion strings,
 * but only when paid packs are available for the player's group. Start loads the strings or
 * deactivates the object, and Init decides whether to open the nag after SecondsToOpen and records
 * that it was seen. Show expands the nag through an Animator trigger and starts a sweep loop.
 * Animation events then call OnSweepStart, OnTextTransparent, which swaps in the enumerator's
 * current string, and OnSweepOver, which either schedules the next sweep or schedules Hide. After
 * one full pass AlreadyPlayed is set, and tapping while the nag is open loads the pack collection
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Velrolia.CodyCross.Controller.Loading;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Controller.PuzzlePack;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Coroutine;
using LiteDB;
using Stores.Purchasing.Interop.iOS;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Map
{
    public class PacksNagController : MonoBehaviour
    {
        [SerializeField]
        private Text NagText;

        [SerializeField] 
        private Image Dibz;
        
        private bool IsOpen;
        private bool AlreadyPlayed;
        
        private List<string> NagTextStrings;
        private string LastNagTextString;
        
        private IEnumerator DibbzCoroutine;
        private IEnumerator<string> NagTextStringsEnumerator;

        private float SecondsToOpen;
        private float SecondsBetweenWords;

        private void Start()
        {
            if (LanguageService.PacksPagosDisponiveisComGrupoAB())
            {
                NagTextStrings = ServerStringService.GetStringListForPrefix("map_puzzlepack_call_");
                // The last entry is what Show displays on every replay after the first full pass.
                LastNagTextString = NagTextStrings[NagTextStrings.Count-1];
                SecondsToOpen = 4f;
                SecondsBetweenWords = 4f;
            }
            else
            {
                gameObject.SetActive(false);
                return;
            }
        }

        public void Init()
        {
            bool PacksPagos = LanguageService.PacksPagosDisponiveisComGrupoAB();
            bool EntrouNaColecaoDePacks = UserDefaultsService.HasPlayerEnteredPackCollectionScreen();
            int HorasSemNag = UserDefaultsService.GetHoursSinceLastPackNagShow();
            int HorasQueEstaDemorando = ConfigService.GetGlobalSettings().MapPackNagShowDelayInHours;
            
            if (PacksPagos)
            {
                // The nag shows when the player has never entered the pack collection screen, or
                // when at least MapPackNagShowDelayInHours have passed since the last show. For
                // example, with a delay of 24, 30 hours elapsed shows it and 10 hours does not.
                if (!EntrouNaColecaoDePacks || (EntrouNaColecaoDePacks && HorasSemNag >= HorasQueEstaDemorando))
                {
                    // The nag is marked as seen here, before the delayed Show actually runs.
                    UserDefaultsService.SetPackNagSeen();
                    StartCoroutine(this.RunDelayed(SecondsToOpen, Show));
                }
                else
                {
                    return;
                }
            }
            
        }

        private void Show()
        {
            if (!LanguageService.PacksPagosDisponiveisComGrupoAB())
            {
                return;
            }
            
            // Keeps expand_nag from firing again while the nag is already expanded, for example
            // when a tap races the delayed open.
            if (IsOpen)
            {
                return;
            }
            GetComponent<Animator>().SetTrigger("expand_nag");

            IsOpen = true;
                        
            // Replays skip the sweep cycle: the last string stays up and the nag collapses itself
            // after eight seconds.
            if (AlreadyPlayed)
            {
                NagText.text = LastNagTextString;
                DibbzCoroutine = this.RunDelayed(8f, () => {
                    Hide();
                });
                StartCoroutine(DibbzCoroutine);
                return;
            }
            
            // Only the first sweep is scheduled here, after SecondsBetweenWords; later sweeps are
            // chained from OnSweepOver.
            DibbzCoroutine = this.RunDelayed(SecondsBetweenWords, () => {
                GetComponent<Animator>().SetTrigger("dibz_sweep");
            });
            StartCoroutine(DibbzCoroutine);

            // The enumerator is moved onto the first string for display, then advanced once more
            // so Current already holds the next string when OnTextTransparent swaps text
            // mid-sweep. For [A, B, C], A shows now, B after the first sweep and C after the
            // second.
            NagTextStringsEnumerator = NagTextStrings.GetEnumerator();
            NagTextStringsEnumerator.MoveNext();
            NagText.text = NagTextStringsEnumerator.Current;
            NagTextStringsEnumerator.MoveNext();
        }

        private void Hide()
        {
            if (!IsOpen)
            {
                return;
            }
            GetComponent<Animator>().SetTrigger("collapse_nag");
            IsOpen = false;
        }

        public void OnClick()
        {
            // The first tap on a collapsed nag only expands it; only a tap while it is open
            // navigates.
            if (IsOpen)
            {
                AnalyticsService.MapPackCollection();
                GameManager.Instance.LoadScene<PuzzlePackCollectionSceneData>(new PuzzlePackCollectionSceneData());
            }
            else
            {
                Show();
            }
        }

        public void OnSweepStart()
        {
            Dibz.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        public void OnTextTransparent()
        {
            // Flips Dibz horizontally and shows the enumerator's Current, which Show or
            // OnSweepOver has already advanced.
            Dibz.transform.localScale = new Vector3(-1f, 1f, 1f);
            NagText.text = NagTextStringsEnumerator.Current;
        }

        public void OnSweepOver()
        {
            // Advancing here sets up the string the next OnTextTransparent will show. When the
            // list runs out, the nag hides four seconds later and every later Show takes the
            // replay path.
            if (NagTextStringsEnumerator.MoveNext())
            {
                DibbzCoroutine = this.RunDelayed(4f, () => {
                    GetComponent<Animator>().SetTrigger("dibz_sweep");
                });
                StartCoroutine(DibbzCoroutine);
            }
            else
            {
                StopCoroutine(DibbzCoroutine);
                StartCoroutine(this.RunDelayed(4f, Hide));
                AlreadyPlayed = true;
            }
        }
    }
}
