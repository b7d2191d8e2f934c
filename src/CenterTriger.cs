/*
 * Dispatches the name of any object entering this 2D trigger through the injected
 * characterSelectionNewElementInCenter signal.
 */
using UnityEngine;
using TabTale;
using TabTale.Plugins.PlayerPrefsEx;

public class CenterTriger : GameView
{
    [Inject]
    public CharacterSelectionNewElementInCenter characterSelectionNewElementInCenter { get; set; }


    void OnTriggerEnter2D(Collider2D other)
	{
        characterSelectionNewElementInCenter.Dispatch(other.gameObject.name);
	}
}
