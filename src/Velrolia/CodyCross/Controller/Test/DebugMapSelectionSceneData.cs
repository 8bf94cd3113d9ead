using UnityEngine;

namespace Velrolia.CodyCross.Controller.Test
{
    /// <summary>
    /// Scene data that binds the "DebugMapSelection" scene name to its controller.
    /// </summary>
    public class DebugMapSelectionSceneData : GameManager.SceneData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Velrolia.CodyCross.Controller.Test.DebugMapSelectionSceneData"/> class.
        /// </summary>
        public DebugMapSelectionSceneData() : base( "DebugMapSelection" )
        {
        }
    }
}
