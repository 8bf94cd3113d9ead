/*
 * Disables its button while an app invite runs and re-enables it whatever the result.
 */
using Velrolia.CodyCross.Service;
using UnityEngine;
using UnityEngine.UI;

public class FacebookInvite : MonoBehaviour
{
    public void OnClick()
    {
        GetComponent<Button>().interactable = false;
        ShareService.AppInvite((success) => {
            GetComponent<Button>().interactable = true;
        });
    }
}
