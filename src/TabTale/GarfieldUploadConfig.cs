/*
 * Scene view that, on Start, sends every loaded entry of each injected config model to the model
 * sync service. Start passes the models in a fixed order to UploadConfigModel, which starts one
 * coroutine per entry. All the uploads run at the same time on this component and none is waited
 * for. The coroutines belong to this MonoBehaviour, so disabling or destroying its GameObject
 * stops any upload still in progress.
 */
using UnityEngine;
using TabTale;
using strange.extensions.injector.api;

namespace TabTale
{
	public class GarfieldUploadConfig : GameView
	{
        [Inject]
        public IGameDB gameDB {get;set;}

		[Inject]
		public ItemConfigModel itemConfigModel { get; set; }

		[Inject]
		public IAPConfigModel iapConfigModel { get; set; }

        [Inject]
        public AchievementsConfigModel achievementsConfigModel { get; set; }

		[Inject]
		public LeaderboardConfigModel leaderboardConfigModel { get; set; }

		[Inject]
		public GeneralParameterConfigModel generalParametersConfigModel { get; set; }

        [Inject]
        public CategoryConfigModel categoryConfigModel { get; set; }
		
		[Inject]
		public TextConfigModel textConfigModel { get; set; }

        [Inject]
        public ModelSyncService modelSyncService { get; set; }

		[Inject]
		public RankConfigModel rankConfigModel { get; set; }

        [Inject]
        public MapConfigModel mapConfigModel { get; set; }

		[Inject]
		public WatcherConfigModel watcherConfigModel { get; set; }
		
		[Inject]
		public WatcherBeamConfigModel watcherBeamConfigModel { get; set; }

		[Inject]
		public VisualStyleConfigModel visualStyleConfigModel { get; set; }

		[Inject]
		public PowerupConfigModel powerupConfigModel { get; set; }

		[Inject]
		public PatronConfigModel patronConfigModel { get; set; }
		
		[Inject]
		public OutfitConfigModel outfitConfigModel { get; set; }

		[Inject]
		public LevelConfigModel levelConfigModel { get; set; }

		[Inject]
		public LayoutConfigModel layoutConfigModel { get; set; }

		[Inject]
		public CollectibleConfigModel collectibleConfigModel { get; set; }

		[Inject]
		public EventConfigModel eventConfigModel { get; set; }

		[Inject]
		public ItemGroupConfigModel itemGroupConfigModel { get; set; }

		[Inject]
		public RewardConfigModel rewardConfigModel { get; set; }

		[Inject]
		public RewardItemConfigModel rewardItemConfigModel { get; set; }

		[Inject]
		public IInjectionBinder injectionBinder { get; set; }

		/// <summary>
		/// The general parameter and item models are each passed twice, so every one of their
		/// entries gets two upload coroutines. Text config is started first.
		/// </summary>
		private void Start()
		{
            UploadConfigModel<TextConfigData>(textConfigModel);
            UploadConfigModel<GeneralParameterConfigData>(generalParametersConfigModel);
            UploadConfigModel<ItemConfigData>(itemConfigModel);
            UploadConfigModel<IAPConfigData>(iapConfigModel);
			UploadConfigModel<RankConfigData>(rankConfigModel);
			UploadConfigModel<AchievementsConfigData>(achievementsConfigModel);
			UploadConfigModel<LeaderboardConfigData>(leaderboardConfigModel);
			UploadConfigModel<GeneralParameterConfigData>(generalParametersConfigModel);
			UploadConfigModel<ItemConfigData>(itemConfigModel);
			UploadConfigModel<LevelConfigData>(levelConfigModel);
			UploadConfigModel<CategoryConfigData>(categoryConfigModel);
            UploadConfigModel<MapConfigData>(mapConfigModel);
            UploadConfigModel<WatcherConfigData>(watcherConfigModel);
            UploadConfigModel<WatcherBeamConfigData>(watcherBeamConfigModel);
            UploadConfigModel<VisualStyleConfigData>(visualStyleConfigModel);
            UploadConfigModel<PowerupConfigData>(powerupConfigModel);
            UploadConfigModel<PatronConfigData>(patronConfigModel);
			UploadConfigModel<OutfitConfigData>(outfitConfigModel);
			UploadConfigModel<LayoutConfigData>(layoutConfigModel);
            UploadConfigModel<CollectibleConfigData>(collectibleConfigModel);
            UploadConfigModel<EventConfigData>(eventConfigModel);
			UploadConfigModel<ItemGroupConfigData>(itemGroupConfigModel);
			UploadConfigModel<RewardConfigData>(rewardConfigModel);
			UploadConfigModel<RewardItemConfigData>(rewardItemConfigModel);
		}
        
        /// <summary>
        /// The constraint matches ConfigModel's data type: a class that implements IConfigData and
        /// has a parameterless constructor. A model with no configs starts no coroutines.
        /// </summary>
        private void UploadConfigModel<T>(ConfigModel<T> model) where T: class, IConfigData, new()
        {
            var items = model.GetAllConfigs();

            foreach (var item in items)
            {
                // Unity runs the enumerator returned by UploadConfig over later frames, so the
                // order in which uploads start does not set the order in which they finish.
                StartCoroutine(modelSyncService.UploadConfig(item));
            }
        }
		
	}
}
