/*
 * In Start, fills a picker with the country names sorted alphabetically and logs the selection
 * number the picker passes back.
 */
using Velrolia.CodyCross.Service;

using System.Linq;
using UnityEngine;

namespace Velrolia.CodyCross.Controller.Test
{
    public class PickerTestController : MonoBehaviour
    {
        public PickerController pickerController;

	    // Use this for initialization
	    void Start ()
	    {
		    // The name list is sorted here, so its order can differ from the order
		    // CountryService.List returns.
		    pickerController.Setup( "Title", 
			    CountryService.List().Select( item => item.Name  ).OrderBy( itemName => itemName ).ToList(), //content
			    "selected",
			    delegate(int selection)
			    {
				    Debug.Log(selection);
			    }, null );
	    }
    }
}
