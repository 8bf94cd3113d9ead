/*
 * Fills one pack entry: the name is set at once and the icon loads asynchronously with a
 * device-specific suffix (tablets request Icone + "@2x~ipad.png"). On an error the icon keeps its
 * current sprite, and the sprite reference is cleared when the entry is destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Util.Device;

namespace Velrolia.CodyCross.Controller.Map
{
	public class ModalNewPacksPack : MonoBehaviour
	{
		[SerializeField]
		private Image PackIcon;
		[SerializeField]
		private Text PackName;

		public void Init(Domain.ModalNovosPacksPack pack)
		{
			string thumbSuffix = Device.IsTablet ? "@2x~ipad.png" : "@2x.png";

			this.PackName.text = pack.Nome;

			ImageDownloadService.LoadImage(pack.Icone, pack.Icone + thumbSuffix, (Sprite sprite, String error) => {
				if (String.IsNullOrEmpty(error))
				{
					this.PackIcon.sprite = sprite;
				}
			});
		}

		private void OnDestroy(){
			PackIcon.sprite = null;
		}
			
	}
}
