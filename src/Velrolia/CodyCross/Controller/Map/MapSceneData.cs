using Velrolia.CodyCross.Controller.Loading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Velrolia.CodyCross.Controller.Map
{
    /// <summary>
    /// Stores extra information when loading the map scene. This allows us to pass some extra data
    /// when loading the scene to be used upon arrival to the scene.
    /// </summary>
    public class MapSceneData : GameManager.SceneData
    {
        /// <summary>
        /// Every field uses -1 to mean "not set"; both constructors and ResetPuzzleInfo restore
        /// that sentinel.
        /// </summary>
        public int LastProgressWorld;
        public int LastProgressGroup;
        public int FaseToPlay;
        public int GroupToPlay;
        public int WorldToPlay;
        public int RecentlyCompletedFase;
        public int mapId;
        public bool CollectModalShown;

        /// <summary>
        /// Calling new MapSceneData() binds to the parameterless overload below, not to this one
        /// with its default, so both must set the same defaults.
        /// </summary>
        public MapSceneData(int mapId = -1)
            : base("Map")
        {
            this.mapId = mapId;
            LastProgressWorld = -1;
            LastProgressGroup = -1;
            WorldToPlay = -1;
            RecentlyCompletedFase = -1;
            GroupToPlay = -1;
            FaseToPlay = -1;
            CollectModalShown = false;
        }

        public MapSceneData()
            : base("Map")
        {
            mapId = -1;
            LastProgressWorld = -1;
            LastProgressGroup = -1;
            WorldToPlay = -1;
            RecentlyCompletedFase = -1;
            GroupToPlay = -1;
            FaseToPlay = -1;
            CollectModalShown = false;
        }

        /// <summary>
        /// Clears the puzzle targets but keeps mapId, CollectModalShown and LastProgressGroup, so
        /// the scene can be reloaded without replaying the last puzzle.
        /// </summary>
        public void ResetPuzzleInfo()
        {
            WorldToPlay = -1;
            RecentlyCompletedFase = -1;
            LastProgressWorld = -1;
            GroupToPlay = -1;
            FaseToPlay = -1;
        }
    }
}
