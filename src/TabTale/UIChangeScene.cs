/*
 * Wraps Unity's Application.LoadLevel so a scene can be loaded either by its name or by its build
 * index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TabTale
{
    public class UIChangeScene : MonoBehaviour
    {
        #region Public methods

        public void LoadLevel(string level)
        {
            Application.LoadLevel(level);
        }

        public void LoadLevel(int levelIndex)
        {
            Application.LoadLevel(levelIndex);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Filled by the injection framework, not in the inspector.
        /// </summary>
        [Inject]
        public MatchStateModel match
        {
            get;
            set;
        }

        #endregion
    }
}
