/*
 * Forwards press and release on the question area to the CifraController's OnQuestionDown and
 * OnQuestionUp.
 */
using Velrolia.CodyCross.Service;
using UnityEngine;
using UnityEngine.UI;
using Localizable = Velrolia.CodyCross.Util.Localizable.Localizable;
using UnityEngine.EventSystems;

namespace Velrolia.CodyCross.Controller.Puzzle
{
    public class CifraQuestionController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {

        /// <summary>
        /// Must be assigned in the inspector, since both handlers call it directly.
        /// </summary>
        [SerializeField] private CifraController CifraController;

        public void OnPointerDown(PointerEventData eventData)
        {
            CifraController.OnQuestionDown();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            CifraController.OnQuestionUp();
        }
    }
}
