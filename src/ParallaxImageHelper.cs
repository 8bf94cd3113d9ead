/*
 * Resizes and renames this Image's GameObject when its sprite changes, in the editor too; a
 * dirty-layout callback triggers the check, which also refreshes any ProgrammableParallaxImage.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


/* Use this control to get image prorities in editor. */
[ExecuteInEditMode]
public class ParallaxImageHelper : MonoBehaviour
{
	Sprite curSprite;
	Sprite oldSprite;
	Image theImage;

	void Awake()
	{
		theImage = GetComponent<Image>();
		theImage.RegisterDirtyLayoutCallback (delegate { OnImageDirty (); });

		oldSprite = new Sprite ();

		OnImageDirty ();
	}

	// Caches sprite and object name.
	public void OnImageDirty()
	{
		curSprite = GetComponent<Image> ().sprite;

		// When the sprite is unchanged there is nothing to do, so repeated layout callbacks stop
		// here.
		if (oldSprite != curSprite)
		{
			oldSprite = curSprite;
			theImage.SetNativeSize ();
		} else {
			return;
		}

		if(GetComponent<ProgrammableParallaxImage>() != null)
			GetComponent<ProgrammableParallaxImage>().getImageProperties ();

		gameObject.name = curSprite.name;
	}
}
