/*
 * Gates the Facebook test buttons on SDK initialization: Start applies the current state, and
 * clicking this button initializes the service if needed before enabling the other buttons.
 */
using Velrolia.CodyCross.Service;
using UnityEngine;
using UnityEngine.UI;

public class FacebookInit : MonoBehaviour
{
    public Button LoginButton;
    public Button InviteButton;
    public Button LoadButton;

    private void Start()
    {
        print("Facebook Initialized? " + FacebookService.IsInitialized);
        SetLayout(FacebookService.IsInitialized);
    }

    public void OnClick()
    {
        if (FacebookService.IsInitialized)
        {
            SetLayout(true);
        }
        else
        {
            FacebookService.Initialize(delegate() {
                SetLayout(true);
            });
        }
    }

    public void SetLayout(bool isInitialized)
    {
        LoginButton.interactable = isInitialized;
        InviteButton.interactable = isInitialized;
        LoadButton.interactable = isInitialized;
        // This init button is set to the inverse of the others, so it can only be pressed while
        // uninitialized.
        GetComponent<Button>().interactable = !isInitialized;
        if (FacebookService.IsLoggedIn)
        {
            LoginButton.GetComponentInChildren<Text>().text = "Logout";
        }
    }
}
