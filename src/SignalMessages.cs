/*
 * Declares signal types for the strange signal extension. Each class is a distinct type so it can
 * be bound and injected separately, and its generic arguments fix what Dispatch passes to
 * listeners. Most are argument-free notices that a popup, animation, tutorial step, shop,
 * character selection or gameplay event has started or finished.
 */
using strange.extensions.signal.impl;

public class SingleUseItemQuantuityChanged : Signal<string, string> { };

public class BuyNotificationPopupStarted : Signal<TabTale.BuyItemResultCode, string, string> { 
};

public class BuyNotificationPopupAnimationInFinished : Signal { };
/// <summary>
/// This signal carries a result code and one string, while BuyNotificationPopupStarted carries a
/// result code and two strings, so listeners of the two need different signatures.
/// </summary>
public class BuyNotificationPopupAnimationOutFinished : Signal<TabTale.BuyItemResultCode, string> { 
}
public class PromotingPurchesPopupStarted : Signal<ModalPopupPromotingPurches.PromotingType> { };
public class PromotingPurchesPopupAnimationOutFinished : Signal { };
public class ShowPromotingPurchesPanel : Signal<int>{ };

public class ChristmasCostumesPopupStarted : Signal { };
public class ChristmasCostumesPopupAnimationOutFinished : Signal { };
public class ShowChristmasCostumesPopUp : Signal{ };
public class UnlocGiftBoxAnimOpenFinished : Signal { };

public class TutorialMapAnimInFinised : Signal { };
public class TutorialLevelAnimInFinised : Signal { };
public class TutorialLevelAnimOutFinised : Signal { };

public class ShopOpenedSignal : Signal { };
public class ShopClosedSignal : Signal { };

public class CharacterSelectionOpenedSignal : Signal { };
public class CharacterSelectionClosedSignal : Signal { };

public class ModalFacebookPermissionPopupStarted : Signal { };
public class ModalFacebookPermissionPopupInFinished : Signal { };
public class ModalFacebookPermissionPopupOutFinished : Signal { };

public class CharacterSelectionNewElementInCenter : Signal<string> { };


public class PlaySoundInAnimation : Signal { };

public class ModalCreditsAnimationIN : Signal{ };
public class ModalCreditsAnimationOUT : Signal{ };

public class LevelChosen : Signal<LevelData> { }

public class EventModalRequested : Signal{ }

public class WatcherWarningShown : Signal { }

public class LevelTimeDroppedBelowTutorialLimit : Signal { }

public class HeroSavedFromBeam : Signal { }

public class PatronVisuallyAngeredAtTheBeginningLevel : Signal<Patron> { }

public class OutroIn : Signal { }

public class FinishTutorialMapStep : Signal { }

public class ForcePress: Signal<UnityEngine.Vector3> { }
