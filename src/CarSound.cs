/*
 * Plays looping engine audio whose pitch follows CarControl.RevsFactor. In simple mode only one
 * source plays, pitched and never faded. Otherwise it crossfades four sources: low versus high by
 * revs, and accelerate versus decelerate by throttle.
 */
using UnityEngine;

public class CarSound : MonoBehaviour
{
    public AudioClip lowAccelClip;
    public AudioClip lowDecelClip;
    public AudioClip highAccelClip;
    public AudioClip highDecelClip;
    public bool simple = false;

    public float pitchMultiplier = 1f;
    public float lowPitchMin = 1f;
    public float lowPitchMax = 4f;
    public float highPitchMultiplier = 0.15f;

    private AudioSource lowAccel;
    private AudioSource lowDecel;
    private AudioSource highAccel;
    private AudioSource highDecel;

    private CarControl carControl;


    void Start()
    {
        if (simple)
        {
            highAccel = SetUpAudio(highAccelClip);
        }
        else
        {
            highAccel = SetUpAudio(highAccelClip);
            highDecel = SetUpAudio(highDecelClip);

            lowAccel = SetUpAudio(lowAccelClip);
            lowDecel = SetUpAudio(lowDecelClip);
        }
        carControl = GetComponent<CarControl>();
    }

    void Update ()
    {
        // Simple mode uses only highAccel; the other three sources are never created.
        if (simple) { SimpleEngineSound(); } else { EngineSound(); }
    }

    void SimpleEngineSound()
    {
        if (!carControl.enabled)
        {
            highAccel.volume = 0f;
            // The rest of the method still runs this frame, and Update stops after that.
            enabled = false;
        }

        float pitch = ULerp(lowPitchMin, lowPitchMax, carControl.RevsFactor);
        pitch = Mathf.Min(lowPitchMax, pitch);
        highAccel.pitch = (pitch * highPitchMultiplier) * pitchMultiplier;

    }

    void EngineSound()
    {
        // Pitch goes from lowPitchMin to lowPitchMax with revs. The high clips are scaled down by
        // highPitchMultiplier.
        float pitch = ULerp(lowPitchMin, lowPitchMax, carControl.RevsFactor);
        pitch = Mathf.Min(lowPitchMax, pitch);
        lowAccel.pitch = pitch * pitchMultiplier;
        lowDecel.pitch = pitch * pitchMultiplier;
        highAccel.pitch = (pitch * highPitchMultiplier) * pitchMultiplier;
        highDecel.pitch = (pitch * highPitchMultiplier) * pitchMultiplier;
        

        float accFade = Mathf.Abs(carControl.AccelInput);
        float decFade = 1 - accFade;


        // Low-to-high crossover happens between revs 0.2 and 0.8. Both sides are eased, so at revs
        // 0.5 each is 0.75 and they overlap rather than sum to 1.
        float highFactor = Mathf.InverseLerp(0.2f, 0.8f, carControl.RevsFactor);
        float lowFactor = 1 - highFactor;


        highFactor = 1 - ((1 - highFactor) * (1 - highFactor));
        lowFactor = 1 - ((1 - lowFactor) * (1 - lowFactor));

        accFade = 1 - ((1 - accFade) * (1 - accFade));
        decFade = 1 - ((1 - decFade) * (1 - decFade));


        // At full throttle and low revs lowAccel gets 1/3 and the decelerate pair 0.
        lowAccel.volume = lowFactor * accFade/3;
        lowDecel.volume = lowFactor * decFade/3;
        highAccel.volume = highFactor * accFade/3;
        highDecel.volume = highFactor * decFade/3;
    }

    AudioSource SetUpAudio (AudioClip clip)
    {
        AudioSource audio = gameObject.AddComponent<AudioSource>();
        audio.clip = clip;
        audio.loop = true;
        // A random start point keeps the looping clips out of phase.
        audio.time = Random.Range(0f, clip.length);
        audio.Play();

        audio.minDistance = 10f;
        audio.maxDistance = 500f;
        audio.dopplerLevel = 0f;
        audio.volume = 1f;

        return audio;
    }

    float ULerp(float from, float to, float value) { return (1f - value) * from + value * to; }
}
