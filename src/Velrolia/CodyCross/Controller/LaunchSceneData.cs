/*
 * Scene data for the launch scene, passing "Launch" to the base.
 */
namespace Velrolia.CodyCross.Controller
{
    public class LaunchSceneData : GameManager.SceneData
    {
        public LaunchSceneData() : base("Launch")
        {
        }
    }
}
