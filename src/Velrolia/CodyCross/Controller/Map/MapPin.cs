/*
 * Shows one pin on the level map, either for the player or for Facebook friends. It picks the pin
 * sprite and profile image, and stacks up to two extra friend pins behind it. Init must run first:
 * it stores the controller, the level button and the friend list, picks sprites, builds the extra
 * pins and, when a picture applies, requests it through a callback. MergeWithLinkedPin folds a
 * linked pin into this one by taking its friends and child pins and destroying it. Clicks hand
 * this pin to the scene controller.
 */
using System.Collections.Generic;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.ProfilePicture;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Map {
    public class MapPin : MonoBehaviour, IPointerClickHandler {
        [Header("Refs")]
        [SerializeField]
        private Image pinImage;
        public Image UserImage;
        [SerializeField]
        private RectTransform additionalPinHolder;

        [Header("Textures")]
        [SerializeField]
        private Sprite CodyPinTexture;
        [SerializeField]
        private Sprite UserPinTexture;
        [SerializeField]
        private Sprite FriendPinTexture;

        [Header("Material")]
        [SerializeField]
        private Material roundMaskMaterial;

        public bool IsPlayer { get; private set; }

        public string FacebookUserId { get; private set; }

        public MapPin LinkedPin { get; set; }

        private bool isFacebook;

        public int GroupIndex { get; private set; }

        public LevelButton Button { get; private set; }

        private List<FacebookFriend> additionalPlayers;

        private MapSceneController controller;

        private static Color userFBBackgroundColor = new Color(0.6784314f, 0.23921569f, 0f);
        private static Color friendFBBackgroundColor = new Color(0.2f, 0.06666667f, 0.3764706f);


        public void Init(MapSceneController controller, LevelButton groupButton, bool isPlayer, List<FacebookFriend> additionalPlayers, string facebookUserId = null) {
            this.controller = controller;

            IsPlayer = isPlayer;
            this.additionalPlayers = additionalPlayers;
            FacebookUserId = facebookUserId;

            ChangePinButton(groupButton);
            // For the player, a picture is used only when the stored player has a non-empty
            // Facebook id; friend pins always take the picture path.
            isFacebook = isPlayer ? ShouldShowFacebookProfilePicture() : true;

            if (isPlayer) {
                GetComponent<Animator>().enabled = true;
                if (isFacebook) {
                    pinImage.sprite = UserPinTexture;
                    UserImage.color = userFBBackgroundColor;
                    // The material is cleared here; ShowProfilePicture sets the round mask once a
                    // sprite arrives.
                    UserImage.material = null;
                } else {
                    pinImage.sprite = CodyPinTexture;
                }
            } else {
                pinImage.sprite = FriendPinTexture;
                UserImage.color = friendFBBackgroundColor;
            }
            AddAdditionalPlayers(additionalPlayers);

            if (isFacebook)
            {
                RefreshFacebookImage();
            }
        }

        public void ChangePinButton(LevelButton button)
        {
            Button = button;
            GroupIndex = button.GroupIdx;
        }

        private void AddAdditionalPlayers(List<FacebookFriend> additionalPlayers) {
            if (additionalPlayers == null) {
                return;
            }
            
            // A friend pin subtracts one from the list count, a player pin nothing. For example, a
            // friend pin with four friends gives 3, which is capped to 2 child pins.
            int diff = additionalPlayers.Count - (IsPlayer ? 0 : 1);

            if (diff > 2) {
                diff = 2;
            }
            
            // Counting down creates the most offset pin first, so later siblings draw over it in
            // Unity UI.
            for (int i = diff; i > 0; i--)
            {
                CreateChildPinWithOffset(i, additionalPinHolder);
            }
        }

        private void CreateChildPinWithOffset(int i, RectTransform parent)
        {
            var newPin = new GameObject("AdditionalPin", typeof(RectTransform), typeof(Image));
            newPin.GetComponent<RectTransform>().SetParent(parent, false);
            newPin.GetComponent<Image>().raycastTarget = false;
            newPin.GetComponent<Image>().sprite = FriendPinTexture;
            newPin.GetComponent<Image>().SetNativeSize();
            // Each step moves 12 units left and 4 up, so i = 2 lands at (-24, 8).
            newPin.GetComponent<RectTransform>().localPosition = new Vector3(-12 * i, 4 * i);
        }
        public void DoMerge(MapPin userpin) {
            GetComponent<Animator>().enabled = true;
            // Turns this pin into a user pin that shows the sprite currently on the given pin's
            // UserImage.
            if (isFacebook){
                pinImage.sprite = UserPinTexture;
                UserImage.color = Color.white;
                UserImage.sprite = userpin.UserImage.sprite;
                UserImage.enabled = true;
            } else {
                pinImage.sprite = CodyPinTexture;
            }

        }

        public void MergeWithLinkedPin() {
            if (LinkedPin != null && LinkedPin.GetComponent<MapPin>() != null) {
                additionalPlayers = LinkedPin.Friends;

                // The count is read before moving children, because each move shrinks the linked
                // holder.
                var linkedChildCount = LinkedPin.additionalPinHolder.childCount;

                // The new child sits one step beyond the linked pin's children. With 2 children it
                // uses offset 3, at (-36, 12).
                CreateChildPinWithOffset(linkedChildCount + 1, additionalPinHolder);

                for (int i = 0; i < linkedChildCount; i++) {
                    // Child 0 is taken each time because reparenting removes it from the linked
                    // holder.
                    LinkedPin.additionalPinHolder.GetChild(0).SetParent(additionalPinHolder);
                }

                Destroy(LinkedPin.gameObject);
                // Clearing the link makes a repeated call do nothing.
                LinkedPin = null;
            }
        }
        
        private bool ShouldShowFacebookProfilePicture() {
            // True only when the player's FacebookId is non-null and non-empty.
            return PlayerService.GetPlayer().FacebookId != null && PlayerService.GetPlayer().FacebookId.Length > 0;
        }
        
        private void ShowProfilePicture(Sprite sprite) {
            if (IsPlayer) {
                pinImage.sprite = UserPinTexture;
            }else {
                pinImage.sprite = FriendPinTexture;
            }
            
            UserImage.color = Color.white;
            UserImage.sprite = sprite;
            UserImage.material = roundMaskMaterial;
            UserImage.enabled = true;
        }

        private void RefreshFacebookImage() {
            if (ShouldShowFacebookProfilePicture()) {
                // The check uses the local player's id, while the picture is fetched for this
                // pin's FacebookUserId. The callback ignores the error message and applies
                // whatever sprite it receives.
                ProfilePicture.ImageFor(FacebookUserId, (sprite, errormsg) => { ShowProfilePicture(sprite); });
            }
        }

        public List <FacebookFriend> Friends
        {
            get { return additionalPlayers; }
         }

        public void OnPointerClick(PointerEventData eventData)
        {
            // The scene controller decides what to show for this pin.
            controller.ShowFacebookFriendsOn(this);
        }
    }
}
