/*
 * Scene view that reports match results to the injected match state model and frees unused assets
 * when it is destroyed.
 */
using UnityEngine;

namespace TabTale
{
	public class GameController : GameView
    {
		[HideInInspector]
		public SpriteRenderer Background;

		[Inject]
		public CurrencyStateModel currenyStateModel {get;set;}
		
		[Inject]
		public MatchStateModel matchStateModel {get;set;}

#region MonoExtensionMethods
        protected override void Awake()
        {
            base.Awake();
        }
		
        protected override void Start()
        {
            base.Start();
		}

        void Update()
        {
            
        }

        public void Play()
        {
        }
        

#endregion

        /// <summary>
        /// One Tests currency is credited before EndMatch, so the earning is part of the match
        /// state when the Won status is set.
        /// </summary>
        public void Win()
        {
            matchStateModel.IncreaseCurrencyEarned(Currency.Tests, 1);
            matchStateModel.EndMatch(MatchStatus.Won);
        }

        public void Lose()
        {
            matchStateModel.EndMatch(MatchStatus.Lost);
        }

        void OnDestroy()
        {
            // Unloads assets that nothing references anymore once this view is gone.
            Resources.UnloadUnusedAssets();
        }
	}
}
