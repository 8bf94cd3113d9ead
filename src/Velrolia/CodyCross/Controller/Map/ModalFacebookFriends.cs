/*
 * Shows a popup above a map pin listing the player and the Facebook friends attached to that pin.
 * ShowFor clears the old avatar items, spawns one item per person in a row, and sizes the row and
 * the frame around it. Past maxChildSize items it caps the frame width and turns on masking and
 * scrolling. It then places the pointer triangle on the pin and clamps the frame horizontally so
 * it stays on screen. Hide, a click on this object, or the back action closes the popup and
 * switches masking and scrolling off again, so each ShowFor starts unscrolled.
 */
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Localizable;
using Velrolia.CodyCross.Util.ProfilePicture;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Velrolia.CodyCross.Controller.Map
{
    /// <summary>
    /// Pin Facebook Friends Modal.
    /// This modal is a 1x1 sized transparent dummy button that when touched, displays a chat tooltip
    /// above a pin Stating where are the play's facebook friends.
    /// See PlayerFriendsPin for more information as well as ModalFacebookFriendsController.js
    /// The gameObject containing this script must be at it's [0,0,0] position so the click detection works.
    /// </summary>
    public class ModalFacebookFriends : BackableMonoBehaviour, IPointerClickHandler
    {
        [Header("Prefab")]
        public GameObject friendPrefab;

        [Header("Refs")]
        public GameObject PopupObj;
        /// <summary>
        /// Parent of the spawned avatar items; its width is set to fit every item, so it can be
        /// wider than the visible frame and scroll inside it.
        /// </summary>
        public RectTransform FriendHolder;
        /// <summary>
        /// Visible popup frame; its width follows the item count up to maxChildSize items and is
        /// also what the horizontal clamp works from.
        /// </summary>
        public RectTransform ModalHolder;
        public RectTransform MapContentHolder;
        public RectTransform ModalTriangle;
        /// <summary>
        /// Its localScale.x converts world positions of MapContentHolder into canvas units in the
        /// placement maths.
        /// </summary>
        public RectTransform canvas;
        public Mask ModalMask;
        public ScrollRect ModalScroll;

        /// <summary>
        /// Number of items shown before the frame stops growing and scrolling takes over; the
        /// player's own entry counts towards it.
        /// </summary>
        public int maxChildSize = 4;
        private static Vector3 pinOffset = new Vector3(0, 25, 0); // Set by code. This is the offset between the pin point and the pin graphic

        public void ShowFor(MapPin pin)
        {
            // Runs before the login check, so when not logged in the modal goes through
            // base.Show() but nothing is populated or activated here.
            base.Show();

            /*
             * Note: This modal MUST be set to active in order to bind to screen to get
             * proper values. We disable the elements we desire to hide anyway after
             * our calculations are done.
             */
            if (!FacebookService.IsLoggedIn)
            {
                return;
            }

            AnalyticsService.MapFacebookFriends();

            AnalyticsService.CrashlyticsLog($"[ModalFacebookFriends] PopupObj null? {PopupObj == null}");

            var friends = pin.Friends;

            PopupObj.SetActive(true);
            gameObject.SetActive(true);

            AnalyticsService.CrashlyticsLog($"[ModalFacebookFriends] Will delete old friends");

            // Destroy is deferred to the end of the frame in Unity, so childCount stays fixed
            // during this loop and every old item gets destroyed.
            for (int i = 0; i < FriendHolder.childCount; i++)
            {
                Destroy(FriendHolder.GetChild(i).gameObject);
            }



            AnalyticsService.CrashlyticsLog($"[ModalFacebookFriends] Old friends deleted");

            float xpos = 0;
            // Row width is item count times prefab width, counting the player when the pin is the
            // player's; for example 3 friends plus the player at 100 units each gives 400.
            FriendHolder.sizeDelta = new Vector2(
                (friends.Count + (pin.IsPlayer ? 1 : 0)) *
                 friendPrefab.GetComponent<RectTransform>().sizeDelta.x,
                FriendHolder.sizeDelta.y);

            FriendHolder.anchoredPosition = Vector2.zero;

            AnalyticsService.CrashlyticsLog($"[ModalFacebookFriends] Check if player");

            if (pin.IsPlayer)
            {
                AnalyticsService.CrashlyticsLog($"[ModalFacebookFriends] IS player");

                var go = Instantiate(friendPrefab, FriendHolder);
                go.GetComponent<RectTransform>().anchoredPosition = new Vector3(xpos, 0, 0);
                go.GetComponent<FacebookFriendItem>().SetName(Localizable.GetTranslation("map_friends_bar_you"));
                ProfilePicture.ImageFor(pin.FacebookUserId, (sprite, error) =>
                {
                    // Unity reports destroyed objects as null, so a picture that arrives after the
                    // item was cleared by a later ShowFor is dropped.
                    if (go != null)
                    {
                        go.GetComponent<FacebookFriendItem>().SetImage(sprite);
                    }
                });
                xpos += go.GetComponent<RectTransform>().sizeDelta.x;


                AnalyticsService.CrashlyticsLog($"[ModalFacebookFriends] IS player - DONE");
            }

            AnalyticsService.CrashlyticsLog($"[ModalFacebookFriends] Create images for {friends.Count} friends");

            for (var i = 0; i < friends.Count; i++)
            {
                var go = Instantiate(friendPrefab, FriendHolder);
                go.GetComponent<RectTransform>().anchoredPosition = new Vector3(xpos, 0, 0);
                // Only the text before the first space of the friend's name is shown.
                go.GetComponent<FacebookFriendItem>().SetName(friends[i].Name.Split(' ')[0]);
                ProfilePicture.ImageFor(friends[i].FacebookId, (sprite, error) =>
                {
                    if (go != null)
                    {
                        go.GetComponent<FacebookFriendItem>().SetImage(sprite);
                    }
                });
                xpos += go.GetComponent<RectTransform>().sizeDelta.x;
            }

            AnalyticsService.CrashlyticsLog($"[ModalFacebookFriends] Created images for friends");

            // Compares the total item count with the limit: with maxChildSize 4 and the player
            // shown, up to 3 friends fit; the 60 is extra frame width beyond the items.
            if (friends.Count <= maxChildSize - (pin.IsPlayer ? 1 : 0))
            {
                ModalHolder.sizeDelta = new Vector2(
                    xpos + 60,
                    ModalHolder.sizeDelta.y);
            }
            else
            {
                // Overflow case: with 100-unit items the frame is fixed at 4 × 100 + 60 = 460, and
                // the mask and scroll let the remaining items be dragged into view.
                ModalHolder.sizeDelta = new Vector2(
                    friendPrefab.GetComponent<RectTransform>().sizeDelta.x * maxChildSize + 60,
                ModalHolder.sizeDelta.y);
                ModalMask.enabled = true;
                ModalScroll.enabled = true;
            }

            AnalyticsService.CrashlyticsLog($"[ModalFacebookFriends] Set modalHolder size");


            // Pin position plus the map content offset in canvas units, raised by pinOffset so the
            // triangle sits above the pin graphic.
            ModalTriangle.localPosition = pin.Button.pinPosition + MapContentHolder.position / canvas.localScale.x + pinOffset;

            float arrowCheck = 6;
            float holderWidth = ModalHolder.sizeDelta.x;
            // Half the leftover screen width, less a 6-unit margin; with Screen.width 1080 and a
            // 460-wide frame this is 304, so the frame centre may move from -304 to 304 around the
            // screen middle.
            float rightSafePos = (Screen.width - holderWidth) / 2 - arrowCheck;
            float leftSafePos = -rightSafePos;

            // Pin x relative to the screen centre, in the same units as the safe bounds.
            float currentXPos = (pin.Button.pinPosition.x + MapContentHolder.position.x / canvas.localScale.x) - Screen.width / 2f;

            AnalyticsService.CrashlyticsLog($"[ModalFacebookFriends] Calculated modalHolder position");

            // Clamps the pin x into the safe range and shifts it back by half the screen width; in
            // the 1080 example x ends between 236 and 844.
            ModalHolder.localPosition =
                new Vector3(Mathf.Min(Mathf.Max(currentXPos, leftSafePos), rightSafePos) + Screen.width / 2f,
                    pin.Button.pinPosition.y + pinOffset.y,
                    0);

            AnalyticsService.CrashlyticsLog($"[ModalFacebookFriends] Finished show()");
        }

        public override void Hide()
        {
            base.Hide();
            PopupObj.SetActive(false);
            gameObject.SetActive(false);

            ModalMask.enabled = false;
            ModalScroll.enabled = false;
        }


        /******************************************
        * Interaction Handling
        ******************************************/
        public void OnPointerClick(PointerEventData eventData)
        {
            Hide();
        }

        #region Context

        public override ContextPriority Priority
        {
            get { return ContextPriority.INTERNAL; }
        }

        public override void OnBack()
        {
            Hide();
        }
        #endregion
    }
}
