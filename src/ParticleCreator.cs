/*
 * Builds a cols by rows grid of particle effects across the screen in one of several render
 * setups, chosen at start by the mode field and later by on-screen buttons. Each setup is applied
 * by tearing down and then rebuilding: DeInit destroys every child of canvasHolder and
 * ManyCamsHolder, and Init recreates the grid for the current mode. The RT modes give each cell
 * its own camera, which renders a particle into a RenderTexture shown by a RawImage. The FEWCAMS
 * modes place rect-based particle prefabs directly under canvasHolder for one camera to draw.
 */
using Velrolia.CodyCross.Controller.Map;
using UnityEngine;
using UnityEngine.UI;

public class ParticleCreator : MonoBehaviour
{
    /// <summary>
    /// BASIC or STARS picks the prefab, except in the RT_SCRIPT modes, whose branch in Init spawns
    /// particleStars for both.
    /// </summary>
    public enum Mode
    {
        RT_OUR_BASIC, 
        RT_OUR_STARS,
        RT_SCRIPT_BASIC,
        RT_SCRIPT_STARS,
        FEWCAMS_BASIC,
        FEWCAMS_STARS,
    }

    public GameObject particleCamera;
    public GameObject particleCameraWithScript;
    public GameObject particleBasic;
    public GameObject particleStars;
    public GameObject particleBasicRect;
    public GameObject particleStarsRect;
    public GameObject FewCamerasCamera;
    public GameObject ManyCamerasCamera;
    public Canvas canvas;
    public RectTransform canvasHolder;
    public Transform ManyCamsHolder;
    /// <summary>
    /// These are integer grid sizes; Init divides Screen.width and Screen.height by them, so a zero
    /// here raises a divide-by-zero.
    /// </summary>
    public int cols = 5;
    public int rows = 5;
    public Mode mode = Mode.FEWCAMS_BASIC;

