/*
 * Sets an orthographic camera to render into a half-resolution texture every frame, driven by a
 * coroutine on a ParticleRunner object.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Camera))]
public class ParticleCamera : MonoBehaviour {

    private RenderTexture _renderTexture;

	// Use this for initialization
	void Awake ()
    {
        if (!this.GetComponent<Camera>().orthographic)
        {
            Debug.LogError("The particle camera must be orthographic in order to work.");
        }

        this.GetComponent<Camera>().orthographicSize = Screen.height / 2;
        _renderTexture = new RenderTexture(Screen.width / 2, Screen.height / 2, 16);
        this.GetComponent<Camera>().targetTexture = _renderTexture;

        // The coroutine runs on ParticleRunner because this object is deactivated next, and Unity
        // stops coroutines on inactive objects.
        Object.FindObjectOfType<ParticleRunner>().StartCoroutine(RenderParticles());

        this.gameObject.SetActive(false);
	}

    IEnumerator RenderParticles()
    {
        while (true)
        {
            // Restores the previously active render texture after rendering so other rendering is
            // not redirected.
            RenderTexture currentRT = RenderTexture.active;
            RenderTexture.active = this.GetComponent<Camera>().targetTexture;
            this.GetComponent<Camera>().Render();
            RenderTexture.active = currentRT;

            yield return new WaitForEndOfFrame();
        }
    }
}
