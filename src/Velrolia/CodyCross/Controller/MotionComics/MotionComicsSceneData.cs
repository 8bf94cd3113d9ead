using Velrolia.CodyCross.Domain;

namespace Velrolia.CodyCross.Controller.MotionComics
{
    /// <summary>
    /// Scene data for the story shown on the first run, carrying the world it leads into.
    /// </summary>
    public class MotionComicsSceneData : GameManager.SceneData
    {
        public MotionComicsSceneData(Mundo mundo) : base("MotionComics")
        {
            Mundo = mundo;
        }

        public Mundo Mundo { get; private set; }
    }
}
