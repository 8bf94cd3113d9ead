/*
 * Drives one letter cell of the puzzle grid. It links a Slot model to its Text and Image, redraws
 * them from the model's flags, and forwards clicks and power-up drag events to PuzzleController.
 * Setup must run before UpdateUI or any sprite method, because it fetches the Image and sets Slot.
 * While the wrong-answer sprite shows, UpdateUI changes only the letter, so that sprite stays
 * until StopAnimarErrado.
 */
using DG.Tweening;
using Velrolia.CodyCross.Controller.Puzzle;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Util.Animation;
using Velrolia.CodyCross.Util.Device;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Velrolia.CodyCross.Extensions;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Domain.Interface;
using Device = Velrolia.CodyCross.Util.Device.Device;

namespace Velrolia.CodyCross.Controller.Puzzle
{
	public class SlotController : MonoBehaviour, ISlotController, IDropHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public Text letter;
		public Text debugStateText;
		public Sprite spriteNormal;
		public Sprite spriteHighlight;
		public Sprite spriteSelected;
		public Sprite spriteVertical;
		public Sprite spriteWrong;
		public Sprite spritePowerUp;
		public Sprite spriteGlow;
		private PuzzleController PuzzleController { get; set; }

		public CifraController CifraController { get; set; }

		public Slot Slot { get; private set; }

		private Color validadoTextColor;

		private Color normalTextColor;

		private Image image;

		private bool AnimandoIncorreto;

		/// <summary>
		/// Reference cell size. ScaledX and ScaledY are the actual rect divided by these; for
		/// example, a 102 by 114 rect gives 1.5 by 1.5.
		/// </summary>
		private readonly float DEFAULT_WIDTH = 68f;

		private readonly float DEFAULT_HEIGHT = 76f;

		public float ScaledX { get; private set; }

		public float ScaledY { get; private set; }

		void Awake()
		{
			validadoTextColor = ColorExtension.FromHexString(validadoTextColor, "#3b008a");
			normalTextColor = ColorExtension.FromHexString(normalTextColor, "#9090c2");
		}

		private void OnDestroy()
		{
			image = null;
			PuzzleController = null;
			CifraController = null;
			spriteNormal = null;
			spriteHighlight = null;
			spriteSelected = null;
			spriteVertical = null;
			spriteWrong = null;
			spritePowerUp = null;
			spriteGlow = null;
		}

		public void Setup(PuzzleController puzzleController, CifraController cifraController, Cifra cifra, Slot slot)
		{
			PuzzleController = puzzleController;
			CifraController = cifraController;

			image = GetComponent<Image>();

			Slot = slot;

			var rect = GetComponent<RectTransform>().rect;

			ScaledX = rect.width / DEFAULT_WIDTH;
			ScaledY = rect.height / DEFAULT_HEIGHT;

			if (Device.IsTablet)
			{
				letter.fontSize = 26;
			}

			// Runs after the fields above are set, and Slot.Init receives this controller.
			Slot.Init(this, cifra);
		}

		public void UpdateUI()
		{
			if (Slot == null)
			{
				return;
			}

			letter.text = Slot.LetraPreenchida;

			// The letter is refreshed first; colour and sprite are left alone while the wrong
			// sprite shows.
			if (AnimandoIncorreto)
			{
				return;
			}

			if (Slot.Validado)
			{
				letter.color = validadoTextColor;
			}
			else
			{
				letter.color = normalTextColor;
			}

			// Sprites go by priority: power-up, then selected, then highlighted, then the
			// main-answer column, then normal.
			if (Slot.Powerup)
			{
				image.sprite = spritePowerUp;
			}
			else if (Slot.Selecionado)
			{
				image.sprite = spriteSelected;
			}
			else if (Slot.Destacado)
			{
				image.sprite = spriteHighlight;
			}
			else if (Slot.RespostaPrincipal)
			{
				// Main-answer cells show as highlighted while the main answer is selected, and
				// show the vertical sprite otherwise.
				if (Slot.Cifra.Puzzle.RespostaPrincipalSelecionada)
				{
					image.sprite = spriteHighlight;
				}
				else
				{
					image.sprite = spriteVertical;
				}
			}
			else
			{
				image.sprite = spriteNormal;
			}
		}

		public void EsconderSelecao()
		{
			// Swaps only the selected sprite; any other sprite stays as it is.
			if (image.sprite == spriteSelected)
			{
				image.sprite = spriteHighlight;
			}
		}

		public void Clear()
		{
			letter.text = string.Empty;
		}

		public void StartAnimarErrado()
		{
			AnimandoIncorreto = true;
			image.sprite = spriteWrong;
		}

		public void StopAnimarErrado()
		{
			AnimandoIncorreto = false;
			UpdateUI();
		}

		public void StartAnimarGlow()
		{
			image.sprite = spriteGlow;
		}

		public void StopAnimarGlow()
		{
			UpdateUI();
		}

		public void OnClick()
		{
			PuzzleController.OnSlotClick(gameObject);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			var draggedObject = eventData.pointerDrag;

			// Only drags of an object that carries PowerUpController count; other drags and plain
			// hovers are ignored.
			if (draggedObject == null || draggedObject.GetComponent<PowerUpController>() == null)
			{
				return;
			}

			OnPowerUpHover();
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			// Redraws from the model on every exit, which replaces a power-up hover sprite.
			OnPowerUpExit();

			var draggedObject = eventData.pointerDrag;

			if (draggedObject == null || draggedObject.GetComponent<PowerUpController>() == null)
			{
				return;
			}
		}

		public void OnDrop(PointerEventData eventData)
		{
			var draggedObject = eventData.pointerDrag;

			if (draggedObject == null || draggedObject.GetComponent<PowerUpController>() == null)
			{
				return;
			}

			OnPowerUpDrop();
		}

		private void OnPowerUpHover()
		{
			Slot.PowerUpHover(true);
		}

		private void OnPowerUpExit()
		{
			UpdateUI();
		}

		public void OnPowerUpDrop()
		{
			PuzzleController.OnPowerUpDrop(this);
		}

		/// <summary>
		/// Unity calls this on pause and on resume; if the power-up sprite is showing, the cell is
		/// redrawn from the model.
		/// </summary>
		public void OnApplicationPause(bool pause)
		{
			if (image.sprite == spritePowerUp)
			{
				UpdateUI();
			}
		}
	}
}
