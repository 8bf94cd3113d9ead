/*
 * Models one clue-and-answer entry of a puzzle. The JSON constructor splits the upper-cased
 * normalized answer into one Slot per character and flags the slot at IndiceDaRespostaPrincipal as
 * part of the main answer. Init attaches the controller and the owning Puzzle, and Validar reads
 * Puzzle.EraseWrongWord, so Init has to run before Validar. Navigation methods search Slots for
 * entries that are not Validado, and selection methods mark slots, remember SlotSelecionado and
 * refresh the UI through the controller when one is attached. Members marked BsonIgnore are not
 * stored by LiteDB, so after loading, the Puzzle, the controller and the selection stay empty
 * until Init and a new selection set them.
 */
using System;
using System.Collections.Generic;
using Velrolia.MiniJSON;
using Velrolia.CodyCross.Domain.Interface;
using LiteDB;
using System.Linq;

namespace Velrolia.CodyCross.Domain
{
    public class Cifra
    {
        /// <summary>
        /// Parameterless constructor, which LiteDB needs to rebuild stored objects; it leaves the
        /// entry with no slots and no selection.
        /// </summary>
        public Cifra()
        {
            Id = Guid.Empty;
            Dica = string.Empty;
            Resposta = string.Empty;
            RespostaNormalizada = string.Empty;
            IndiceDaRespostaPrincipal = 0;
            Indice = 0;
            NeedsRating = false;
            Slots = new List<Slot>();
            Puzzle = null;
            SlotSelecionado = null;
            // Null here makes SlotsPrincipais build its filtered list on first read.
            _slotsPrincipais = null;
        }

        /// <summary>
        /// Every key read here is required, and a missing one makes the dictionary indexer throw.
        /// The Guid comes from the "Cifra" key, and indice is the position supplied by the caller
        /// rather than read from the JSON.
        /// </summary>
        public Cifra(Dictionary<string,object> json, int indice) : this()
        {
            Id = json["Cifra"].AsGuid();
            Dica = json["Dica"].AsString();
            Resposta = json["Resposta"].AsString();
            // Upper-casing here keeps the slot letters and the later comparison in
            // ChecarEstadoDaResposta in the same case.
            RespostaNormalizada = json["RespostaNormalizada"].AsString().ToUpper();
            IndiceDaRespostaPrincipal = json["IndiceDaRespostaPrincipal"].AsInt();
            Indice = indice;
            NeedsRating = json["NeedsRating"].AsBoolean();

            // Builds one slot per character. For "GATO" with IndiceDaRespostaPrincipal 2, slots 0
            // to 3 hold G, A, T and O, and only slot 2 is flagged. An index outside the answer
            // flags no slot.
            for (int i = 0; i < RespostaNormalizada.Length; i++)
            {
                Slots.Add(new Slot(RespostaNormalizada[i].ToString(), IndiceDaRespostaPrincipal == i, i));
            }
        }

        public Guid Id { get; set; }

        public string Dica { get; set; }

        public string Resposta { get; set; }

        public string RespostaNormalizada { get; set; }

        public int IndiceDaRespostaPrincipal { get; set; }

        public int Indice { get; set; }

        public bool NeedsRating { get; set; }

        public List<Slot> Slots { get; set; }

        [BsonIgnore]
        private ICifraController CifraController { get; set; }

        [BsonIgnore]
        public Puzzle Puzzle { get; private set; }

        [BsonIgnore]
        public Slot SlotSelecionado { get; private set; }

        [BsonIgnore]
        private int Length { get { return RespostaNormalizada.Length; } }

        /// <summary>
        /// Recomputed from the current letters on every read, with none of the reveal or erase side
        /// effects that Validar has.
        /// </summary>
        [BsonIgnore]
        public bool Correto { get { return ChecarEstadoDaResposta() == EstadoDaResposta.Correta; } }

        [BsonIgnore]
        private List<Slot> _slotsPrincipais { get; set; }

