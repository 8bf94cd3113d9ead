/*
 * Models one crossword-style puzzle: a list of Cifras, each a row of Slots, plus a main answer
 * built from one designated slot per Cifra. It keeps the selection state, meaning the selected
 * Cifra and whether input runs along the main answer. It routes taps, typed letters, backspaces
 * and power-ups through selection, validation and propagation, which reveals other slots that
 * share a solved letter. Results, victory and saving are reported to an IPuzzleController. Init
 * must run after construction or loading and before any input, because it supplies the controller
 * and the propagation settings and builds the per-letter and main-answer slot lookups.
 */
using System;
using System.Collections.Generic;
using Velrolia.CodyCross.Domain.Interface;
using Velrolia.MiniJSON;
using Velrolia.CodyCross.Util.Extensions;
using System.Linq;
using Velrolia;
using Velrolia.CodyCross.Service;
using UnityEngine;
using LiteDB;

namespace Velrolia.CodyCross.Domain
{
    /// <summary>
    /// One propagation step: SlotOrigem is the slot whose solved letter triggered it, and
    /// SlotTarget is the slot revealed because it needs the same letter. Lists of these go to the
    /// controller from ValidarResposta.
    /// </summary>
    public struct SlotParaPropagar
    {
        public Slot SlotOrigem;
        public Slot SlotTarget;

        public SlotParaPropagar(Slot slotOrigem, Slot slotTarget)
        {
            SlotOrigem = slotOrigem;
            SlotTarget = slotTarget;
        }
    }

    public class Puzzle
    {
        /// <summary>
        /// Bounds for RandomBucket. System.Random.Next excludes the upper bound, so buckets run
        /// from 0 to 9999.
        /// </summary>
        public const int MIN_BUCKET = 0;
        public const int MAX_BUCKET = 10000;

        /// <summary>
        /// Creates empty collections so the JSON constructor can append Cifras and Init can fill
        /// the lookups. The remaining runtime fields start cleared.
        /// </summary>
        public Puzzle()
        {
            Id = Guid.Empty;
            Language = Guid.Empty;
            Resposta = string.Empty;
            RespostaNormalizada = string.Empty;
            Versao = 0;
            PowerUpsGastos = 0;
            Cifras = new List<Cifra>();

            GenerateRandomBucket();

            CifraSelecionada = null;
            RespostaPrincipalSelecionada = false;

            SkipFilledSlots = true;
            EraseWrongWord = true;

            SlotsDaRespostaPrincipal = new List<Slot>();
            SlotsPorLetra = new Dictionary<string, List<Slot>>();
        }

        public Puzzle(Dictionary<string, object> json) : this()
        {
            Id = json["Id"].AsGuid();
            Language = json["Language"].AsGuid();
            Resposta = json["Resposta"].AsString();
            RespostaNormalizada = json["RespostaNormalizada"].AsString().ToUpper();
            Versao = json["Versao"].AsInt();

            // Each Cifra is built with its list position i. Selection code indexes Cifras by
            // Cifra.Indice, so the two must match.
            var ciphersList = json["Cifras"].AsList();
            for (int i = 0; i < ciphersList.Count(); i++)
            {
                Cifras.Add(new Cifra(ciphersList[i].AsDictionary(), i));
            }

            // Rolls the bucket again, replacing the value already drawn by the chained
            // constructor.
            GenerateRandomBucket();
        }

        public Guid Id { get; set; }
        public Guid Language { get; set; }
        public string Resposta { get; set; }
        public string RespostaNormalizada { get; set; }
        public int Versao { get; set; }
        public int PowerUpsGastos { get; set; }
        public List<Cifra> Cifras { get; set; }
        /// <summary>
        /// Persisted with the puzzle, unlike the BsonIgnore members below; it holds a value drawn
        /// by GenerateRandomBucket.
        /// </summary>
        public int RandomBucket { get; set; }

        //-------------------------------------ATRIBUTOS NAO SERIALIZADOS
        #region Atributos Não Serializados

        [BsonIgnore]
        private static System.Random _Rand { get; set; }

        [BsonIgnore]
        private static System.Random Rand
        {
            get
            {
                if (_Rand == null)
                {
                    _Rand = new System.Random();
                }
                return _Rand;
            }
        }

        /// <summary>
        /// Null until Init. Preencher, UsarPowerUp, ValidarResposta, VerificarVitoria and Save all
        /// call through it.
        /// </summary>
        [BsonIgnore]
        private IPuzzleController PuzzleController { get; set; }

        /// <summary>
        /// Null before the first selection and after RemoverSelecao on victory. Most navigation
        /// methods return early when it is null.
        /// </summary>
        [BsonIgnore]
        public Cifra CifraSelecionada { get; private set; }

