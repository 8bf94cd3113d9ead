/*
 * Shows one achievement popup. Setup fills the name, description and coin reward text, then loads
 * the badge sprite asynchronously by the achievement's identifier. On Start it waits five seconds
 * and fires the animator's hide trigger, then waits out a clip's length. After that it tells the
 * list controller the notification is out and destroys its own GameObject.
 */
using UnityEngine;
using System.Collections;
using Velrolia.CodyCross.Domain;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Achievement
{
    class AchievementNotificationController : MonoBehaviour
    {
        [SerializeField]
        private Image Icon;
        [SerializeField]
        private Text Name;
        [SerializeField]
        private Text Decription;
        [SerializeField]
        private Text RewardAmount;

        private Animator Animator { get; set; }

        public void Setup(Velrolia.CodyCross.Domain.Achievement achievement)
        {
            Name.text = achievement.Nome;
            Decription.text = achievement.Descricao;
            RewardAmount.text = "+" + achievement.CoinsReward;

            string badge = ResourcesHash.Sprite.Achievements[achievement.Identificador];
            StartCoroutine(LoadBadgeResource(badge));
        }

        private IEnumerator LoadBadgeResource(string badge)
        {
            ResourceRequest request = Resources.LoadAsync<Sprite>(badge);
            yield return request;

            // The as cast leaves sprite null if the asset is missing or isn't a Sprite, and the
            // Icon is then cleared.
            Sprite sprite = request.asset as Sprite;

            Icon.sprite = sprite;
        }

        void Start()
        {
            Animator = GetComponent<Animator>();
            StartCoroutine(SetToHideCoroutine());
        }

        IEnumerator SetToHideCoroutine()
        {
            yield return new WaitForSeconds(5.0f);
            Animator.SetTrigger("hide");
            // Index 1 of the controller's clip list sets the second wait, so the controller must
            // hold at least two clips or this throws.
            yield return new WaitForSeconds(Animator.runtimeAnimatorController.animationClips[1].length);
            //hide
            AchievementNotificationListController.Instance.AchievementNotificationOut();
            Destroy(this.gameObject);
        }
    }
}
