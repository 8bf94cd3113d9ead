/*
 * When clicked, makes sure a player exists, logging in with an empty string if there is none, and
 * then asks FacebookService to check the app link for an invite.
 */
using Velrolia.CodyCross.Service;
using UnityEngine;
using UnityEngine.UI;

public class FacebookAppLink : MonoBehaviour
{
    private static System.Action<bool> callback;

    public void OnClick()
    {
        Velrolia.CodyCross.Domain.Player player = PlayerService.GetPlayer();
        if (player == null)
        {
            PlayerService.Login(string.Empty, (Velrolia.CodyCross.Domain.Player p, bool newPlayer) => { CheckAppLink(); });
        }
        else
        {
            CheckAppLink();
        }
    }

    private void CheckAppLink()
    {
        FacebookService.CheckAppLinkForInvite((isInvite) =>{ });
    }

}
