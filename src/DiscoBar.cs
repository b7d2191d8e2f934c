/*
 * Mirrors the dance-time signal on a radial image. It subscribes in Start, unsubscribes in
 * OnDestroy, and sets fillCircle's fill amount to each reported fraction left.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class DiscoBar : GameView 
{
	public Image fillCircle;
    [Inject]
    public TomDanceUpdate tomDanceUpdate
    { get; set;}

    void Start()
    {
        base.Start();
        tomDanceUpdate.AddListener(OnDanceTimeUpdate);
    }

    void OnDestroy()
    {
        base.OnDestroy();
        tomDanceUpdate.RemoveListener(OnDanceTimeUpdate);
    }


    void OnDanceTimeUpdate(float percentLeft)
	{
		fillCircle.fillAmount = percentLeft;
	}

}
