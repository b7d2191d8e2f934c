/*
 * Drives a scale animation on its GameObject through a multicast delegate that Update calls every
 * frame. StartPulse grows the scale from its current value to 1 and then hands over to an endless
 * pulse between 0.9 and 1.2. StopPulse shrinks it to 0 and deactivates the object, while KillPulse
 * zeroes it at once. Each phase removes and re-adds handlers, so a handler is never registered
 * twice.
 */
using UnityEngine;

public class Pulsar : MonoBehaviour {

    delegate void Updater();
    private float currentScale;

    private float scaleDownLimit = 0.9f;
    private float scaleUpLimit = 1.2f;

    public float fadeFactor = 10.0f;

    private Vector3 startScale = Vector3.one;

    public bool active;

    private bool directionUp = true;

    private Updater updater;

    private bool unscaledTime = false;

    void Start()
    {
        // Gives the delegate a no-op target so the call in Update has something to invoke before
        // any phase is added.
        updater += Empty;
        active = false;
    }

    void Update()
    {
        updater();
    }

    void Empty()
    {

    }

    public void StartPulse(bool unscaledTime = false)
    {
        active = true;

        this.unscaledTime = unscaledTime;
        
        this.gameObject.SetActive(true);

        // A pending fade-out is dropped, and FadeIn is removed then added so repeated StartPulse
        // calls never register it twice.
        updater -= FadeOut;
        updater -= FadeIn;
        updater += FadeIn;
    }

    public void StopPulse()
    {
        updater -= FadeIn;
        updater -= Pulse;
        updater -= FadeOut;
        updater += FadeOut;
    }

    private float GetScaleAmount()
    {
        float amount = 0.0f;

        // Unscaled time keeps the pulse moving while the game is paused; otherwise a timeScale of
        // 0 yields 0 and freezes the scale.
        if (unscaledTime)
        {
            amount = Time.unscaledDeltaTime;
        }
        else if (Time.timeScale != 0)
        {
            amount = Time.deltaTime;
        }
        else
        {
            amount = 0.0f;
        }

        return amount;

    }

    private void Pulse()
    {
        float scaleMagnitude = GetScaleAmount();

        if (scaleMagnitude > 0)
        {
            // Pulse speed is one third of a scale unit per second: the 0.3 range from 0.9 to 1.2
            // takes about 0.9 s each way.
            scaleMagnitude /= 3.0f;   // pulsing factor
        }

        if (directionUp)
        {
            currentScale += scaleMagnitude;
        }
        else
        {
            currentScale -= scaleMagnitude;
        }

        if (currentScale > scaleUpLimit)
        {
            directionUp = false;
        }
        else if (currentScale < scaleDownLimit)
        {
            directionUp = true;
        }

        // Frames that overshoot a limit leave the previous scale on screen, so the visible scale
        // never leaves 0.9 to 1.2.
        if (currentScale <= scaleUpLimit && currentScale >= scaleDownLimit)
        {
            Vector3 scale = new Vector3(currentScale, currentScale, currentScale);
            this.gameObject.transform.localScale = scale;
        }

        // bug handle
        if (currentScale > scaleUpLimit + 0.1f)
        {
            currentScale = scaleDownLimit;
        }
     
    }

    private void FadeIn()
    {
        float scaleMagnitude = GetScaleAmount();

        // With fadeFactor 10 at 60 fps the scale gains about 0.17 per frame, reaching 1 from 0 in
        // about six frames.
        currentScale += fadeFactor * scaleMagnitude;

        if (currentScale >= 1.0f)
        {
            updater -= FadeIn;
            currentScale = 1.0f;
            // Pulse is removed before it is added, so entering the pulse phase repeatedly never
            // stacks it.
            updater -= Pulse;
            updater += Pulse;
        }

        Vector3 scale = new Vector3(currentScale, currentScale, currentScale);
        this.gameObject.transform.localScale = scale;
    }

    private void FadeOut()
    {
        float scaleMagnitude = GetScaleAmount();

        currentScale -= fadeFactor * scaleMagnitude;

        if (currentScale <= 0.0f)
        {
            updater -= FadeOut;
            currentScale = 0.0f;

            active = false;
        }

        Vector3 scale = new Vector3(currentScale, currentScale, currentScale);
        this.gameObject.transform.localScale = scale;

        // Deactivating the object also stops Update; StartPulse reactivates it.
        if (currentScale == 0)
        {
            this.gameObject.SetActive(false);
        }
    }

    public void KillPulse()
    {
        updater -= Pulse;
        updater -= FadeOut;
        updater -= FadeIn;
        
        currentScale = 0;
        this.gameObject.transform.localScale = new Vector3(0, 0, 0);

        active = false;
    }

}
