using System;
using System.Collections.Generic;

namespace Velrolia.CodyCross.Domain.Interface
{
    /// <summary>
    /// The screen that plays a Puzzle; the Puzzle reports each checked answer, backspace, power-up,
    /// the win and when to save.
    /// </summary>
    public interface IPuzzleController
    {
        void AplicarPreenchimento(Guid idCifra, int indiceCifra, int indiceSlot,
            EstadoDaResposta estadoDaRepostaDaCifra,
            EstadoDaResposta estadoDaRepostaPrincipal, List<SlotParaPropagar> slotsParaPropagar, bool vitoria, int indiceCifraSelecionada, int indiceSlotSelecionado);

        void AplicarBackspace();

        void PowerUpUsado(Cifra cifra, int indiceSlot);

        void Vitoria();

        void Save();
    }
}