        /// <summary>
        /// When true, input moves along the main-answer slots across Cifras instead of staying
        /// within one Cifra.
        /// </summary>
        [BsonIgnore]
        public bool RespostaPrincipalSelecionada { get; private set; }

        [BsonIgnore]
        public bool SkipFilledSlots { get; private set; }

        [BsonIgnore]
        public bool EraseWrongWord { get; private set; }

        [BsonIgnore]
        public bool SelectFirstSlot { get; private set; }

        /// <summary>
        /// Indices of the last tapped slot and Cifra, set to -1 by Init. SelecionarSlotComODedo
        /// compares against them to detect a repeated tap on the same slot.
        /// </summary>
        [BsonIgnore]
        public int UltimoSlotComDedo { get; private set; }

        [BsonIgnore]
        public int UltimaCifraComDedo { get; private set; }

        /// <summary>
        /// Latched to true once the main answer matches. ValidarRespostaPrincipal then returns
        /// Correta at once, and only Resetar clears it.
        /// </summary>
        [BsonIgnore]
        public bool RespostaPrincipalCorreta { get; private set; }

        [BsonIgnore]
        public bool RespostaPrincipalValidada
        {
            get
            {
                foreach (var slot in SlotsDaRespostaPrincipal)
                {
                    if (!slot.Validado)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Built by Init with one slot per Cifra in Cifras order, so position i here belongs to
        /// Cifras[i]. Several methods rely on this to treat a list position as a Cifra index.
        /// </summary>
        [BsonIgnore]
        public List<Slot> SlotsDaRespostaPrincipal { get; private set; }

        /// <summary>
        /// Maps each correct letter to all slots, across every Cifra, that need it.
        /// CarregarPropagacoes draws its reveal targets from here.
        /// </summary>
        [BsonIgnore]
        public Dictionary<string, List<Slot>> SlotsPorLetra { get; private set; }

        [BsonIgnore]
        private TestePropagacao TestePropagacao { get; set; }

        [BsonIgnore]
        public float Progress {
            get {
                float cifrasCompletas = (float)Cifras.Count(c => c.Correto);
                float cifrasTotal = (float)Cifras.Count();
                return cifrasCompletas/cifrasTotal;
            }
        }

        #endregion
        //---------------------------------------------------FIM DOS ATRIBUTOS

        #region Métodos
        public void Init(IPuzzleController puzzleController, TestePropagacao testePropagacao, bool skipFilledSlots = true, bool eraseWrongWord = true, bool selectFirstSlot = false)
        {
            // Each call appends to SlotsPorLetra and SlotsDaRespostaPrincipal without clearing
            // them, so it belongs once per puzzle instance.
            this.PuzzleController = puzzleController;
            UpdateSettings(skipFilledSlots, eraseWrongWord, selectFirstSlot);
            this.TestePropagacao = testePropagacao;
            this.UltimaCifraComDedo = -1;
            this.UltimoSlotComDedo = -1;

            for (int i = 0; i < Cifras.Count; i++)
            {
                Cifra cifra = Cifras[i];

                for(int j = 0; j < cifra.Slots.Count; j++)
                {
                    Slot slot = cifra.Slots[j];
                    string letraCorreta = slot.LetraCorreta;

                    if (SlotsPorLetra.ContainsKey(letraCorreta))
                    {
                        SlotsPorLetra[letraCorreta].Add(slot);
                    }
                    else
                    {
                        List<Slot> slots = new List<Slot>();
                        slots.Add(slot);
                        SlotsPorLetra.Add(letraCorreta, slots);
                    }
                }

                // Adds this Cifra's main-answer slot at the same position the Cifra has in Cifras,
                // which keeps the two lists aligned.
                SlotsDaRespostaPrincipal.Add(cifra.Slots[cifra.IndiceDaRespostaPrincipal]);
            }
        }

        public void UpdateSettings(bool skipFilledSlots, bool eraseWrongWord, bool selectFirstSlot)
        {
            this.SkipFilledSlots = skipFilledSlots;
            this.EraseWrongWord = eraseWrongWord;
            this.SelectFirstSlot = selectFirstSlot;
        }

        /// <summary>
        /// Handles a tap. A second tap on the slot already selected flips main-answer mode when
        /// either the selected slot or the tapped slot belongs to the main answer. Otherwise
        /// main-answer mode continues only for a main-answer slot. A tapped validated slot is
        /// replaced by the first unvalidated main-answer slot, or outside that mode by the Cifra's
        /// first empty slot.
        /// </summary>
        public void SelecionarSlotComODedo(int indiceDaCifra, int indiceDoSlot)
        {
            if (indiceDoSlot < 0 || indiceDaCifra < 0)
                return;

            Cifra cifraAtual = CifraSelecionada;
            if(cifraAtual != null)
            {
                // Both tests are ORs, so repeating the previous tap's coordinates counts as a
                // repeat even when the selected Cifra differs.
                if(cifraAtual.Indice == indiceDaCifra || (UltimaCifraComDedo == indiceDaCifra && UltimoSlotComDedo == indiceDoSlot))
                {
                    if(cifraAtual.SlotSelecionado != null)
                    {
                        if(cifraAtual.SlotSelecionado.Indice == indiceDoSlot || UltimoSlotComDedo == indiceDoSlot)
                        {
                            if(cifraAtual.SlotSelecionado.RespostaPrincipal || this.Cifras[indiceDaCifra].Slots[indiceDoSlot].RespostaPrincipal)
                            {
                                this.RespostaPrincipalSelecionada = !this.RespostaPrincipalSelecionada;
                                UltimaCifraComDedo = indiceDaCifra;
                                UltimoSlotComDedo = indiceDoSlot;
                                FazerSelecao(indiceDaCifra, indiceDoSlot);
                                return;
                            }
                        }
                    }
                }
            }
            
            // Recorded before any redirection below, so the next tap is compared with where the
            // finger landed, not with where selection ended up.
            UltimaCifraComDedo = indiceDaCifra;
            UltimoSlotComDedo = indiceDoSlot;
            
            if (RespostaPrincipalSelecionada && this.Cifras[indiceDaCifra].Slots[indiceDoSlot].RespostaPrincipal)
            {
                if (this.Cifras[indiceDaCifra].Slots[indiceDoSlot].Validado)
                {

                    // Yields a Cifra index because main-answer slots line up with Cifras; -1 when
                    // all are validated, and the tapped slot then stays selected.
                    int primeiroVazio = PrimeiroSlotVazioDaRespostaPrincipal();
                    if (primeiroVazio != -1)
                    {
                        indiceDaCifra = primeiroVazio;
                        indiceDoSlot = this.Cifras[indiceDaCifra].IndiceDaRespostaPrincipal;
                    }
                }
                FazerSelecao(indiceDaCifra, indiceDoSlot);
            }
            else
            {
                RespostaPrincipalSelecionada = false;
                if (this.Cifras[indiceDaCifra].Slots[indiceDoSlot].Validado) { 
                     indiceDoSlot = this.Cifras[indiceDaCifra].PrimeiroSlotVazio();
                }
                FazerSelecao(indiceDaCifra, indiceDoSlot);
            }
        }


        /// <summary>
        /// Programmatic selection used by keyboard navigation and power-ups. With SkipFilledSlots
        /// set, a validated target moves forward to the next empty slot of the same Cifra, or stays
        /// put if there is none. The previous Cifra is normalized first so its highlight does not
        /// linger. Main-answer mode survives only if the final slot is a main-answer slot;
        /// otherwise the mode is dropped and its highlight cleared.
        /// </summary>
        public void SelecionarSlot(int indiceDaCifra, int indiceDoSlot, bool forceRespostaPrincipal = false, bool update = true)
        {
            if (indiceDoSlot < 0 || indiceDaCifra < 0)
                return;

            Cifra cifraAnterior = CifraSelecionada;

            if (SkipFilledSlots && this.Cifras[indiceDaCifra].Slots[indiceDoSlot].Validado)
            {
                var nextEmptyIndex = this.Cifras[indiceDaCifra].ProximoSlotVazio(indiceDoSlot);
                if (nextEmptyIndex != -1)
                {
                    indiceDoSlot = nextEmptyIndex;
                }
            }

            if (cifraAnterior != null)
            {
                cifraAnterior.Normalizar(update);
            }

            if (RespostaPrincipalSelecionada && this.Cifras[indiceDaCifra].Slots[indiceDoSlot].RespostaPrincipal)
            {
                SelecionarRespostaPrincipal(indiceDaCifra, indiceDoSlot, update);
            }
            else
            {
                if (RespostaPrincipalSelecionada)
                {
                    RespostaPrincipalSelecionada = false;
                    RemoverDestaqueDaRespostaPrincipal(update);
                }

                CifraSelecionada = this.Cifras[indiceDaCifra];
                CifraSelecionada.Selecionar(indiceDoSlot, update);
            }
        }

        /// <summary>
        /// Applies a tap already decided by SelecionarSlotComODedo. It clears the previous Cifra
        /// and the main-answer highlight, then selects either along the main answer or inside one
        /// Cifra. With SelectFirstSlot set, the tapped slot is replaced by the first unvalidated or
        /// empty one.
        /// </summary>
        private void FazerSelecao(int indiceDaCifra, int indiceDoSlot, bool update = true)
        {
            if (indiceDaCifra < 0)
                return;

            Cifra cifraAnterior = CifraSelecionada;
            if (cifraAnterior != null)
            {
                cifraAnterior.Normalizar(update);
            }

            RemoverDestaqueDaRespostaPrincipal(update);

            if (this.RespostaPrincipalSelecionada)
            {
                if (SelectFirstSlot)
                {
                    SelecionarPrimeiroSlotDaPalavraPrincipal();
                }
                else
                {
                    for (int i = 0; i < this.SlotsDaRespostaPrincipal.Count(); i++)
                    {
                        // Comparing a list position with indiceDaCifra works because
                        // SlotsDaRespostaPrincipal is aligned with Cifras. The tapped Cifra's slot
                        // is selected and the others are only highlighted.
                        if (i == indiceDaCifra)
                        {
                            this.SlotsDaRespostaPrincipal[i].Selecionar(update);
                        }
                        else
                        {
                            this.SlotsDaRespostaPrincipal[i].Destacar(update);
                        }
                    }
                    CifraSelecionada = this.Cifras[indiceDaCifra];
                }
                CifraSelecionada.SelecionarRespostaPrincipal(indiceDoSlot, true);
            }
            else
            {
                CifraSelecionada = this.Cifras[indiceDaCifra];
                if (SelectFirstSlot)
                {
                    indiceDoSlot = CifraSelecionada.PrimeiroSlotVazio();
                }
                CifraSelecionada.Selecionar(indiceDoSlot, update);
            }
        }

        /// <summary>
        /// Advances after input. In main-answer mode it scans the main-answer slots cyclically,
        /// starting after the current one, and takes the first unvalidated slot, or any slot if
        /// SkipFilledSlots is off. Once all of them are validated it leaves for the first
        /// incomplete Cifra. Inside a Cifra with no further slot, it wraps to slot 0 if
        /// EraseWrongWord is off and otherwise moves to the next Cifra.
        /// </summary>
        public void SelecionarProximoSlot(bool update = true)
        {
            if (CifraSelecionada == null)
                return;

            int indiceDoProximo;
            if (RespostaPrincipalSelecionada)
            {
                if (RespostaPrincipalValidada)
                {
                    SelecionarPrimeiraCifraVazia();
                    return;
                }
                else
                {
                    indiceDoProximo = SlotsDaRespostaPrincipal.IndexOf(CifraSelecionada.SlotSelecionado);
                    // Example with 5 main-answer slots and the current one at position 3:
                    // positions 4, 0, 1 and 2 are tried, and the loop stops before revisiting 3.
                    for (int i = (indiceDoProximo + 1) % this.SlotsDaRespostaPrincipal.Count; i != indiceDoProximo; i = (i + 1) % this.SlotsDaRespostaPrincipal.Count())
                    {
                        Slot slot = SlotsDaRespostaPrincipal[i];
                        if (!slot.Validado || !this.SkipFilledSlots)
                        {
                            SelecionarRespostaPrincipal(slot.Cifra.Indice, slot.Indice, update);
                            break;
                        }
                    }
                }
            }
            else
            {
                int nextIndex = -1;
                if (this.SkipFilledSlots)
                {
                    nextIndex = CifraSelecionada.ProximoSlotVazio();
                }
                else
                {
                    nextIndex = CifraSelecionada.ProximoSlot();
                }


                if (nextIndex > -1)
                {
                    SelecionarSlot(CifraSelecionada.Indice, nextIndex, false, update);
                }
                else if (this.EraseWrongWord == false)
                {
                    SelecionarSlot(CifraSelecionada.Indice, 0, false, true);
                }
                else
                {
                    SelecionarProximaCifra(update);
                }
            }
        }

        /// <summary>
        /// Backward counterpart of SelecionarProximoSlot. Main-answer mode wraps from position 0 to
        /// the last slot. Inside a Cifra it only moves to an earlier empty slot and does nothing if
        /// there is none.
        /// </summary>
        public void SelecionarSlotAnterior()
        {
            if (CifraSelecionada == null)
                return;

            int indiceDoAnterior;
            if (RespostaPrincipalSelecionada)
            {
                indiceDoAnterior = SlotsDaRespostaPrincipal.IndexOf(CifraSelecionada.SlotSelecionado);
                // Example with 5 slots and the current one at 0: i starts at -1, wraps to 4, then
                // tries 3, 2 and 1.
                for (int i = indiceDoAnterior - 1; i != indiceDoAnterior; i--)
                {
                    if (i < 0)
                        i = SlotsDaRespostaPrincipal.Count() - 1;
                    Slot slot = SlotsDaRespostaPrincipal[i];
                    if (!slot.Validado || !this.SkipFilledSlots)
                    {
                        SelecionarRespostaPrincipal(slot.Cifra.Indice, slot.Indice);
                        break;
                    }
                }
            }
            else
            {
                int previousIndex = -1;
                previousIndex = CifraSelecionada.SlotAnteriorVazio();

                if (previousIndex > -1)
                {
                    SelecionarSlot(CifraSelecionada.Indice, previousIndex);
                }
            }
        }

        /// <summary>
        /// Enters main-answer mode, then selects the first incomplete Cifra through
        /// SelecionarCifra.
        /// </summary>
        private void SelecionarRespostaPrincipal()
        {
            RespostaPrincipalSelecionada = true;
            SelecionarPrimeiraCifraVazia();
        }

        /// <summary>
        /// Selects the main-answer slot inside the target Cifra, matched by Indice, and highlights
        /// the main-answer slot of every other Cifra so the whole answer shows as one line.
        /// </summary>
        private void SelecionarRespostaPrincipal(int indiceDaCifra, int indiceDoSlot, bool update = true)
        {
            RespostaPrincipalSelecionada = true;

            if (CifraSelecionada != null)
            {
                CifraSelecionada.Normalizar(update);
            }

            foreach (Cifra cifra in Cifras)
            {
                if (cifra.Indice == indiceDaCifra)
                {
                    CifraSelecionada = cifra;
                    cifra.SelecionarRespostaPrincipal(indiceDoSlot, update);
                }
                else
                    cifra.DestacarRespostaPrincipal(update);
            }
        }

        /// <summary>
        /// A null Cifra, as passed when every Cifra is already correct, makes this a no-op.
        /// Otherwise selection starts at the Cifra's first empty slot.
        /// </summary>
        public void SelecionarCifra(Cifra cifra, bool update = true)
        {
            if (cifra == null)
                return;

            SelecionarSlot(cifra.Indice, cifra.PrimeiroSlotVazio(), false, update);
        }

        public void SelecionarProximaCifra(bool update = true)
        {
            if (CifraSelecionada == null)
            {
                SelecionarPrimeiraCifraVazia(update);
            }
            else
            {   
                // Cyclic search for the next Cifra that is not correct. Example with 4 Cifras and
                // the current one at 2: Cifras 3, 0 and 1 are checked, and if all are correct the
                // loop ends back at 2 and reselects the current Cifra.
                int indiceDaProxima = (CifraSelecionada.Indice + 1) % Cifras.Count();

                while (CifraSelecionada.Indice != indiceDaProxima)
                {
                    if (!Cifras[indiceDaProxima].Correto)
                        break;
                    indiceDaProxima = (indiceDaProxima + 1) % Cifras.Count();
                }
                SelecionarCifra(Cifras[indiceDaProxima], update);
            }
        }

        public void SelecionarCifraAnterior()
        {
            if (CifraSelecionada == null)
            {
                SelecionarPrimeiraCifraVazia();
            }
            else
            {
                // Backward search in which an index of -1 wraps to the last Cifra inside the loop.
                // Example with 3 Cifras and the current one at 1: 0 is checked, then -1 wraps to
                // 2, and if both are correct the index reaches 1 and the current Cifra is
                // reselected.
                int indiceDaProxima = CifraSelecionada.Indice - 1;

                while (CifraSelecionada.Indice != indiceDaProxima)
                {
                    if (indiceDaProxima < 0)
                        indiceDaProxima = Cifras.Count() - 1;
                    if (!Cifras[indiceDaProxima].Correto)
                        break;
                    indiceDaProxima = indiceDaProxima - 1;
                }
                SelecionarCifra(Cifras[indiceDaProxima]);
            }
        }

        public void SelecionarPrimeiraCifraVazia(bool update = true)
        {
            // FirstOrDefault gives null when all Cifras are correct, and SelecionarCifra ignores
            // that.
            var primeiraCifra = Cifras.FirstOrDefault(c => !c.Correto);
            SelecionarCifra(primeiraCifra, update);
        }

        public void SelecionarPrimeiroSlotDaPalavraPrincipal(bool update = true)
        {
            // Works only in main-answer mode. It picks the first unvalidated main-answer slot in
            // Cifra order and leaves selection unchanged if all are validated.
            if (!RespostaPrincipalSelecionada)
                return;
            foreach(Slot slot in SlotsDaRespostaPrincipal)
            {
                if (!slot.Validado)
                {
                    SelecionarRespostaPrincipal(slot.Cifra.Indice, slot.Indice, update);
                    return;
                }
            }
        }

        private void RemoverDestaqueDaRespostaPrincipal(bool update = true)
        {
            foreach (Slot slot in SlotsDaRespostaPrincipal)
            {
                slot.Normalizar(update);
            }
        }

        private int PrimeiroSlotVazioDaRespostaPrincipal()
        {
            // Returns a list position, which equals a Cifra index through the alignment built in
            // Init, or -1 when every main-answer slot is validated.
            for (int i = 0; i < SlotsDaRespostaPrincipal.Count(); i++)
            {
                if (!this.SlotsDaRespostaPrincipal[i].Validado)
                {
                    return i;
                }
            }
            return -1;
        }

        private void RemoverSelecao()
        {
            // Expects a selected Cifra. ValidarResposta calls this on victory, right after reading
            // that Cifra.
            CifraSelecionada.Normalizar();
            CifraSelecionada = null;
        }

        #region Edição
        public void Preencher(string letra)
        {
            // Handles one key: a letter, or an empty or whitespace string meaning backspace.
            // Typing on a completed Cifra outside main-answer mode jumps to the next Cifra. With
            // no slot selected, or a validated slot selected, it only moves selection. None of
            // these early paths saves.
            if (CifraSelecionada == null)
                return;

            if (CifraSelecionada.Correto && !RespostaPrincipalSelecionada)
            {
                if (!string.IsNullOrEmpty(letra))
                {
                    SelecionarProximaCifra();
                }
                return;
            }

            if (CifraSelecionada.SlotSelecionado == null)
            {
                SelecionarProximoSlot();
                return;
            }

            if (CifraSelecionada.SlotSelecionado.Validado)
            {
                if (string.IsNullOrEmpty(letra))
                {
                    SelecionarSlotAnterior();
                }
                else
                {
                    SelecionarProximoSlot();
                }
                return;
            }

            string letraAnterior = CifraSelecionada.SlotSelecionado.LetraPreenchida;

            CifraSelecionada.Preencher(letra);

            if (string.IsNullOrEmpty(letra.Trim()))
            {
                // Backspace on a slot that was already empty steps back. If that earlier slot
                // holds a letter that may be erased, the recursive call erases it, so one press
                // deletes the previous letter. The nested call runs its own AplicarBackspace and
                // Save before this frame runs its own.
                if (string.IsNullOrEmpty(letraAnterior))
                {
                    SelecionarSlotAnterior();

                    if (CifraSelecionada.SlotSelecionado.Preenchido() && (SkipFilledSlots || !CifraSelecionada.SlotSelecionado.Validado))
                        Preencher(string.Empty);
                }
                PuzzleController.AplicarBackspace();
            }
            else
            {
                // A typed letter is checked at once, and ValidarResposta also moves selection and
                // notifies the controller.
                ValidarResposta(CifraSelecionada.SlotSelecionado);
            }

            Save();
        }

        /// <summary>
        /// Returns false without spending anything on a validated slot. Otherwise it selects the
        /// slot and types its correct letter through Preencher, so validation, propagation and
        /// selection run as for typed input. It then reveals the slot, counts the power-up, saves
        /// and notifies the controller.
        /// </summary>
        public bool UsarPowerUp(Slot slot)
        {
            if (slot.Validado)
                return false;

            SelecionarSlot(slot.Cifra.Indice, slot.Indice, false, true);
            Preencher(slot.LetraCorreta);
            slot.Revelar();
            PowerUpsGastos++;
            Save();

            PuzzleController.PowerUpUsado(slot.Cifra, slot.Indice);
            return true;
        }

        public void PreencherTudo()
        {
            // Reveals every slot directly, without validation, propagation, saving or controller
            // calls.
            foreach (Cifra cifra in Cifras)
            {
                foreach (Slot slot in cifra.Slots)
                {
                    slot.Revelar();
                }
            }
        }

        private void ApagarRespostaPrincipal()
        {
            foreach (Slot slot in SlotsDaRespostaPrincipal)
            {
                slot.Preencher(string.Empty);
            }
        }

        private void RevelarRespostaPrincipal()
        {
            foreach (Slot slot in SlotsDaRespostaPrincipal)
            {
                slot.Revelar(false);
            }
        }

        public void ValidarResposta(Slot slot)
        {
            // Runs only for a filled slot that is not yet validated. The main answer is checked
            // before the Cifra because that check may erase wrong main-answer letters. Propagation
            // runs only for a Cifra just found correct, and victory is checked when either check
            // succeeds.
            if (slot.Validado || !slot.Preenchido())
            {
                return;
            }

            EstadoDaResposta estadoRespostaPrincipal = EstadoDaResposta.NaoPreenchida;
            if (slot.RespostaPrincipal)
            {
                estadoRespostaPrincipal = ValidarRespostaPrincipal(slot);
            }

            EstadoDaResposta estadoResposta = slot.Cifra.Validar();

            List<SlotParaPropagar> propagacao = new List<SlotParaPropagar>();
            if (estadoResposta == EstadoDaResposta.Correta)
            {
                propagacao = Propagar(slot.Cifra);
            }

            bool victory = false;
            if (estadoResposta == EstadoDaResposta.Correta || estadoRespostaPrincipal == EstadoDaResposta.Correta)
            {
                victory = VerificarVitoria();
            }

            // Captured before selection moves, so the controller receives both where the letter
            // went and, further down, where selection went next. For the call from Preencher, the
            // selected Cifra is the slot's Cifra.
            Guid cifraValidable = CifraSelecionada.Id;
            int cifraIndex = CifraSelecionada.Indice;
            int slotIndex = CifraSelecionada.SlotSelecionado.Indice;

            // Next selection: victory clears it. In main-answer mode, a correct main answer moves
            // to the next incomplete Cifra. With EraseWrongWord set, a wrong main answer restarts
            // at its first unvalidated slot, and a wrong word leaves the mode and restarts the
            // word; anything else advances. Outside that mode, a correct word moves to the next
            // Cifra, and a wrong one restarts or advances by the same setting.
            if (victory)
            {
                RemoverSelecao();
            }
            else if (RespostaPrincipalSelecionada)
            {
                if (estadoRespostaPrincipal == EstadoDaResposta.Correta)
                {
                    SelecionarProximaCifra(false);
                }
                else if (estadoRespostaPrincipal == EstadoDaResposta.Incorreta)
                {
                    if (EraseWrongWord)
                    {
                        SelecionarPrimeiroSlotDaPalavraPrincipal(false);
                    }
                    else
                    {
                        SelecionarProximoSlot();
                    }
                }
                else if (estadoResposta == EstadoDaResposta.Incorreta)
                {
                    if (EraseWrongWord)
                    {
                        RespostaPrincipalSelecionada = false;
                        RemoverDestaqueDaRespostaPrincipal(false);
                        SelecionarCifra(CifraSelecionada, false);
                    }
                    else
                    {
                        SelecionarProximoSlot();
                    }
                }
                else
                {
                    SelecionarProximoSlot();
                }
            }
            else
            {
                if (estadoResposta == EstadoDaResposta.Correta)
                {
                    SelecionarProximaCifra(false);
                }
                else if (estadoResposta == EstadoDaResposta.Incorreta)
                {
                    if (EraseWrongWord)
                    {
                        SelecionarCifra(CifraSelecionada, false);
                    }
                    else
                    {
                        SelecionarProximoSlot();
                    }
                }
                else
                {
                    SelecionarProximoSlot();
                }
            }

            // estes valores podem ser null, passa como -1
            var cifraNextValidable = CifraSelecionada != null ? CifraSelecionada.Indice : -1;
            var slotNextValidable = (CifraSelecionada != null && CifraSelecionada.SlotSelecionado != null) ? CifraSelecionada.SlotSelecionado.Indice : -1;

            PuzzleController.AplicarPreenchimento(cifraValidable, cifraIndex, slotIndex, estadoResposta, estadoRespostaPrincipal, propagacao, victory, cifraNextValidable, slotNextValidable);
        }

        private EstadoDaResposta ValidarRespostaPrincipal(Slot slot)
        {
            // Concatenates the filled letters in Cifra order, and any empty slot means
            // NaoPreenchida. Example: for answer GATO, slots G, A, T and O match
            // case-insensitively, latch RespostaPrincipalCorreta and reveal the four slots. A
            // mismatch with EraseWrongWord set erases all main-answer letters.
            if (RespostaPrincipalCorreta)
            {
                return EstadoDaResposta.Correta;
            }
            string palavra = string.Empty;
            foreach(Slot s in SlotsDaRespostaPrincipal)
            {
                if (string.IsNullOrEmpty(s.LetraPreenchida))
                {
                    return EstadoDaResposta.NaoPreenchida;
                }
                palavra += s.LetraPreenchida;
            }

            if (String.Equals(RespostaNormalizada.ToUpper(), palavra.ToUpper()))
            {
                RespostaPrincipalCorreta = true;
                RevelarRespostaPrincipal();
                return EstadoDaResposta.Correta;
            }
            if (EraseWrongWord)
            {
                ApagarRespostaPrincipal();
            }
            return EstadoDaResposta.Incorreta;
        }

        public bool VerificarVitoria()
        {
            // Same test as IsCorrect, but it also tells the controller about the victory. An empty
            // Cifras list counts as a win.
            foreach (Cifra cifra in Cifras)
            {
                if (!cifra.Correto)
                    return false;
            }
            PuzzleController.Vitoria();
            return true;
        }

        #region Propagação

        public List<SlotParaPropagar> Propagar(Cifra cifra)
        {
            // Each distinct correct letter of the solved Cifra is propagated once; for a word like
            // ARARA, only A and R are processed. The combined list is shuffled, which randomizes
            // the order the controller receives.
            List<string> letrasReveladas = new List<string>();
            List<SlotParaPropagar> propagacao = new List<SlotParaPropagar>();

            foreach (Slot slot in cifra.Slots)
            {
                if (!letrasReveladas.Contains(slot.LetraCorreta))
                {
                    propagacao.AddRange(CarregarPropagacoes(slot));
                    letrasReveladas.Add(slot.LetraCorreta);
                }
            }

            propagacao.Shuffle();

            return propagacao;
        }

        public List<SlotParaPropagar> PropagarRespostaPrincipal()
        {
            // Same as Propagar, but over the main-answer slots.
            List<string> letrasReveladas = new List<string>();
            List<SlotParaPropagar> propagacao = new List<SlotParaPropagar>();

            foreach (Slot slot in SlotsDaRespostaPrincipal)
            {
                if (!letrasReveladas.Contains(slot.LetraCorreta))
                {
                    propagacao.AddRange(CarregarPropagacoes(slot));
                    letrasReveladas.Add(slot.LetraCorreta);
                }
            }

            propagacao.Shuffle();
            return propagacao;
        }

        private List<SlotParaPropagar> CarregarPropagacoes(Slot slot)
        {
            List<SlotParaPropagar> propagacao = new List<SlotParaPropagar>();
            List<int> valoresDePropagacao = TestePropagacao.ValoresDePropagacao();
            // Picks one of the first four configured values at random. UnityEngine.Random.Range
            // with int arguments excludes the maximum, so indices 0 to 3 are used and
            // ValoresDePropagacao must hold at least four entries.
            int numeroDeSlotsParaPropagar = valoresDePropagacao[UnityEngine.Random.Range(0, 4)];
            // Candidates share the letter, are unvalidated, and would not complete their Cifra if
            // revealed. An empty main-answer slot qualifies only while more main-answer slots are
            // empty than MinimoDeSlotsDisponiveis; with a minimum of 2, three empty slots allow it
            // and two do not. The list is materialized before any reveal below.
            List<Slot> slotsPotenciais = (from s in SlotsPorLetra[slot.LetraCorreta]
                                               where !s.Validado
                                               where !s.Cifra.CompletaCasoPreencherSlot(s.Indice)
                                               where !s.IsEmpty() || !s.RespostaPrincipal ||
                                                    (s.IsEmpty() && s.RespostaPrincipal && QuantidadeDeSlotsVaziosDaRespostaPrincipal() > TestePropagacao.MinimoDeSlotsDisponiveis)
                                         select s).ToList();
            slotsPotenciais.Shuffle();
            for (int i = 0; i < numeroDeSlotsParaPropagar; i++)
            {
                if (i >= slotsPotenciais.Count()) break;
                Slot target = slotsPotenciais[i];
                // Rechecked because reveals earlier in this loop can leave a candidate's Cifra one
                // slot from complete. Such a candidate is skipped and the target count grows by
                // one so the next candidate takes its place, until the list runs out.
                if (!target.Cifra.CompletaCasoPreencherSlot(target.Indice))
                {
                    target.Revelar(false);
                    propagacao.Add(new SlotParaPropagar(slot, target));
                }
                else
                {
                    numeroDeSlotsParaPropagar++;
                }
            }

            return propagacao;
        }

        private int QuantidadeDeSlotsVaziosDaRespostaPrincipal()
        {
            return (from s in SlotsDaRespostaPrincipal
                    where s.IsEmpty()
                    select s).Count();
        }

        #endregion

        #region Save

        private void Save()
        {
            // All persistence goes through the controller.
            PuzzleController.Save();
        }

        #endregion
        #endregion
        #endregion

        public void Resetar()
        {
            // Clears main-answer state and the power-up count, resets every Cifra, reselects the
            // first incomplete one and saves.
            this.RespostaPrincipalSelecionada = false;
            this.RespostaPrincipalCorreta = false;
            PowerUpsGastos = 0;
            foreach (Cifra cifra in Cifras)
            {
                cifra.Resetar();
            }

            SelecionarPrimeiraCifraVazia();
            Save();
        }

        public bool EmBranco()
        {
            // True when no slot in any Cifra holds a letter, and also for a puzzle with no Cifras.
            foreach (Cifra cifra in Cifras)
            {
                foreach (Slot slot in cifra.Slots)
                {
                    if (slot.Preenchido())
                        return false;
                }
            }
            return true;
        }

        public bool IsCorrect()
        {
            // Checks completion without notifying the controller, unlike VerificarVitoria.
            foreach (Cifra cifra in Cifras)
            {
                if (!cifra.Correto)
                    return false;
            }

            return true;
        }

        public void GenerateRandomBucket()
        {
            // Overwrites RandomBucket with a value from 0 to 9999 drawn from the shared generator.
            this.RandomBucket = Rand.Next(MIN_BUCKET, MAX_BUCKET);
        }
    }
}
