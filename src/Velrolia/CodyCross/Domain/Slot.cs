/*
 * Models one letter cell: the correct letter, the letter entered and whether it is locked as
 * validated. Those values are persisted, while the display flags, cipher and controller are
 * BsonIgnore and exist only in memory. State changes can refresh the attached controller's
 * UpdateUI, and every such call except the one in Init first checks that a controller is present.
 */
using Velrolia.CodyCross.Domain.Interface;
using LiteDB;
using System;

namespace Velrolia.CodyCross.Domain
{
	public class Slot
	{
        public string LetraCorreta { get; set; }
        public string LetraPreenchida { get; set; }
        public bool RespostaPrincipal { get; set; }
		public bool Validado { get; set; }
        public int Indice { get; set; }
        
        [BsonIgnore]
        private ISlotController SlotController { get; set; }
        [BsonIgnore]
        public bool Destacado { get; private set; }
        [BsonIgnore]
        public bool Selecionado { get; private set; }
        [BsonIgnore]
        public bool Powerup { get; private set; }
        [BsonIgnore]
        public Cifra Cifra { get; private set; }

        public Slot()
		{
			LetraCorreta = string.Empty;
			LetraPreenchida = string.Empty;
			RespostaPrincipal = false;
			Validado = false;
            Indice = 0;
            Destacado = false;
            Selecionado = false;
            Powerup = false;
            Cifra = null;
        }

		/// <summary>
		/// Stores the correct letter upper-cased; a null letraCorreta throws here.
		/// </summary>
		public Slot(string letraCorreta, bool respostaPrincipal, int indice) : this()
		{
            LetraCorreta = letraCorreta.ToUpper();
            RespostaPrincipal = respostaPrincipal;
			Indice = indice;
        }

        public void Init(ISlotController slotController, Cifra c) {
            SlotController = slotController;
            Cifra = c;
            SlotController.UpdateUI();
        }

        public void Normalizar(bool update = true) {
            Selecionado = false;
            Destacado = false;

            if(update && SlotController != null) {
                SlotController.UpdateUI();
            }
        }

		public void Destacar(bool update = true)
        {
            Selecionado = false;
            Destacado = true;

            if (update && SlotController != null) {
                SlotController.UpdateUI();
            }
        }
		
		/// <summary>
		/// Selecting also sets Destacado, and Destacar and Normalizar clear Selecionado, so a
		/// selected slot is always highlighted too.
		/// </summary>
		public void Selecionar(bool update = true)
        {
            Selecionado = true;
            Destacado = true;

            if (update && SlotController != null) {
                SlotController.UpdateUI();
            }
        }

        /// <summary>
        /// Powerup is raised only for the duration of the UpdateUI call and then cleared, so the
        /// controller sees the hover once and the slot never keeps it; validated slots are skipped.
        /// </summary>
        public void PowerUpHover(bool update = true) {
            if (Validado) return;

            Powerup = true;

            if (update && SlotController != null) {
                SlotController.UpdateUI();
            }

            Powerup = false;

        }

        /// <summary>
        /// Validated slots ignore new letters, which keeps a revealed letter from being
        /// overwritten.
        /// </summary>
        public void Preencher (string letter, bool update = true) {
            if (Validado) return;

            LetraPreenchida = letter;

            if (update && SlotController != null) {
                SlotController.UpdateUI();
            }
        }

        public bool Preenchido() {
            return !string.IsNullOrEmpty(LetraPreenchida);
        }

        /// <summary>
        /// Fills before setting Validado, because Preencher refuses to write once Validado is true;
        /// with update set, the UI is refreshed twice.
        /// </summary>
        public void Revelar(bool update = true) {
            Preencher(LetraCorreta, update);
            Validado = true;
            if (update && SlotController != null) {
                SlotController.UpdateUI();
            }
        }

		public bool IsEmpty () {
			return string.IsNullOrEmpty (LetraPreenchida);
		}

		/// <summary>
		/// Compares upper-cased forms, so a typed 'a' matches 'A'.
		/// </summary>
		public bool IsCorrect () {
			return string.Equals (LetraPreenchida.ToUpper (), LetraCorreta.ToUpper ());
		}

		/// <summary>
		/// This is the only method that clears Validado, and it refreshes a present controller
		/// without an update flag.
		/// </summary>
		public void Resetar () {

			LetraPreenchida = string.Empty;

			Validado = false;
			Destacado = false;
			Selecionado = false;
			Powerup = false;

			if (SlotController != null) {
                SlotController.UpdateUI ();
			}
		}
        
	}
}
