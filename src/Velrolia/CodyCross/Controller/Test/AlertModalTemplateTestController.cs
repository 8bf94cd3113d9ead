/*
 * Test scene whose public methods each open one modal so its layout and callbacks can be checked.
 * Generic alerts go through AlertModalManager, menu screens through ModalMenuManager, the
 * difficulty, new-pack and feedback modals through serialized references, and the GDPR and
 * subscription modals are loaded at run time. Loaded modals arrive through a callback and are put
 * under ModalContainer before they are shown. The controller also acts as the subscription
 * purchase listener, and Init clears the music before marking the scene ready.
 */
using Velrolia.CodyCross.Controller.Map;
using Velrolia.CodyCross.Controller.Modal;
using Velrolia.CodyCross.Controller.Modal.Collect;
using Velrolia.CodyCross.Controller.Modal.Gdpr;
using Velrolia.CodyCross.Controller.Modal.Subscription;
using Velrolia.CodyCross.Controller.PuzzlePack;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util;
using System;
using UnityEngine;
using UnityEngine.UI;
using static Velrolia.CodyCross.Controller.Modal.Subscription.ModalSubscriptionController;

namespace Velrolia.CodyCross.Controller.Test
{
    public class AlertModalTemplateTestController : SceneController<AlertModalTemplateTestSceneData>, IModalSubscriptionPurchaseListener
    {
        /// <summary>
        /// Object passed to ShowContent as the modal's body.
        /// </summary>
        public GameObject modalContent;

        [SerializeField] private ModalDifficulty ModalInvitePuzzlePacks;
        [SerializeField] private ModalNewPacks ModalNewPacks;
        [SerializeField] private ModalPuzzleFeedbackController ModalPuzzleFeedback;

        /// <summary>
        /// Parent for the modals loaded at run time.
        /// </summary>
        [SerializeField] private Transform ModalContainer;

        public void GdprModal()
        {
            ModalGdprController.Load(this, (modalGdpr) =>
            {
                // SetParent with false keeps the modal's local position, rotation and scale, so it
                // is placed relative to the container and not at its previous world position.
                modalGdpr.transform.SetParent(ModalContainer, false);
                modalGdpr.Show(false, () =>
                {
                });
            });
        }

        public void TextoSimples()
        {
            // Both the confirm callback and the default callback only hide the modal, so every way
            // of closing it ends the same way.
            AlertModalManager.Instance.ShowText(
                "Teste Modal - Texto Simples",
                "modal com texto simples",
                "texto simples",
                (modal) => { modal.Hide(); },

                true, // dois botoes
                false, 0, false, // sem timer

                (modal) => { modal.Hide(); }, // default fecha modal

                null, null,

                "texto simples opt 1",

                string.Empty, string.Empty, // textos de botao nao usado
                false // sem blur
                );
        }

        public void ConteudoGameObject()
        {
            // Same settings as TextoSimples, but the body is the modalContent object instead of a
            // string.
            AlertModalManager.Instance.ShowContent(
                "Teste Modal - Conteudo GameObject",
                "modal com gameObject de conteudo",

                modalContent,

                (modal) => { modal.Hide(); },

                true, // dois botoes
                false, 0, false, // sem timer

                (modal) => { modal.Hide(); }, // default fecha modal

                null, null,

                "gameObject de conteudo opt 1",

                string.Empty, string.Empty, // textos de botao nao usado
                false // sem blur
                );
        }

        public void RateMyApp()
        {
            RateMyAppController.Start();
        }

        public void NoInternetComRetry()
        {
            // Supplies both the OK and the retry callback; each only prints which one ran.
            AlertModalManager.Instance.ShowNoInternetModal(
                () => { MonoBehaviour.print("no internet com retry OK"); },
                () => { MonoBehaviour.print("no internet com retry RETRY"); }
                );
        }

        public void NoInternetSemRetry()
        {
            // Only the first callback is given, covering the variant without a retry action.
            AlertModalManager.Instance.ShowNoInternetModal(
                () => { MonoBehaviour.print("no internet sem retry OK"); }
                );
        }

        public void NoInternetSoRetry()
        {
            // A null first callback together with a retry action covers the retry-only case.
            AlertModalManager.Instance.ShowNoInternetModal(
                null,
                () => { MonoBehaviour.print("no internet só retry RETRY"); }
                );
        }

        public void NoInternetAfterUpdate()
        {
            // Same retry-only callbacks as above, plus an extra integer argument.
            AlertModalManager.Instance.ShowNoInternetAfterUpdateModal(
                null,
                () => { MonoBehaviour.print("no internet só retry RETRY"); },
                42
                );
        }

