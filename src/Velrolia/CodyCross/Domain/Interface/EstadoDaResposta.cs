namespace Velrolia.CodyCross.Domain.Interface
{
    /// <summary>
    /// What checking a word (a Cifra, or the puzzle's main answer) gives.
    /// </summary>
    public enum EstadoDaResposta
    {
        Correta,
        Incorreta,
        EmBranco,
        NaoPreenchida
    }
}