    /// <summary>
    /// DeInit runs first, so anything already under the holders is cleared before the first grid is
    /// built.
    /// </summary>
    void Start()
    {
        DeInit();
        Init();
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(10, 200, 150, 40), "Many - Ours - Basic")) DoMode(Mode.RT_OUR_BASIC);
        if (GUI.Button(new Rect(10, 250, 150, 40), "Many - Ours - Stars")) DoMode(Mode.RT_OUR_STARS);
        if (GUI.Button(new Rect(10, 450, 150, 40), "Few Cams - Basic")) DoMode(Mode.FEWCAMS_BASIC);
        if (GUI.Button(new Rect(10, 500, 150, 40), "Few Cams - Stars")) DoMode(Mode.FEWCAMS_STARS);
    }

    void DoMode(Mode mode)
    {
        this.mode = mode;
        DeInit();
        Init();
    }

    void DeInit()
    {
        // Destroy takes effect at the end of the frame, so childCount stays fixed during the loop
        // and each index still finds a child.
        for (int i = 0; i < canvasHolder.childCount; i++)
        {
            Destroy(canvasHolder.GetChild(i).gameObject);
        }
        for (int i = 0; i < ManyCamsHolder.childCount; i++)
        {
            Destroy(ManyCamsHolder.GetChild(i).gameObject);
        }       
    }

    void Init()
    {
        // Integer division by one more than the count makes cells smaller than their step, which
        // leaves gaps; at 1080 pixels and 5 columns, width is 1080/6 = 180 against a stepW of
        // 1080/5 = 216.
        float width = Screen.width / (cols + 1);
        float height = Screen.height / (rows + 1);
        float stepW = Screen.width / cols;
        float stepH = Screen.height / rows;
        for (int j = 0; j < rows; j++)
        {
            for (int i = 0; i < cols; i++)
            {
                if (mode == Mode.RT_OUR_BASIC || mode == Mode.RT_OUR_STARS)//multi cams, ours
                {
                    FewCamerasCamera.SetActive(false);
                    ManyCamerasCamera.SetActive(true);
                    canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                    GameObject camgo = Instantiate(particleCamera); 
                    camgo.GetComponent<Transform>().SetParent(ManyCamsHolder);
                    // Cells sit 2000 world units apart starting from -10000, with cameras at z -10
                    // and particles at z 0; cell (1, 2) is at (-8000, -6000).
                    camgo.GetComponent<Transform>().position = new Vector3(-10000 + i * 2000, -10000 + j * 2000, -10);
                    GameObject particle;
                    if (mode == Mode.RT_OUR_BASIC) particle = Instantiate(particleBasic);
                    else particle = Instantiate(particleStars);
                    particle.GetComponent<Transform>().SetParent(ManyCamsHolder);
                    particle.GetComponent<Transform>().position = new Vector3(-10000 + i * 2000, -10000 + j * 2000, 0);
                    RenderTexture target = new RenderTexture(512, 512, 24);
                    camgo.GetComponent<Camera>().targetTexture = target;
                    GameObject panel = new GameObject("RawImage_" + i + "_" + j, typeof(RawImage));
                    panel.GetComponent<RawImage>().texture = target;
                    // With zero pivot and anchors, position marks the panel's bottom-left corner,
                    // so cell (i, j) starts at (i*stepW, j*stepH) in screen pixels.
                    panel.GetComponent<RectTransform>().pivot = Vector2.zero;
                    panel.GetComponent<RectTransform>().anchorMin = panel.GetComponent<RectTransform>().anchorMax = Vector2.zero;
                    panel.GetComponent<RectTransform>().position = new Vector2(i * stepW, j * stepH);
                    panel.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
                    // SetParent keeps the world position by default, so parenting after
                    // positioning doesn't move the panel.
                    panel.GetComponent<RectTransform>().SetParent(canvasHolder);
                }
                else if (mode == Mode.RT_SCRIPT_BASIC || mode == Mode.RT_SCRIPT_STARS)//multi cams, script
                {
                    FewCamerasCamera.SetActive(false);
                    ManyCamerasCamera.SetActive(true);
                    GameObject camgo = Instantiate(particleCamera);
                    camgo.GetComponent<Transform>().position = new Vector3(-10000 + i * 2000, -10000 + j * 2000, -10);                  
                    GameObject particle = Instantiate(particleStars);
                    particle.GetComponent<Transform>().position = new Vector3(-10000 + i * 2000, -10000 + j * 2000, 0);                    
                    RenderTexture target = new RenderTexture(512, 512, 24);
                    camgo.GetComponent<Camera>().targetTexture = target;
                    GameObject panel = new GameObject("RawImage_" + i + "_" + j, typeof(RawImage));
                    panel.GetComponent<RawImage>().texture = target;
                    panel.GetComponent<RectTransform>().pivot = Vector2.zero;
                    panel.GetComponent<RectTransform>().position = new Vector2(i * stepW, j * stepH);
                    panel.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
                    panel.GetComponent<RectTransform>().SetParent(canvasHolder);
                }
                else if (mode == Mode.FEWCAMS_BASIC || mode == Mode.FEWCAMS_STARS)//many particles, single camera
                {
                    FewCamerasCamera.SetActive(true);
                    ManyCamerasCamera.SetActive(false);
                    // This switches the canvas to ScreenSpaceCamera, the counterpart of the
                    // ScreenSpaceOverlay set in the RT_OUR branch.
                    canvas.renderMode = RenderMode.ScreenSpaceCamera;
                    GameObject particle;
                    if (mode == Mode.FEWCAMS_BASIC) particle = Instantiate(particleBasicRect);
                    else particle = Instantiate(particleStarsRect);
                    particle.GetComponent<RectTransform>().SetParent(canvasHolder);
                    // localPosition places each prefab one grid step apart, relative to
                    // canvasHolder's origin.
                    particle.GetComponent<Transform>().localPosition = new Vector3(i * stepW, j * stepH, 0);
                }
            }
        }
    }

    void Update()
    {
        
    }
}