        /// <summary>
        /// The filter runs once and is then cached, so replacing Slots afterwards leaves this list
        /// holding the old slots.
        /// </summary>
        [BsonIgnore]
        public List<Slot> SlotsPrincipais { get {
                if (_slotsPrincipais == null)
                {
                    _slotsPrincipais = Slots.Where(s => s.RespostaPrincipal).ToList();
                }
                return _slotsPrincipais; } }

        public void Init(ICifraController cifraController, Puzzle p)
        {
            CifraController = cifraController;
            this.Puzzle = p;
        }

        /// <summary>
        /// Steps to the next position and wraps around, whether or not that slot is filled. With 5
        /// slots and slot 4 selected it returns 0, and with slot 1 selected it returns 2. With
        /// nothing selected it falls back to the first unvalidated slot, which may be -1.
        /// </summary>
        public int ProximoSlot()
        {
            if (SlotSelecionado == null)
            {
                return PrimeiroSlotVazio();
            }

            return SlotSelecionado.Indice + 1 < Slots.Count() ? SlotSelecionado.Indice + 1 : 0;
        }

        public int ProximoSlotVazio()
        {
            return ProximoSlotVazio(SlotSelecionado != null ? SlotSelecionado.Indice : -1);
        }

        /// <summary>
        /// Scans circularly, starting just after the reference and stopping when it comes back to
        /// it, so the reference slot itself is never checked. With 4 slots and a reference of 2 it
        /// checks 3, then 0, then 1. It returns the list position, or -1 when every other slot is
        /// validated.
        /// </summary>
        public int ProximoSlotVazio(int indiceSlotRef)
        {
            if (indiceSlotRef == -1)
            {
                return PrimeiroSlotVazio();
            }

            for (int i = (indiceSlotRef + 1) % Slots.Count(); indiceSlotRef != i;  i = (i + 1) % Slots.Count())
            {
                var slot = Slots[i];
                if (!slot.Validado)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the Indice of the first slot that is not Validado, or -1 when all are validated
        /// or there are no slots.
        /// </summary>
        public int PrimeiroSlotVazio()
        {
            foreach (var slot in Slots)
            {
                if (!slot.Validado)
                {
                    return slot.Indice;
                }
            }

            return -1;
        }

        public int UltimoSlotVazio()
        {
            for (int i = Slots.Count() - 1; i >= 0; i--)
            {
                if (!Slots[i].Validado)
                {
                    return Slots[i].Indice;
                }
            }

            return -1;
        }

        public int SlotAnteriorVazio()
        {
            return SlotAnteriorVazio(SlotSelecionado != null ? SlotSelecionado.Indice : -1);
        }

        /// <summary>
        /// Scans backward without wrapping. With a reference of 2 it checks 1 and then 0, and stops
        /// once i drops below zero. It returns -1 if neither of those is unvalidated.
        /// </summary>
        public int SlotAnteriorVazio(int indiceSlotRef)
        {
            if (indiceSlotRef == -1)
            {
                return UltimoSlotVazio();
            }
            
            for (int i = indiceSlotRef - 1; indiceSlotRef != i; i--)
            {
                if (i < 0)
                {
                    break;
                }

                var slot = Slots[i];
                if (!slot.Validado)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Clears the selection and resets each slot's display, then refreshes the UI once. Passing
        /// update false lets a caller batch several changes before a single refresh.
        /// </summary>
        public void Normalizar(bool update = true)
        {
            SlotSelecionado = null;

            foreach (var slot in Slots)
            {
                slot.Normalizar(update);
            }            

            if (update && CifraController != null)
            {
                CifraController.UpdateUI();
            }
        }

        /// <summary>
        /// Every slot is highlighted and the matching one is also selected. If no slot has this
        /// index, SlotSelecionado keeps its previous value.
        /// </summary>
        public void Selecionar(int indiceDoSlot, bool update = true)
        {
            foreach (var slot in Slots)
            {
                slot.Destacar(update);

                if (slot.Indice == indiceDoSlot)
                {
                    slot.Selecionar(update);
                    SlotSelecionado = slot;
                }
            }

            if (update && CifraController != null)
            {
                CifraController.UpdateUI();
            }
        }

        /// <summary>
        /// Looks only at the main-answer slots and highlights none of the others.
        /// </summary>
        public void SelecionarRespostaPrincipal(int indiceDoSlot, bool update = true)
        {
            foreach (var slot in SlotsPrincipais)
            {
                if (slot.Indice == indiceDoSlot)
                {
                    slot.Selecionar(update);
                    SlotSelecionado = slot;
                }
            }

            if (update && CifraController != null)
            {
                CifraController.UpdateUI();
            }
        }

        public void DestacarRespostaPrincipal(bool update = true)
        {
            foreach (var slot in SlotsPrincipais)
            {
                slot.Destacar(update);
            }

            if (update && CifraController != null)
            {
                CifraController.UpdateUI();
            }
        }

        private int QuantidadeDeSlotsVazios()
        {
            return Slots.Count(s => s.IsEmpty());
        }

        /// <summary>
        /// Returns true only when the target slot is empty and is the single empty slot left. With
        /// 5 slots, 4 filled and the index of the empty one, it returns true. It checks IsEmpty,
        /// not Validado.
        /// </summary>
        public bool CompletaCasoPreencherSlot(int index)
        {
            bool empty = Slots[index].IsEmpty();
            if (!empty)
            {
                return false;
            }

            int qtdVazios = QuantidadeDeSlotsVazios();
            
            if (qtdVazios > 1)
                return false;
            
            return true;
        }

        /// <summary>
        /// Requires a selected slot; with SlotSelecionado null this call throws a
        /// NullReferenceException.
        /// </summary>
        public void Preencher(string letra)
        {
            SlotSelecionado.Preencher(letra);
        }

        private void RevelarResposta()
        {
            foreach (var slot in Slots)
            {
                slot.Revelar();
            }
        }

        private void ApagarResposta()
        {
            foreach (var slot in Slots)
            {
                slot.Preencher(string.Empty, false);
            }
        }

        /// <summary>
        /// A correct answer reveals every slot. A wrong one clears all letters only when the
        /// puzzle's EraseWrongWord is set. An incomplete answer changes nothing.
        /// </summary>
        public EstadoDaResposta Validar()
        {
            switch (ChecarEstadoDaResposta())
            {
                case EstadoDaResposta.Correta:                    
                    RevelarResposta();
                    return EstadoDaResposta.Correta;
                case EstadoDaResposta.Incorreta:
                    // Puzzle is set only by Init, so calling this before Init throws here on a
                    // wrong answer.
                    if (this.Puzzle.EraseWrongWord)
                    {
                        ApagarResposta();
                    }
                    return EstadoDaResposta.Incorreta;
                case EstadoDaResposta.NaoPreenchida:
                    return EstadoDaResposta.NaoPreenchida;
                default:
                    return EstadoDaResposta.NaoPreenchida;
            }
        }

        /// <summary>
        /// Any blank slot gives NaoPreenchida before any comparison is made. Otherwise the letters
        /// are joined and compared after upper-casing both sides, so slots "g", "a", "t", "o" match
        /// "GATO" and give Correta.
        /// </summary>
        private EstadoDaResposta ChecarEstadoDaResposta()
        {
            var resultado = string.Empty;

            foreach (var slot in Slots)
            {
                if(string.IsNullOrEmpty(slot.LetraPreenchida))
                {
                    return EstadoDaResposta.NaoPreenchida;
                }

                resultado += slot.LetraPreenchida;
            }

            if (string.Equals(RespostaNormalizada.ToUpper(),resultado.ToUpper()))
            {
                return EstadoDaResposta.Correta;
            }

            return EstadoDaResposta.Incorreta;            
        }

        /// <summary>
        /// Resets each slot; SlotSelecionado is left as it was.
        /// </summary>
        public void Resetar()
        {
            foreach (var slot in Slots)
            {
                slot.Resetar();
            }
        }
    }
}
