/*
 * Drives a settings modal. Awake copies the saved sound, music and device preferences into the
 * toggles. Start then attaches the change handlers, fills the locale labels, shows the Facebook
 * account area and, on tablets, rearranges the layout. Plain toggles log an analytics event,
 * persist the value through PlayerService and play a sound. Hard mode, country and language
 * changes go through a confirmation modal or a picker, clear cached data and end in
 * GameManager.Restart. Lang is read once in Awake and shared by these flows, and Back uses
 * CurrentPicker to decide what to close first.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Animation;
using Velrolia.CodyCross.Controller.Sound;
using Velrolia.CodyCross.Controller.Loading;
using Velrolia.CodyCross.Util.Localizable;
using Velrolia.CodyCross.Controller.Modal.Collect;

namespace Velrolia.CodyCross.Controller.Modal
{
public class SettingsMenuController : ModalMenuContentController
{
/// <summary>
/// One-shot request to animate the hard-mode arrow. Start clears it before starting the animation,
/// so the arrow plays once per time the flag is set, and only when the hard-mode toggle is visible.
/// </summary>
public static bool ShouldShowHardModeArrow = false;

public PickerController OptionPicker;

[Space(10)]
public Toggle SoundToggle;
public Toggle MusicToggle;
public Toggle HardModeToggle;
public Toggle SkipToggle;
public Toggle EraseWrongToggle;
public Toggle SelectFirstToggle;
public Image HardModeArrow;

[Space(10)]
public Text PickCountryButtonLabel;
public Text PickLanguageButtonLabel;
public Text PickKeyboardButtonLabel;
[SerializeField] private GameObject KeyboardCombo;

/// <summary>
/// Maps a layout key to its display label. The stored PreferedKeyboardLayout must be one of these
/// keys, because the indexer throws KeyNotFoundException for any other. PickKeyboard relies on Keys
/// and Values enumerating in matching order.
/// </summary>
private Dictionary<string, string> Keyboards = new Dictionary<string, string>(){ {"en", "QWERTY"}, {"fr", "AZERTY"} };

public Image PlayerPicture;
public Text PlayerName;
public Button FacebookConnectButton;
public Button FacebookLogoutButton;
public Image FacebookLoadingSpinner;

public FaqPageController FaqPageController;
[SerializeField] private RewardReceive RewardReceive;

[Space(10)]
public Text VersionText;

/// <summary>
/// The picker opened most recently. Back uses it to close the picker before anything else.
/// </summary>
private PickerController CurrentPicker;

/// <summary>
/// Read once in Awake and not reassigned in this class. SetNewLanguage compares the picked language
/// against this value.
/// </summary>
private Language Lang;

private void Awake()
{
InternetService.Instance.CheckInternetNow();

// These isOn assignments come before Start attaches the listeners, so copying the saved state does
// not trigger analytics, saving or toggle sounds.
SoundToggle.isOn = SoundManager.Instance.Sound;
MusicToggle.isOn = SoundManager.Instance.Music;

Device device = PlayerService.GetDevice ();
HardModeToggle.isOn = device.PuzzleDifficulty == PuzzleDifficulty.HARD;
SkipToggle.isOn = device.SkipFilledSlots;
EraseWrongToggle.isOn = device.EraseWrongWord;
SelectFirstToggle.isOn = device.SelectFirstSlot;

Lang = LanguageService.GetLanguage();
}

void Start()
{
SoundToggle.onValueChanged.AddListener(OnSoundEfxChanged);
MusicToggle.onValueChanged.AddListener(OnMusicChanged);
SkipToggle.onValueChanged.AddListener(OnSkipChanged);
EraseWrongToggle.onValueChanged.AddListener(OnEraseWrongChanged);
SelectFirstToggle.onValueChanged.AddListener(OnSelectFirstChanged);

PickCountryButtonLabel.text = CountryService.GetCountry().Name.ToUpper();
PickLanguageButtonLabel.text = Lang.Nome.ToUpper();
PickKeyboardButtonLabel.text = Keyboards[PlayerService.GetDevice().PreferedKeyboardLayout];

// Chooses which account controls to show from the login state. It runs once, either immediately or
// after initialization completes.
System.Action toggleAccountControls = delegate {
if (FacebookService.IsLoggedIn)
ShowAccountControls();
else
HideAccountControls();
};

if (FacebookService.IsInitialized)
toggleAccountControls();
else
FacebookService.Initialize(delegate { toggleAccountControls(); });

if (Velrolia.CodyCross.Util.Device.Device.IsTablet)
FixLayoutForTablet();

// The hard-mode listener is attached after the visibility is set. Its handler reverts the toggle
// itself on cancel.
HardModeToggle.gameObject.SetActive(LanguageService.HardModeAvailable());
HardModeToggle.onValueChanged.AddListener(OnHardModeChanged);
if (HardModeToggle.gameObject.activeSelf && ShouldShowHardModeArrow)
{
ShouldShowHardModeArrow = false;
StartCoroutine(AnimateHardModeArrow());
}

VersionText.text = "v" + Application.version;

// The keyboard layout row is only offered while the current language's locale is "fr".
KeyboardCombo.SetActive(Lang.Locale == "fr");
}

IEnumerator AnimateHardModeArrow()
{
// Waits one frame before reading the arrow's local position, so the loop starts from where the
// arrow sits after that frame.
yield return null;

HardModeArrow.gameObject.SetActive(true);
HardModeArrow.transform.localScale = new Vector2(0.87f, 1f);

Vector2 arrowStartPos = HardModeArrow.transform.localPosition;

Sequence seq = DOTween.Sequence();
seq.Insert(0f, HardModeArrow.transform.DOLocalMoveX(arrowStartPos.x + 35.7f, 0.5f).SetEase(AnimationUtil.CreateBezierCurve(new Vector2(0f, 0.7f), new Vector2(0.588f, 1f))));
seq.Insert(0.5f, HardModeArrow.transform.DOLocalMoveX(arrowStartPos.x, 0.5f).SetEase(AnimationUtil.CreateBezierCurve(new Vector2(0.568f, 0f), new Vector2(1f, 0.62f))));
seq.Insert(0f, HardModeArrow.transform.DOScaleX(1f, 0.1f).SetEase(AnimationUtil.CreateBezierCurve(new Vector2(0.345f, 0f), new Vector2(0.464f, 0.99f))));
seq.Insert(0.8333f, HardModeArrow.transform.DOScaleX(0.87f, 0.1667f).SetEase(AnimationUtil.CreateBezierCurve(new Vector2(0.25f, 0f), new Vector2(0.75f, 1f))));
// Minus one makes the sequence loop forever.
seq.SetLoops(-1);
}

/// <summary>
/// Looks children up by name. A missing child makes Find return null, and the next access on it
/// throws.
/// </summary>
void FixLayoutForTablet()
{
VerticalLayoutGroup vlg = GetComponent<VerticalLayoutGroup>();
vlg.padding.left = 50;
vlg.padding.right = 50;

RectTransform localeControls = transform.Find("LocaleControls") as RectTransform;

RectTransform countryCombo = localeControls.Find("CountryCombo") as RectTransform;
RectTransform countryComboLabel = countryCombo.Find("Label") as RectTransform;
RectTransform countryComboDropdown = countryCombo.Find("Dropdown") as RectTransform;

RectTransform languageCombo = localeControls.Find("LanguageCombo") as RectTransform;
RectTransform languageComboLabel = languageCombo.Find("Label") as RectTransform;
RectTransform languageComboDropdown = languageCombo.Find("Dropdown") as RectTransform;

RectTransform keyboardCombo = localeControls.Find("KeyboardCombo") as RectTransform;
RectTransform keyboardComboLabel = keyboardCombo.Find("Label") as RectTransform;
RectTransform keyboardComboDropdown = keyboardCombo.Find("Dropdown") as RectTransform;

// Used as the label's anchorMax and the dropdown's anchorMin, so the label takes the left 30% of
// each row and the dropdown starts at 30%.
Vector2 comboLeftAnchors = new Vector2(0.3f, 1f);
Vector2 dropdownDefaultPosition = new Vector2(15f, 0f);

localeControls.GetComponent<VerticalLayoutGroup>().padding = new RectOffset(0, 0, 20, 20);
localeControls.GetComponent<VerticalLayoutGroup>().spacing = 0f;

countryCombo.GetComponent<LayoutElement>().minHeight = 100f;
languageCombo.GetComponent<LayoutElement>().minHeight = 100f;
keyboardCombo.GetComponent<LayoutElement>().minHeight = 100f;

countryComboLabel.anchorMax = comboLeftAnchors;
languageComboLabel.anchorMax = comboLeftAnchors;
keyboardComboLabel.anchorMax = comboLeftAnchors;

countryComboLabel.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 100f);
languageComboLabel.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 100f);
keyboardComboLabel.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 100f);

countryComboLabel.GetComponent<Text>().alignment = TextAnchor.MiddleLeft;
languageComboLabel.GetComponent<Text>().alignment = TextAnchor.MiddleLeft;
keyboardComboLabel.GetComponent<Text>().alignment = TextAnchor.MiddleLeft;

countryComboDropdown.anchorMin = comboLeftAnchors;
languageComboDropdown.anchorMin = comboLeftAnchors;
keyboardComboDropdown.anchorMin = comboLeftAnchors;

countryComboDropdown.anchoredPosition = dropdownDefaultPosition;
languageComboDropdown.anchoredPosition = dropdownDefaultPosition;
keyboardComboDropdown.anchoredPosition = dropdownDefaultPosition;


RectTransform miscControls = transform.Find("MiscControls") as RectTransform;
RectTransform miscControlsResetButton = miscControls.Find("ResetProgressButton") as RectTransform;
RectTransform miscControlsFaqButton = miscControls.Find("FaqButton") as RectTransform;

// Reset spans 0.167–0.5 and FAQ spans 0.5–0.833. That makes two buttons, each a third of the
// width, centred together.
Vector2 leftButtonAnchors = new Vector2(0.167f, 1f);
Vector2 middleButtonAnchors = new Vector2(0.5f, 1f);
Vector2 rightButtonAnchors = new Vector2(0.833f, 1f);
// With top anchors at y = 1, an offsetMin of -160 puts each button's bottom 160 units below the
// top. This matches the row's minHeight of 160.
Vector2 buttonOffsetMin = new Vector2(0f, -160f);
Vector2 buttonOffsetMax = new Vector2(0f, 0f);
Vector2 textSize = new Vector2(200f, 50f);

miscControls.GetComponent<LayoutElement>().minHeight = 160f;

miscControlsResetButton.anchorMin = leftButtonAnchors;
miscControlsResetButton.anchorMax = middleButtonAnchors;
miscControlsFaqButton.anchorMin = middleButtonAnchors;
miscControlsFaqButton.anchorMax = rightButtonAnchors;

miscControlsResetButton.offsetMin = buttonOffsetMin;
miscControlsResetButton.offsetMax = buttonOffsetMax;
miscControlsFaqButton.offsetMin = buttonOffsetMin;
miscControlsFaqButton.offsetMax = buttonOffsetMax;

// GetComponentsInChildren returns the button's own RectTransform first, so Skip(1) resizes only
// its descendants to 200×50.
miscControlsResetButton.GetComponentsInChildren<RectTransform>().Skip(1).ToList().ForEach(x => x.sizeDelta = textSize);
miscControlsFaqButton.GetComponentsInChildren<RectTransform>().Skip(1).ToList().ForEach(x => x.sizeDelta = textSize);


RectTransform externalLinksControls = transform.Find("ExternalLinksControls") as RectTransform;
RectTransform externalLinksControlsPrivacyPolicy = externalLinksControls.Find("PrivacyPolicy") as RectTransform;
RectTransform externalLinksControlsTermsOfService = externalLinksControls.Find("TermsOfService") as RectTransform;

externalLinksControls.GetComponent<LayoutElement>().preferredHeight = 60f;

// Terms spans 0.15–0.5 and privacy spans 0.5–0.85 of the row width.
externalLinksControlsTermsOfService.anchorMin = new Vector2(0.15f, 1f);
externalLinksControlsTermsOfService.anchorMax = middleButtonAnchors;
externalLinksControlsPrivacyPolicy.anchorMin = middleButtonAnchors;
externalLinksControlsPrivacyPolicy.anchorMax = new Vector2(0.85f, 1f);

externalLinksControlsTermsOfService.GetComponent<Text>().fontSize = 18;
externalLinksControlsPrivacyPolicy.GetComponent<Text>().fontSize = 18;

externalLinksControlsPrivacyPolicy.anchoredPosition = Vector2.zero;
externalLinksControlsTermsOfService.anchoredPosition = Vector2.zero;
}

public void OnSoundEfxChanged( bool value )
{
// The same order is used by the other switch handlers: log the new state, persist it, then apply
// it and play the toggle sound.
AnalyticsService.SettingsSoundSwitch( value ? AnalyticsService.SwitchState.ON : AnalyticsService.SwitchState.OFF );

PlayerService.UpdateSoundsEfx (value);

SoundManager.Instance.SetSound(value);
SoundManager.Instance.PlayToggleSound();
}

public void OnMusicChanged( bool value )
{
AnalyticsService.SettingsMusicSwitch( value ? AnalyticsService.SwitchState.ON : AnalyticsService.SwitchState.OFF );

PlayerService.UpdateMusic(value);

SoundManager.Instance.SetMusic(value);
SoundManager.Instance.PlayToggleSound();
}

public void OnHardModeChanged(bool value)
{
// Unity has already flipped the toggle when this runs. Every path that does not confirm the change
// flips it back.
Velrolia.CodyCross.Controller.Sound.SoundManager.Instance.PlayToggleSound();

bool toHardMode = HardModeToggle.isOn;

HardModeArrow.gameObject.SetActive(false);
AlertModalManager.Instance.ShowText(
modalIdentifier: "Change Mode",
title: Localizable.GetTranslation(toHardMode ? "modal_change_difficulty_harder_title" : "modal_change_difficulty_easier_title"),
contentText: Localizable.GetTranslation(toHardMode ? "modal_change_difficulty_harder_text" : "modal_change_difficulty_easier_text"),
btnCloseCallback: modal => {
// Closing the modal reverts the toggle to its previous value.
ChangeToggleValueWithoutListenerCall(HardModeToggle, OnHardModeChanged);
modal.Hide();
},
showBtnClose: true,
btn1Text: Localizable.GetTranslation("modal_confirmation_no_button"),
btn2Text: Localizable.GetTranslation("modal_confirmation_yes_button"),
btn3Text: string.Empty,
btn2Callback: modal => {
// This is the "yes" button. Without internet, the toggle is reverted and nothing is saved.
modal.Hide();

if (!InternetService.Instance.HasInternet()) {
AlertModalManager.Instance.ShowNoInternetModal(() => {}, null, ErrorCode.SETTINGS_HARDMODE_NOINTERNET);
ChangeToggleValueWithoutListenerCall(HardModeToggle, OnHardModeChanged);
return;
}

PlayerService.UpdateDificuldadeDoPuzzle(toHardMode ? PuzzleDifficulty.HARD : PuzzleDifficulty.EASY);

if (toHardMode) {
AnalyticsService.HardModeOn();
UserDefaultsService.SetUserSetHardMode();
} else {
AnalyticsService.HardModeOff();
// A desist event is logged only when hard mode is turned off by a user who had set it before.
if (UserDefaultsService.GetUserSetHardMode()) AnalyticsService.HardModeDesistiu();
}

// Passing true also deletes the locally stored current world before it is loaded again.
PrepareCarregarMundo(true);
},
btn1Callback: modal => {
ChangeToggleValueWithoutListenerCall(HardModeToggle, OnHardModeChanged);
modal.Hide();
});
}

private void PrepareCarregarMundo(bool overrideCurrentPuzzles)
{
OverlayController.Instance.Show("Settings");

// The world number comes from the local progress of the language read in Awake.
int mundoId = PlayerService.CarregarProgressoLocal(Lang.Id).Mundo;

// Only the next line depends on the flag. The world summary for the language is deleted in both
// cases. For example, a country change passes false and clears only the summary.
if (overrideCurrentPuzzles)
PuzzleService.DeleteMundoLocalByNumeroAndLanguage(mundoId, Lang);
PuzzleService.DeleteMundoResumoByLanguage(Lang);

// The "Settings" overlay stays up until loading calls back. The game then restarts.
PuzzleService.CarregarMundo(numeroDoMundo: mundoId, callback: (mundo) => {
OverlayController.Instance.Hide("Settings");
GameManager.Instance.Restart();
});
}

/// <summary>
/// Flips the toggle with its runtime listeners removed, so the change does not re-enter
/// OnHardModeChanged and open the modal again. Afterwards only listenerCall is re-added, and any
/// other runtime listener on the toggle is dropped.
/// </summary>
private void ChangeToggleValueWithoutListenerCall(Toggle toggle, UnityEngine.Events.UnityAction<bool> listenerCall)
{
toggle.onValueChanged.RemoveAllListeners( );
toggle.isOn = !toggle.isOn;
toggle.onValueChanged.AddListener( listenerCall );
}

public void OnSkipChanged(bool value)
{
AnalyticsService.SettingsSkipFilledSquaresSwitch(value ? AnalyticsService.SwitchState.ON : AnalyticsService.SwitchState.OFF);

PlayerService.UpdateSkipFilledSlot(value);

SoundManager.Instance.PlayToggleSound();
}

public void OnEraseWrongChanged(bool value)
{
AnalyticsService.SettingsEraseWrongWordSwitch( value ? AnalyticsService.SwitchState.ON : AnalyticsService.SwitchState.OFF );

PlayerService.UpdateEraseWrongWord(value);
SoundManager.Instance.PlayToggleSound();
}

public void OnSelectFirstChanged(bool value)
{
AnalyticsService.SettingsSelectFirstSlotSwitch( value ? AnalyticsService.SwitchState.ON : AnalyticsService.SwitchState.OFF );

PlayerService.UpdateSelectFirstSlot(value);
SoundManager.Instance.PlayToggleSound();
}

public void PickCountry(Text buttonText)
{
SoundManager.Instance.PlayClickSound();

// A country change requires internet. Without it the picker never opens.
if (!InternetService.Instance.HasInternet())
{
AlertModalManager.Instance.ShowNoInternetModal(() => {}, null, ErrorCode.SETTINGS_COUNTRY_NOINTERNET);
return;
}

// The picker is placed under the root transform with worldPositionStays false, so it keeps its own
// local layout.
CurrentPicker = GameObject.Instantiate(OptionPicker, this.transform.root, false);

var allCountriesOrdered = CountryService.List().OrderBy(c => c.Name);

CurrentPicker.Setup(title: Localizable.GetTranslation("pickerview_country_text"), options: allCountriesOrdered.Select(item => item.Name).ToList(), deflt: buttonText.text,
onOk: delegate (int selection) {
// The selected index maps into the same name-sorted sequence that produced the option list.
Country selectedCountry = allCountriesOrdered.ToList()[selection];

AnalyticsService.SettingsChangeCountry(selectedCountry.Name);

buttonText.text = selectedCountry.Name.ToUpper();
CountryService.SetCurrentCountry(selectedCountry);
// The current world's puzzles are kept. Only the summary is cleared before loading.
PrepareCarregarMundo(false);
});
}

public void PickLanguage(Text buttonText)
{
SoundManager.Instance.PlayClickSound();

CurrentPicker = GameObject.Instantiate(OptionPicker, this.transform.root, false);

var languagesOrdered = LanguageService.List().OrderBy(l => l.Nome);

// The language picker has no internet check of its own. SetNewLanguage checks on confirmation.
CurrentPicker.Setup(title: Localizable.GetTranslation("pickerview_language_text"), options: languagesOrdered.Select(item => item.Nome).ToList(), deflt: Lang.Nome,
onOk: delegate (int selection) {
Language selectedLanguage = languagesOrdered.ToList()[selection];

AnalyticsService.SettingsChangeLanguage(selectedLanguage.Nome);

this.SetNewLanguage(selectedLanguage, () => {
buttonText.text = selectedLanguage.Nome.ToUpper();
});
});
}

public void PickKeyboard()
{
SoundManager.Instance.PlayClickSound();

CurrentPicker = GameObject.Instantiate(OptionPicker, this.transform.root, false);

string preferedLayout = PlayerService.GetDevice().PreferedKeyboardLayout;

CurrentPicker.Setup(title: Localizable.GetTranslation("pickerview_keyboard_text"), options: Keyboards.Values.ToList(), deflt: Keyboards[preferedLayout],
onOk: delegate (int selection) {
// Maps the index back to a key using the shared key/value order. For example, index 1 gives "fr"
// and the label "AZERTY".
var key = Keyboards.Keys.ToList()[selection];

PickKeyboardButtonLabel.text = Keyboards[key];
PlayerService.UpdatePreferedKeyboardLayout(key);
});
}

public void OnFacebookLoginClick()
{
SoundManager.Instance.PlayClickSound();

// Hides the connect button's container and shows the spinner while the login call is pending.
FacebookConnectButton.transform.parent.gameObject.SetActive(false);
FacebookLoadingSpinner.gameObject.SetActive(true);

AnalyticsService.SettingsFacebookLogin();

FacebookService.Login(delegate (bool success, string errorMessage) {
if (success)
{
// On success the login reward is claimed and the account controls replace the spinner. On failure
// the connect button returns and an error is shown.
CollectModalManager.Instance.ClaimAndShow(ClaimType.FACEBOOK_LOGIN);
ShowAccountControls();
}
else
{
FacebookConnectButton.transform.parent.gameObject.SetActive(true);
FacebookLoadingSpinner.gameObject.SetActive(false);

AlertModalManager.Instance.ShowError(errorCode: ErrorCode.SERVICE_FACEBOOK_LOGIN);
}
});
}

void OnApplicationFocus(bool focus)
{
// Runs only when focus returns after the app was hidden during the login flow.
if (focus && FacebookService.AppHiddenByFacebook)
StartCoroutine(LoadingFix());
}

IEnumerator LoadingFix()
{
// After half a second, if no login response is being handled, the connect button is restored so
// the spinner does not remain.
yield return new WaitForSeconds(0.5f);

if (!FacebookService.HandlingFacebookLoginResponse)
{
FacebookConnectButton.transform.parent.gameObject.SetActive(true);
FacebookLoadingSpinner.gameObject.SetActive(false);
}
}

public void OnFacebookLogoutClick ()
{
AnalyticsService.SettingsFacebookLogout();
// The overlay blocks input until logout calls back. If logout fails, the controls are left
// unchanged.
OverlayController.Instance.Show();

FacebookService.Logout(delegate (bool success) {
OverlayController.Instance.Hide();

if (success)
HideAccountControls();
});
}

public void OnResetProgressClick()
{
SoundManager.Instance.PlayClickSound();

AlertModalManager.Instance.ShowResetProgressModal();
}

public void ShowFaq()
{
SoundManager.Instance.PlayClickSound();

AnalyticsService.SettingsFaq();
FaqPageController.LoadFaq(GetComponentInParent<ModalMenuTemplateController>().transform);
}

public void ShowPrivacyPolicy()
{
SoundManager.Instance.PlayClickSound();
Application.OpenURL("https://legal.example/Terms/PrivacyPolicy?lang=" + Lang.Locale);
}

public void ShowTermsOfService()
{
SoundManager.Instance.PlayClickSound();
Application.OpenURL("https://legal.example/Terms/TermsOfService?lang=" + Lang.Locale);
}

private void SetNewLanguage(Language lang, Action onNewLanguageSet)
{
// Picking the language already in use does nothing, and onNewLanguageSet is not called.
if (!lang.Id.Equals(Lang.Id))
{
AlertModalManager.Instance.ShowText(
modalIdentifier: "Change Language",
title: Localizable.GetTranslation("modal_change_language_title"),
contentText: Localizable.GetTranslation("modal_change_language_text_iphone"),
btnCloseCallback: modal => {
modal.Hide();
},
showBtnClose: true,
btn1Text: Localizable.GetTranslation("modal_change_language_right_button"),
btn2Text: Localizable.GetTranslation("modal_change_language_left_button"),
btn3Text: string.Empty,
btn2Callback: modal => {
modal.Hide();

if (!InternetService.Instance.HasInternet()) {
AlertModalManager.Instance.ShowNoInternetModal(() => {}, null, ErrorCode.SETTINGS_LANGUAGE_NOINTERNET);
return;
}

// Switches the language and reloads translations. Countries are flagged for update, and cached
// products, achievements, server strings and new-pack modal data are deleted before progress is
// reloaded.
LanguageService.SetLanguage(lang);
Localizable.Instance.LoadTranslations();

CountryService.RequireUpdateCountries();
ProductService.DeleteAllProducts();
AchievementService.DeleteAllAchievements();
ServerStringService.DeleteAllServerStrings();
PuzzleService.DeleteAllModalNovosPacks();

PlayerService.CarregarProgresso(delegate(Velrolia.CodyCross.Domain.Progresso progresso)
{
// Records the new language and progress position as crash-report keys before restarting.
Fabric.Crashlytics.Crashlytics.SetKeyValue("Language", lang.Nome);
Fabric.Crashlytics.Crashlytics.SetKeyValue("Mundo", progresso.Mundo.ToString());
Fabric.Crashlytics.Crashlytics.SetKeyValue("Grupo", progresso.GrupoDeFases.ToString());
Fabric.Crashlytics.Crashlytics.SetKeyValue("NumeroDoPuzzle", progresso.NumeroDoPuzzle.ToString());
GameManager.Instance.Restart ();
});

// Called right after CarregarProgresso is started, not from its callback, so the label is updated
// without waiting for the restart.
onNewLanguageSet.Invoke();
},
btn1Callback: modal => {
modal.Hide();
});
}
}

private void ShowAccountControls()
{
Domain.FacebookUser fbUser = FacebookService.GetLocalUser();

// The image is cached under "fb" plus the user id. If the download fails, the picture is still
// shown with whatever sprite it already had.
ImageDownloadService.LoadImage(key: "fb" + fbUser.Id, url: fbUser.ProfilePictureUrl, callback: delegate(Sprite sprite, string error) {
if (error == null && sprite != null)
PlayerPicture.sprite = sprite;

PlayerPicture.gameObject.SetActive(true);
PlayerName.gameObject.SetActive(true);

PlayerName.text = fbUser.FirstName;

FacebookLogoutButton.transform.parent.gameObject.SetActive(true);
// Hides the spinner left by OnFacebookLoginClick once the account controls are visible.
FacebookLoadingSpinner.gameObject.SetActive(false);
});
}

private void HideAccountControls()
{
PlayerPicture.gameObject.SetActive(false);
PlayerName.gameObject.SetActive(false);

FacebookLogoutButton.transform.parent.gameObject.SetActive(false);
FacebookConnectButton.transform.parent.gameObject.SetActive(true);
}

private IEnumerator SetProfilePicture(Uri url)
{
WWW www = new WWW(url.ToString());

yield return www;

// Uses the full downloaded texture with the pivot at the bottom-left corner.
this.PlayerPicture.sprite = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), new Vector2(0f, 0f));
}

public void Back(Action onBack)
{
// Back closes the innermost open view first: the picker, then the FAQ page, and otherwise it runs
// onBack. Unity's overloaded null check treats a destroyed picker as null.
if (this.CurrentPicker != null)
CurrentPicker.OnCancel();
else if (this.FaqPageController.gameObject.activeSelf)
this.FaqPageController.HideFaq();
else
onBack();
}

internal override void Unload() {
base.Unload();

// The close event is logged after the base unload has run.
AnalyticsService.SettingsClose();
}
}

}