        public void ErroGenerico()
        {
            AlertModalManager.Instance.ShowError();
        }

        public void Manutencao()
        {
            AlertModalManager.Instance.ShowMaintenance();
        }

        public void InviteFriends()
        {
            AlertModalManager.Instance.ShowInviteFriends();
        }

        public void FacebookLoginSpecials()
        {
            AlertModalManager.Instance.ShowFacebookLoginSpecials(0);
        }

        public void UpdateApp()
        {
            AlertModalManager.Instance.ShowUpdateModal();
        }

        public void Settings()
        {
            ModalMenuManager.Instance.LoadSettings();
        }

        public void Achievements()
        {
            ModalMenuManager.Instance.LoadAchievements();
        }

        public void Shop()
        {
            ModalMenuManager.Instance.LoadShop();
        }

        public void ModalInvPackEasy()
        {
            ModalInvitePuzzlePacks.Show(ModalDifficulty.ModalPackType.EASYPACKS);
        }

        public void ModalInvEasyMode()
        {
            ModalInvitePuzzlePacks.Show(ModalDifficulty.ModalPackType.EASYMODE);
        }

        public void ModalInvHardMode()
        {
            ModalInvitePuzzlePacks.Show(ModalDifficulty.ModalPackType.HARDMODE);
        }

        public void ShowModalNewPacks()
        {
            // PuzzleService supplies the new-pack data; a null result falls back to the
            // parameterless Show.
            ModalNovosPacks modalNewPacks = PuzzleService.ShowModalNovosPacks();

            if (modalNewPacks != null)
            {
                ModalNewPacks.Show(modalNewPacks);
            }
            else
            {
                ModalNewPacks.Show();
            }
        }

        public void CollectTokens()
        {
            CollectModalManager.Instance.ShowDailyReward();
        }

        public void ShowModalFeedBack()
        {
            ModalPuzzleFeedback.Show(option =>
            {
            });
        }

        public void ShowModalSubscriptionContentFinished()
        {
            // The controller is passed both as the first argument and as the purchase listener,
            // whose OnModalSubscriptionPurchase is empty, so this scene takes no action on a
            // purchase callback.
            ModalSubscriptionController.Load(this, ModalSubscriptionType.CONTENT_FINISHED, modalSubscription =>
            {
                modalSubscription.transform.SetParent(ModalContainer, false);
                modalSubscription.Show();
            }, this);
        }

        public void ShowModalSubscriptionDefault()
        {
            ModalSubscriptionController.Load(this, ModalSubscriptionType.DEFAULT, modalSubscription =>
            {
                modalSubscription.transform.SetParent(ModalContainer, false);
                modalSubscription.Show();
            }, this);
        }

        public void ShowModalSubscriptionNoAds()
        {
            ModalSubscriptionController.Load(this, ModalSubscriptionType.NO_ADS, modalSubscription =>
            {
                modalSubscription.transform.SetParent(ModalContainer, false);
                modalSubscription.Show();
            }, this);
        }

        public void ShowModalSubscriptionPromo()
        {
            ModalSubscriptionController.Load(this, ModalSubscriptionType.PROMO, modalSubscription =>
            {
                modalSubscription.transform.SetParent(ModalContainer, false);
                // The cast expects the PROMO type to load a ModalSubscriptionPromoController and
                // throws InvalidCastException for any other type. Prepare runs before Show, so the
                // modal is set up with the promo product and map source before it appears.
                ModalSubscriptionPromoController promoController = (ModalSubscriptionPromoController)modalSubscription;
                promoController.Prepare(Util.Billing.BillingUtil.kSubscriptionPromo1, ModalSubscriptionPromoController.PromoSource.MAP);
                modalSubscription.Show();
            }, this);
        }

        public override void Init(AlertModalTemplateTestSceneData data)
        {
            // Fades out and clears any current track, so the scene runs without music.
            SoundManager.Instance.SwitchMusic(SoundManager.Musics.NONE);

            SetReady();
        }

        /// <summary>
        /// Yielding the request resumes once the load completes; the as cast passes null to
        /// onComplete when the asset is missing or is not a GameObject.
        /// </summary>
        private System.Collections.IEnumerator LoadResource(string resource, Action<GameObject> onComplete)
        {
            ResourceRequest request = Resources.LoadAsync(resource);
            yield return request;
            GameObject prefab = request.asset as GameObject;
            onComplete(prefab);
        }

        public void OnModalSubscriptionPurchase(ModalSubscriptionType type)
        {
        }
    }

    public class AlertModalTemplateTestSceneData : GameManager.SceneData
    {
        public AlertModalTemplateTestSceneData() : base("AlertModalTemplate")
        {
        }
    }
}
