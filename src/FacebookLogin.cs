using System.Collections;
using System.Collections.Generic;
using Velrolia.CodyCross.Service;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class FacebookLogin : MonoBehaviour {

    public Text Greeting;
    public Image ProfilePicture;

    public void OnClick()
    {
        if (FB.IsLoggedIn) {
            Logout();
        } else {
            Login();
        }
    }

    private void Login()
    {

        Greeting.text = "Working...";
        GetComponent<Button>().interactable = false;

        FacebookService.Login((success, errorMessage) => {
            // get user data
            FacebookService.GetUserData((getDataSuccess,user) => {
                if (getDataSuccess) {
                    Greeting.text = "Hello, " + user.FirstName + "!";
                    GetComponentInChildren<Text>().text = "Logout";
                    FacebookService.GetUserPicture((url) =>
                    {
                        SetProfilePicture(url);
#if !UNITY_WEBPLAYER
                        StartCoroutine(SetProfilePicture(url));
#endif
                    },200,200);
                    
                } else {
                    Greeting.text = "Login failed! Please try again.";                        
                }
                GetComponent<Button>().interactable = true;
            });
        });
    }

    private void Logout() {
        FacebookService.Logout(success => {
            Greeting.text = "Hello, stranger. Please log in below.";
            ProfilePicture.sprite = null;
            ProfilePicture.color = new Color(231,231,231);
            GetComponentInChildren<Text>().text = "Login";
        });
    }

    private IEnumerator SetProfilePicture(System.Uri url) {
        WWW www = new WWW(url.ToString());
        yield return www;
        ProfilePicture.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));

    }
}
