using System.Collections;
using System.Collections.Generic;
using Velrolia.CodyCross.Service;
using UnityEngine;
using UnityEngine.UI;

public class FacebookLoad : MonoBehaviour
{
    public Text Greeting;
    public Image ProfilePicture;

    public void OnClick()
    {
        Greeting.text = "Working...";
        GetComponent<Button>().interactable = false;
        FacebookService.GetUserData((success, user) =>
        {
            if (success)
            {
                Greeting.text = "Hello, " + user.FirstName + "!";
                FacebookService.GetUserPicture((url) =>
                {
                    SetProfilePicture(url);
#if !UNITY_WEBPLAYER
                    StartCoroutine(SetProfilePicture(url));
#endif
                },200,200);
            }
            else
            {
                Greeting.text = "Could not get user data! Please try logging in first.";
            }
            GetComponent<Button>().interactable = true;
        });
    }

    private IEnumerator SetProfilePicture(System.Uri url)
    {
        WWW www = new WWW(url.ToString());
        yield return www;
        ProfilePicture.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
    }
}
