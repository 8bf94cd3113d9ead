using UnityEngine;
using Velrolia.CodyCross.Util.Coroutine;

namespace Velrolia.CodyCross.Controller.MotionComics
{
    /// <summary>
    /// The story shown on the first run: once its animation has played, or the skip button is
    /// pressed, world 1's first puzzle opens as it does from the launch scene.
    /// </summary>
    public class MotionComicsSceneController : SceneController<MotionComicsSceneData>
    {
        [SerializeField] private Animator ComicsAnimator;

        public override void Init(MotionComicsSceneData data)
        {
            SetReady(() =>
            {
                StartCoroutine(this.RunDelayed(ComicsAnimator.GetCurrentAnimatorStateInfo(0).length, OnSkipClick));
            });
        }

        /// <summary>
        /// A second call while the puzzle loads is ignored by GameManager.
        /// </summary>
        public void OnSkipClick()
        {
            LaunchSceneController.GoToPuzzleScene();
        }

        /// <summary>
        /// The back key does nothing here, as on the launch screen.
        /// </summary>
        public override void OnBack()
        {
        }
    }
}
