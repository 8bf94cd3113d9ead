/*
 * Sets up one pack button in the pack collection. Init shows the short name, the lock state for
 * non-subscribers, a new or try badge, the pack icon, an optional bundle badge, and either the
 * progress bar or a finished tick. A click passes the pack id, name and locked flag to the
 * collection controller. AnimateUnlock fades the button to full opacity and shrinks the lock away.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Velrolia.CodyCross.Util.Localizable;
using Velrolia.CodyCross.Util.UI.Image;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Util.Device;
using Velrolia.CodyCross.Controller.PuzzlePack;
using Device = Velrolia.CodyCross.Util.Device.Device;

namespace Velrolia.CodyCross.Controller.PuzzlePack
{
public class PackButtonController : MonoBehaviour
{
	[SerializeField]
	private PuzzlePackCollectionSceneController PuzzlePackCollectionSceneController;

	[HeaderAttribute("References")]
	[SerializeField]
	private LazyCacheImage Badge;

	[SerializeField]
	private Text Label;

	[SerializeField]
	private GameObject ProgressBarHolder;

    [SerializeField]
	private GameObject ProgressBar;

    [SpaceAttribute(10)]
	[SerializeField]
	private Image NewBadge;

	[SerializeField]
	private Text NewBadgeText;

	[SerializeField]
	private LazyCacheImage BundleBadge;

	[SerializeField]
	private GameObject Lock;

	[SerializeField]
	private CanvasGroup CanvasGroup;

	[HeaderAttribute("Sprites")]
	[SerializeField]
	private Sprite TickSprite;

	private PackResumo PackResumo;

	private PackProgresso PackProgress;

	public void Init(PackResumo packResumo, PackProgresso packProgress, bool shouldShowBadge, PuzzlePackCollectionSceneController controller)
	{
		this.PackResumo = packResumo;
		this.PackProgress = packProgress;

		this.PuzzlePackCollectionSceneController = controller;
		
		Label.text = this.PackResumo.NomeCurto;
		this.ProgressBarHolder.SetActive(false);
		BundleBadge.gameObject.SetActive(false);

		// Locked packs are dimmed and show the lock only for non-subscribers.
		if (this.PackResumo.Travado && !PlayerService.GetPlayer().IsSubscriber())
		{
			Lock.SetActive(true);
			CanvasGroup.alpha = 0.4f;
		}
		else
		{
			Lock.SetActive(false);
			CanvasGroup.alpha = 1f;
		}

		if (this.PackResumo.New)
		{
			NewBadge.gameObject.SetActive(true);
            if (PlayerService.GetPlayer().IsSubscriber())
            {
                NewBadgeText.text = Localizable.GetTranslation("label_pack_new");
            }
            else
            {
                NewBadgeText.text = Localizable.GetTranslation("label_pack_try");
            }
		}

		// Tablets load the ~ipad image variant.
		var assetsPostfix = !Device.IsTablet ? "@2x.png" : "@2x~ipad.png";

		// The icon is cached under a key made from the pack id, and a missing image is reported to
		// Crashlytics.
		Badge.Prepare($"pack_icon_{this.PackResumo.Id}", $"{this.PackResumo.IconeUrl}" + assetsPostfix, missingError =>
		{
			AnalyticsService.CrashlyticsCrash("Icon URL for pack (resumo) '" + this.PackResumo.Nome + "' missing image", "Unable to load badge url " + this.PackResumo.IconeUrl + assetsPostfix);
		}, null, true, true);

		if (shouldShowBadge)
		{
			// The bundle badge uses its own URL as the cache key and is activated only once its
			// sprite has loaded.
			BundleBadge.Prepare($"{this.PackResumo.BadgeUrl}" + assetsPostfix, $"{this.PackResumo.BadgeUrl}" + assetsPostfix, missingError =>
			{
				AnalyticsService.CrashlyticsCrash("Badge URL for pack (resumo) '" + this.PackResumo.Nome + "' missing image", "Unable to load badge url " + this.PackResumo.BadgeUrl + assetsPostfix);
			}, sprite =>
			{
				BundleBadge.gameObject.SetActive(true);
			}, true, true, true);
		}

		if (this.PackResumo.FasesCount > 0)
		{
			// Completed packs count as full; otherwise progress is Fases.Count divided by
			// FasesCount.
			var progress = this.PackProgress.Completo ? 1f : (float)this.PackProgress.Fases.Count / (float)this.PackResumo.FasesCount;
			if (progress == 1f)
			{
				// Full progress reuses the bundle badge object to show the tick sprite.
				BundleBadge.GetComponent<Image>().sprite = TickSprite;
				BundleBadge.gameObject.SetActive(true);
			}
			else if (progress == 0f)
			{
				ProgressBarHolder.SetActive(false);
			}
			else
			{
				this.ProgressBarHolder.SetActive(true);
                // Rounds progress down to twentieths. For example, 3 of 8 gives 0.375 × 100 / 5 =
                // 7.5, which truncates to 7 and a fill of 0.35.
                var progressTimes20 = (int)((progress * 100) / 5);

                if(progressTimes20 == 0)
                {
                    // Progress below 5% truncates to 0, so one step is forced; for example, 1 of
                    // 40 gives 0.5, then 0, then 1, for a fill of 0.05.
                    progressTimes20 = 1;
                }

                ProgressBar.GetComponent<Image>().fillAmount = ((float)progressTimes20 / 20f);
			}
		}

		FixLayoutForTablet();
	}

	public void OnClick()
	{
		PuzzlePackCollectionSceneController.OnClickPack(this.PackResumo.Id, this.PackResumo.Nome, this.PackResumo.Travado);
	}

	private void FixLayoutForTablet()
	{
		if (Device.IsTablet)
		{
			// Tablets get a fixed 100 by 100 icon size.
			Badge.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
		}
	}

	public void AnimateUnlock()
	{
        // Makes the same new-badge text choice as Init, checked again at unlock time.
        if (this.PackResumo.New)
        {
            NewBadge.gameObject.SetActive(true);
            if (PlayerService.GetPlayer().IsSubscriber())
            {
                NewBadgeText.text = Localizable.GetTranslation("label_pack_new");
            }
            else
            {
                NewBadgeText.text = Localizable.GetTranslation("label_pack_try");
            }
        }

        CanvasGroup.DOFade(1, 0.3f);
		var sequence = DOTween.Sequence();

		// The lock is deactivated only after its shrink tween has finished.
		sequence.Append(Lock.transform.DOScale(0, 0.3f).SetEase(Ease.OutQuint)).AppendCallback(() => {
			Lock.SetActive(false);
		});
	}
}
}
