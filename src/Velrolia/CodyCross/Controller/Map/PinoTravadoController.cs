/*
 * Shows a speech bubble at a tapped locked map pin with a translated message that includes the
 * group number, and hides it after five seconds or on a tap. Show places the bubble at a screen
 * point and mirrors it according to which quadrant the point falls in. It then nudges the bubble
 * above or below the point, fills in the text and starts the DelayedHide coroutine, which Hide
 * cancels.
 */
using System;
using System.Collections;
using Velrolia.CodyCross.Util.Device;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Velrolia.CodyCross.Util.Localizable;
using Velrolia.CodyCross.Controller.Sound;

namespace Velrolia.CodyCross.Controller.Map
{
    public class PinoTravadoController : BackableMonoBehaviour, IPointerClickHandler {
        
        [Header("References")]
        public RectTransform bubble;
        private IEnumerator delayedHideEnumerator;
        /// <summary>
        /// These offsets are applied after mirroring; tablets use smaller values than phones.
        /// </summary>
        private Vector3 upOffset = Device.IsTablet ? new Vector3(0.0f, 19.0f, 0.0f) : new Vector3(0.0f, 25.0f, 0.0f);
        private Vector3 downOffset = Device.IsTablet ? new Vector3(0.0f, -42.0f, 0.0f) : new Vector3(0.0f, -58.0f, 0.0f);

        public IEnumerator DelayedHide(int timeInSeconds)
        {
            yield return new WaitForSeconds(timeInSeconds);
            Hide();
        }
        public override ContextPriority Priority
        {
            get
            {
                return ContextPriority.INTERNAL;
            }
        }

        public void Show(Vector2 point, int group)
        {
            base.Show();
            bubble.position = point;
            // Setting the world position and then reading localPosition converts the screen point
            // into the parent's local space, whose origin is the reference for the quadrant tests
            // below.
            point = bubble.localPosition;
            // The hint is still inactive here (Hide deactivates it), so its text is looked up
            // among inactive children too.
            Text txt = bubble.GetComponentInChildren<Text>(true);
            RectTransform txtTransform = txt.GetComponent<RectTransform>();
            bool rotateX = false;
            bool rotateY = false;

            // Points on the left (x ≤ 0) flip the bubble around Y and points on the top (y ≥ 0)
            // flip it around X. For example, a point at (-100, 50) gets the rotation (180, 180,
            // 0).
            if (point.x <= 0.0f)
            {
                rotateX = true;
            }
            if(point.y >= 0.0f)
            {
                rotateY = true;
            }
            Quaternion q = Quaternion.Euler((rotateY) ? 180.0f : 0.0f ,(rotateX) ? 180.0f : 0.0f,0.0f);
            bubble.localRotation = q;
            // The text gets the same local rotation as the bubble.
            txtTransform.localRotation = q;
            
            // Points in the upper half drop the bubble below the point, and points in the lower
            // half raise it above.
            if (rotateY)
            {
                bubble.localPosition += downOffset;
            }
            else
            {
                bubble.localPosition += upOffset;
            }

            txt.text = String.Format(Localizable.GetTranslation("map_blocked_level_text"), group);
            this.gameObject.SetActive(true);
            // The enumerator is kept so that Hide can stop this exact coroutine when the bubble is
            // closed early.
            delayedHideEnumerator = DelayedHide(5);
            StartCoroutine(delayedHideEnumerator);
        }

        public override void Hide()
        {
            base.Hide();
            this.gameObject.SetActive(false);
            // The stored enumerator is stopped and cleared so that a later Show starts a fresh
            // five-second timer.
            if (delayedHideEnumerator != null)
            {
                StopCoroutine(delayedHideEnumerator);
                delayedHideEnumerator = null;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Hide();
        }
    }
}
