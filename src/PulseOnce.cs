/*
 * Logs a start message when StartPulsing is called and a marker line every frame; the injected
 * signal, patron, animation and pulsing flag are not read by any of its methods.
 */
using UnityEngine;
using TabTale;


public class PulseOnce : MonoBehaviour {

    [Inject]
    public FeedingEnded feedingEnded { get; set; }

    public Patron patron;

    public Animation pulseAnimation;

    private bool pulsing = false;
    
	void Start () 
    {
	}

    public void StartPulsing()
    {
        Debug.Log("<color=yellow>START PULSING</color>");    
    }
	
	// Update is called once per frame
	void Update () 
    {
        Debug.Log("<color=yellow>*</color>");

	}

}
