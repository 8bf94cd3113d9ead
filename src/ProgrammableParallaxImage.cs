using UnityEngine;
using UnityEngine.UI;
using Velrolia.CodyCross.Controller.Map;

/* Use this component to parallex UI Image.
 * driving sprite can set in runtime. */
[ExecuteInEditMode, RequireComponent (typeof (Image))]
public class ProgrammableParallaxImage : ParallaxImage
{
    
}
