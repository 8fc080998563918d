/*
 * Drives a wheel-collider car from one steer value and one combined accelerate/brake value passed
 * to Move. Move converts the input, measures speed, picks a gear, applies steering, torque and
 * brakes to each wheel, derives an engine revs value for sound, and pushes the body down. The
 * steps hand state to each other through fields, so their order in Move matters. Collisions play
 * crash sounds. A hit on layer 8 above speed 13 either respawns the car with a blinking grace
 * period or ends the game through finalize, depending on UIEvents.GetMode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class CarControl : MonoBehaviour
{
	private float maxRpm;
	private bool reversing;

	private int GearNum;
    private float GearFactor;

    [HideInInspector]
    public float CurrentSpeed;
    [HideInInspector]
    public float CurrentSteerAngle;
    [HideInInspector]
    public float SpeedFactor;
    [HideInInspector]
    public float curvedSpeedFactor;
    [HideInInspector]
    public float AvgPowerWheelRpmFactor;
    [HideInInspector]
    public float RevsFactor;

    public bool immobilized { get; private set; }
    public float AccelInput { get; private set; }
    public float BrakeInput { get; private set; }

    public float maxSpeed = 60f;
    public float maxTorque = 35f;
    public float minTorque = 10f;

    public float brakePower = 100f;
    public float maxReversingSpeed = 20f;

    [SerializeField]
    private float steeringResponseSpeed = 200f;

    [Range(0f, 0.5f)]
    [SerializeField]
    private float maxSpeedSteerResponse = 0.5f;

    [SerializeField]
    private float maxSteerAngle = 28f;

    [Range(0f, 1f)]
    [SerializeField]
    private float maxSpeedSteerAngle = 0.23f;

    public float steeringCorrection = 2f;
    public float oppositeLockSteeringCorrection = 4f;

    public int numGears = 5;
    private float[] gearDistribution = {0, 0.2f, 0.4f, 0.6f, 0.8f, 1f};

    [Range(0f, 1f)]
    public float gearDistributionBias = 0.2f;

    public int GroundedCount = 0;
    private bool crashed = false;

    public AudioSource hardCrash;
    public AudioSource softCrash;
    private Material backLight;
    private Color defultColor;

	private Wheel[] wheels;

    public float slipThreshold;
    private ParticleSystem skidSmokeSystem;

    public Transform skidTrailPrehab;
    public AudioSource skidSource;

    private GameOver gameOver;
    private AICarController aictrl;

	void Awake()
	{
		// Needs objects tagged AICarController and GameOver in the scene, or the lookups fail
		// here.
		aictrl = GameObject.FindWithTag("AICarController").GetComponent<AICarController>();
		gameOver = GameObject.FindWithTag("GameOver").GetComponent<GameOver>();
	}

	void Start()
	{
		// Turns collisions with layer 8 back on, because RefreshCar switches them off for its
		// duration.
		Physics.IgnoreLayerCollision(gameObject.layer, 8, false);
		GetComponent<Rigidbody>().centerOfMass = new Vector3(0, -0.5f, -0.2f); //Center of mass

		wheels = GetComponentsInChildren<Wheel>();

		WheelCollider wheel = wheels[0].GetComponent<WheelCollider>();
		// Uses the first wheel's radius for all wheels: maxSpeed 60 with radius 0.5 gives 60 /
		// 3.14 ≈ 19.1 rev/s, about 1146 rpm.
		maxRpm = maxSpeed / (wheel.radius * 2 * Mathf.PI) * 60;//60 is number of sec in a minute

        SetUpGears();

        // Needs a direct child named backLight with a Renderer. Its starting colour is kept so
        // braking can brighten it and restore it.
        backLight = transform.FindChild("backLight").GetComponent<Renderer>().material;
        defultColor = backLight.color;
    }

    /// <summary>
    /// currently you should call this with FixedUpdate rather than Update, because setting the wheel torque registers forces with the rigidbody
    /// </summary>

    public void Move(float steerInput, float accelBrakeInput)
    {
        // The input step returns early while immobilized, so zeroing AccelInput here is what makes
        // the throttle drop. BrakeInput keeps its last value.
        if (immobilized) { steerInput = AccelInput = 0f; }

        // This must run before CalculateSpeedValues, which reads the reversing flag it sets.
        // ProcessWheels must run before CalculateRevs and ApplyDownforce, which use GearFactor and
        // GroundedCount.
        ConvertInputToAccelerationAndBraking(accelBrakeInput);

        CalculateSpeedValues();

        HandleGearChanging();
        // Uses AvgPowerWheelRpmFactor from the previous call, because ProcessWheels recomputes it
        // afterwards.
        CalculateGearFactor();

        ProcessWheels(steerInput);
        CalculateRevs();

        ApplyDownforce();
    }

    private void ConvertInputToAccelerationAndBraking(float accelBrakeInput)
    {
        if (immobilized)
        {
            return;
        }

        reversing = false;
        float accelInput;

        if (accelBrakeInput > 0f)
        {
            // Press accelerator
            if (CurrentSpeed > -3f)
            {
                accelInput = accelBrakeInput;
                BrakeInput = 0f;
            }
            else
            {
                BrakeInput = accelBrakeInput;
                accelInput = 0f;
            }
        }
        else if (accelBrakeInput < 0f)
        {
            // Press break/reverse
            if (CurrentSpeed > 3f)
            {
                BrakeInput = -accelBrakeInput;
                accelInput = 0f;
            }
            else
            {
                accelInput = accelBrakeInput;
                BrakeInput = 0f;
                reversing = true;
            }
        }
        else
        {
            // BrakeInput is left as it was when there is no input.
            accelInput = 0f;
        }

        // Throttle ramps at 2 units per second, so going from 0 to full takes 0.5 s.
        AccelInput = Mathf.MoveTowards(AccelInput, accelInput, Time.deltaTime * 2f);

        if (BrakeInput != 0f)
        {
            backLight.color = defultColor * 2;
        }
        else
        {
            backLight.color = defultColor;
        }
        
    }

    private void CalculateSpeedValues()
    {
        // Forward speed in local space, negative when moving backwards.
        CurrentSpeed = transform.InverseTransformDirection(GetComponent<Rigidbody>().velocity).z;
        // InverseLerp clamps to 0..1, so any speed at or above the limit gives 1.
        SpeedFactor = Mathf.InverseLerp(0f, reversing ? maxReversingSpeed : maxSpeed, Mathf.Abs(CurrentSpeed));
        // CurveFactor eases out: 0.5 becomes 0.75.
        curvedSpeedFactor = reversing ? 0f : CurveFactor(SpeedFactor);
    }

    private void HandleGearChanging()
    {
        // At most one shift per call. After a downshift the new upper bound is the old lower
        // bound, so the upshift test cannot also pass. The gear is held while reversing.
        if (!reversing)
        {
            if (SpeedFactor < gearDistribution[GearNum] && GearNum > 0) { GearNum--; }
            if (SpeedFactor > gearDistribution[GearNum + 1] && GearNum < numGears - 1) { GearNum++; }
        }
    }

    private void CalculateGearFactor()
    {
        // Calcualte gear factor.
        float f = Mathf.InverseLerp(gearDistribution[GearNum], gearDistribution[GearNum + 1], Mathf.Abs(AvgPowerWheelRpmFactor));     
        GearFactor = Mathf.Lerp(GearFactor, f, Time.deltaTime * 5f);
    }

    private void ProcessWheels(float steerInput)
    {
        AvgPowerWheelRpmFactor = 0f;
        int PoweredWheelCount = 0;
        int SkiddingWheelCount = 0;
        GroundedCount = 0;
        foreach (Wheel w in wheels)
        {
            WheelCollider wheel = w.wheelCollider;

            //Steering
            if (w.steerable)
            {
                // Lerp steer response based on speed factor, less responsive when going faster
                float correctionMultiplier = Mathf.Lerp(steeringResponseSpeed, steeringResponseSpeed * maxSpeedSteerResponse, curvedSpeedFactor);
                // Lerp max steer angle based on speed factor, less steering when going faster
                float maxAngle = Mathf.Lerp(maxSteerAngle, maxSteerAngle * maxSpeedSteerAngle, curvedSpeedFactor);

                if (steerInput == 0f)
                {
                    // With no steer input the wheels centre twice as fast.
                    correctionMultiplier *= steeringCorrection;
                }
                else if (CurrentSteerAngle != 0f && Mathf.Sign(steerInput) != Mathf.Sign(CurrentSteerAngle))
                {
                    // Make steer return quicker if car is pressing steer input opposite of current steer angle
                    correctionMultiplier *= oppositeLockSteeringCorrection;
                }

                // CurrentSteerAngle is one shared field, so each steerable wheel steps it again
                // within the same call.
                CurrentSteerAngle = Mathf.MoveTowards(CurrentSteerAngle, steerInput * maxAngle, Time.deltaTime * correctionMultiplier);

                wheel.steerAngle = CurrentSteerAngle;
            }

            //Power
            if (w.powered)
            {
                // Find torque of wheel
                float torque = Mathf.Lerp(maxTorque, SpeedFactor < 1f ? minTorque : 0f, reversing ? SpeedFactor : curvedSpeedFactor);
				wheel.motorTorque = AccelInput * torque;// Apply torque to wheel

                AvgPowerWheelRpmFactor += (wheel.rpm / maxRpm);
				PoweredWheelCount++;
            }

			wheel.brakeTorque = BrakeInput * brakePower;

            // rpm × 360 / 60 = rpm × 6 degrees per second of visual spin.
            w.spinAngle += wheel.rpm * 6f * Time.deltaTime;
			w.modelTransform.localRotation = Quaternion.Euler(-w.spinAngle, wheel.steerAngle+180, 0f);

			WheelHit hit; 
			if (wheel.GetGroundHit(out hit))
            {
                GroundedCount++;

                if (Mathf.Abs(hit.sidewaysSlip) > slipThreshold)
                {
                    SkiddingWheelCount++;
                    // A trail is spawned once when a skid starts and follows the wheel model until
                    // the skid ends.
                    if (!w.skiding)
                    {
                        w.skidTrail = Instantiate(skidTrailPrehab) as Transform;
                        w.skidTrail.parent = w.modelTransform;
                        w.skidTrail.localPosition = w.skidTrail.position;
                        w.skiding = true;
                    }
                } 
                else
                {
					
                    if (w.skiding)
                    {
						w.skidTrail.parent = null;
						// Detached so it stays on the road, then removed after 4 s.
						Destroy(w.skidTrail.gameObject, 4f);
						w.skiding = false;
                    }
				}
					
			} else if (w.skidTrail != null)
            {
				// Airborne wheels leave their trail behind but stay flagged as skidding, so no new
				// trail spawns until a grounded non-skid frame destroys this one.
				w.skidTrail.parent = null;
			}
            
        }
        AvgPowerWheelRpmFactor /= PoweredWheelCount;
        // 0.5 per skidding wheel: two wheels target full volume. Zero cuts the sound at once,
        // while other values fade in at rate frame time.
        float newVolume = 0.5f * SkiddingWheelCount;
        skidSource.volume = newVolume == 0f ? 0f : Mathf.Lerp(skidSource.volume, newVolume, Time.deltaTime);
    }

    private void CalculateRevs()
    {
        // Calculate revs
        float gearNumFactor = (float) GearNum / numGears;

        float revsRangeMin = ULerp(0f, 0.8f, CurveFactor(gearNumFactor));
        float revsRangeMax = ULerp(0.8f, 1f, gearNumFactor);

        RevsFactor = ULerp(revsRangeMin, revsRangeMax, GearFactor);
    }

    private void ApplyDownforce()
    {
        if (GroundedCount > 0 && !crashed)
        {
            // Only when a wheel touches ground and no collision happened in the last 0.5 s. The
            // force reaches 70000 at full curvedSpeedFactor.
            GetComponent<Rigidbody>().AddForce(-transform.up * curvedSpeedFactor * 70000);
        }
    }

    private float CurveFactor (float factor) { return 1 - (1 - factor) * (1 - factor); }

    private float ULerp (float from, float to, float value) { return (1f - value) * from + value * to; }

    private void SetUpGears()
    {
        // Builds numGears + 1 boundaries from 0 to 1. Gear n spans entries n and n + 1. Bias 0.5
        // is linear, lower values bend toward a cube and higher ones toward its mirror. Bias 0.2
        // with 5 gears puts the first boundary at 0.2 + (0.008 − 0.2) × 0.6 ≈ 0.085.
        gearDistribution = new float[numGears + 1];
        for (int i = 0; i <= numGears; i++)
        {
            float factor = (float)i / numGears;
            float cube = factor * factor * factor;
            float cbrt = 1 - (1 - factor) * (1 - factor) * (1 - factor);
            if (gearDistributionBias < 0.5f)
            {
                factor = Mathf.Lerp(factor, cube, 1f - gearDistributionBias*2f);
            }
            else
            {
                factor = Mathf.Lerp(factor, cbrt, (gearDistributionBias - 0.5f)*2f);
            }
            gearDistribution[i] = factor;
        }
    }

    public void Immobilize()
    {
        immobilized = true;
    }

    public void Reset()
    {
        immobilized = false;
    }

    void OnCollisionEnter(Collision c)
    {
		// Layer 9 contacts are ignored entirely.
		if (c.gameObject.layer == 9)
			return;

		crashed = true;
        // Invoked by name, so renaming noCrash stops crashed from clearing, and downforce stays
        // off.
        Invoke("noCrash", 0.5f);

        float speed = c.relativeVelocity.magnitude;

        if (c.gameObject.layer == 8) //Layer == Car
        {
			// The other car is expected to handle a Crash message.
			c.gameObject.SendMessage("Crash");

			if (speed > 13f)
            {
                hardCrash.Play();
				string gameMode = UIEvents.GetMode();
				// Modes T and F respawn after a hard car crash, while others go through finalize,
				// where N ends the game and the rest also respawn.
				if (gameMode == "T" || gameMode == "F") {
					StartCoroutine(RefreshCar());
				} else {
					StartCoroutine(finalize());
				}
				return;
            }
        }
        // Mathf.Lerp clamps, so a 6.5 impact plays at 0.5 and anything from 13 up plays at 0.8.
        float factor = Mathf.Lerp(0.2f, 0.8f, speed / 13f);
        softCrash.PlayOneShot(softCrash.clip, factor);
    }

    void noCrash()
    {
        crashed = false;
    }

	public void finish()
	{
		StartCoroutine (finalize());
	}

	/// <summary>
	/// Modes N and T stop the AI, end the game, silence skids, freeze the body and disable this
	/// component. That also mutes CarSound in simple mode.
	/// </summary>
	IEnumerator finalize()
	{
		string gameMode = UIEvents.GetMode ();

		switch (gameMode) {
		case "N":
			yield return new WaitForSeconds (0.1f);
			aictrl.Finish ();
			gameOver.End ();
			skidSource.volume = 0;
			GetComponent<Rigidbody> ().isKinematic = true;
			enabled = false;
			break;

		case "T":
			yield return new WaitForSeconds (0.1f);
			aictrl.Finish ();
			gameOver.End ();
			skidSource.volume = 0;
			GetComponent<Rigidbody> ().isKinematic = true;
			enabled = false;
			break;

		default:
			StartCoroutine (RefreshCar ());
			break;
		}
	}

    IEnumerator RefreshCar()
    {
        Immobilize();
        yield return new WaitForSeconds(.8f);

        // Keeps the car's progress along z, puts it back on x 0, level and upright, and sends it
        // forward at 10.
        Vector3 pos = transform.position;
        pos.x = 0f;
        pos.y = 0.6f;
        transform.position = pos;
        transform.rotation = Quaternion.identity;
        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<Rigidbody>().velocity = Vector3.forward * 10;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

        // Other cars pass through while it blinks.
        Physics.IgnoreLayerCollision(gameObject.layer, 8);

        Renderer[] renderers = GetComponentsInChildren<Renderer>();

        // 50 toggles every 0.1 s, about 5 s. The count is even, so each renderer ends as it
        // started. Control returns from the 11th pass on.
        for (int i = 0; i < (3 * 15 + 5); i++)
        {
            if (i > 10) { Reset(); }

            foreach (Renderer r in renderers)
            {
                if (r != null) { r.enabled = !r.enabled; }
            }
            yield return new WaitForSeconds(0.1f);
        }
        Physics.IgnoreLayerCollision(gameObject.layer, 8, false);
    }
}
