/*
 * Writes each public property of the player's AB-group record and DNA record into one text label,
 * under two headings with dashed dividers, then marks the scene ready.
 */
using UnityEngine;
using System.Reflection;
using Velrolia.CodyCross.Service;
using Velrolia.CodyCross.Domain;

namespace Velrolia.CodyCross.Controller.Test
{
    public class PlayerInfoDebugSceneController : SceneController<PlayerInfoDebugSceneData>
    {

        [SerializeField] private UnityEngine.UI.Text PlayerInfo;

        /// <summary>
        /// Inits the specified data.
        /// </summary>
        /// <param name="data">Data.</param>
        public override void Init(PlayerInfoDebugSceneData data)
        {
            PlayerInfo.text = string.Empty;

            var playerGrupoAB = GrupoABService.Get();
            var playerDna = DnaService.Get();

            PlayerInfo.text += "Grupos AB\n";
            
           // Reads properties by reflection from the runtime type, so properties added later
           // appear without changes here; string concatenation turns a null value into an empty
           // string.
           foreach (PropertyInfo prop in playerGrupoAB.GetType().GetProperties()) {
            PlayerInfo.text += prop.Name + ": " + prop.GetValue(playerGrupoAB, null) + "\n";
            }
           
           // The divider has no trailing newline, so the next heading continues on the same line
           // directly after the dashes.
           PlayerInfo.text += "--------------------";
           
           PlayerInfo.text += "Dna\n";
           
           foreach (PropertyInfo prop in playerDna.GetType().GetProperties()) {
               PlayerInfo.text += prop.Name + ": " + prop.GetValue(playerDna, null) + "\n";
           }

           PlayerInfo.text += "--------------------";

            // Ready is signalled only after the whole text has been built.
            SetReady();
        }
    }
}
