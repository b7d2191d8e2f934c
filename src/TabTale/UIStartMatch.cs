/*
 * Forwards a level configuration id to the injected match model, which starts a match in that
 * level.
 */
namespace TabTale
{

    public class UIStartMatch : GameView
    {
        #region Properties
        [Inject]
        public MatchStateModel matchModel { get; set; }
        #endregion

        #region Public methods
        public void StartMatch(string levelConfigId)
        {
            matchModel.StartMatchInLevel(levelConfigId);
        }
        #endregion

    }
}
