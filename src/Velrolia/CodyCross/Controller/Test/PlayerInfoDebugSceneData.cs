using UnityEngine;

namespace Velrolia.CodyCross.Controller.Test
{
    /// <summary>
    /// Scene data that binds the "PlayerInfoDebug" scene name to its controller.
    /// </summary>
    public class PlayerInfoDebugSceneData : GameManager.SceneData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Velrolia.CodyCross.Controller.Test.PlayerInfoDebugSceneData"/> class.
        /// </summary>
        public PlayerInfoDebugSceneData() : base( "PlayerInfoDebug" )
        {
        }
    }
}
