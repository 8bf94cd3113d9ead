namespace Velrolia.CodyCross.Controller.Modal.Collect
{
    /// <summary>
    /// Why a claim showed no collect modal.
    /// </summary>
    public enum ClaimError
    {
        CLAIM_FAILED,
        FAQ_OPEN,
        MODAL_ALREADY_OPEN,
        NOT_NECESSARY
    }
}
