/*
 * Drives the race camera and its audio listener through three phases. When the player's vehicle is
 * created, the camera either orbits it on a temporary anchor or hands control to an Animator
 * intro. It then tweens into a chase position, after which FixedUpdate follows the vehicle. Route
 * flag changes from the vehicle's controller make it ride parented on the vehicle through loops
 * and then restore the smoothed chase.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class CameraCarFollow : MonoBehaviour {
	public Transform target;
	public float originalVolume = 0.15f;

	bool cameraSet;
	float originalLerp;
	public MotorController_2 vc;

	public Vector3 startOffset = Vector3.zero;
	public Vector3 raceOffset = Vector3.one;
	public Transform lookAtTarget;

	public float lerpValue = 0.2f;
	Vector3 goal = Vector3.zero;
	public float initialTweenTime = 3f;
	float rotationDuration = 6f;
	public float damping = 40f;


	public static Action StartRaceEvent;
	public Transform listener;
	public Animator animator;
	/// <summary>
	/// Backing field for fireEvent, so the start event fires only on a false-to-true change.
	/// </summary>
	bool _fireEvent;
	/// <summary>
	/// Setting true invokes StartRaceEvent once; later sets to true do nothing until the value is
	/// reset to false (OnDisable does this).
	/// </summary>
	bool fireEvent {
		get => _fireEvent;
		set {
			if (_fireEvent == value) {
				return;
			}
			_fireEvent = value;
			if (value && StartRaceEvent != null) {
				StartRaceEvent();
			}
		}
	}

	void OnEnable () {
		// The Animator branch is used when an animator is assigned; otherwise the coded orbit
		// runs.
		Camera.main.depthTextureMode = DepthTextureMode.None;
		if (animator == null) {
			HumanPlayer.OnCarCreated += StartAnimation;
		} else {
			HumanPlayer.OnCarCreated += PlayAnimation;
		}
		AnimatedUIButtonSceneChange.OnGoToMenu += OnGoToMenu;
		// Music option scales the base volume, e.g. 1 × 0.15 gives 0.15.
		GetComponent<AudioSource>().volume = OptionsControl.musicVolume * originalVolume;
		// Kept so OnLeaveLoop can tween lerpValue back after a loop sets it to zero.
		originalLerp = lerpValue;
	}

	void OnDisable () {
		if (animator == null) {
			HumanPlayer.OnCarCreated -= StartAnimation;
		} else {
			HumanPlayer.OnCarCreated -= PlayAnimation;
		}
		AnimatedUIButtonSceneChange.OnGoToMenu -= OnGoToMenu;
		fireEvent = false;
	}

	/// <summary>
	/// The camera is parented to an anchor at the spawn point, placed 7 back and 7 up. Four
	/// incremental 90° turns of 1.5 s each make one full 6 s orbit, while the anchor shifts
	/// vertically toward the chase height.
	/// </summary>
	void StartAnimation (Vector3 targetPos, Transform newTarget) {
		target = newTarget;
		raceOffset = new Vector3 (0, 2.5f, -6f);
		goal = target.position + target.forward * raceOffset.z + target.up * raceOffset.y;
		transform.position = goal;
		GameObject newAnchor = new GameObject ("Camera Anchor");
		newAnchor.transform.position = targetPos;
		transform.position = targetPos - (target.forward * 7f) + Vector3.up * 7f;
		transform.parent = newAnchor.transform;
		var rotationTween = newAnchor.transform.DORotate (Vector3.up * 90f, rotationDuration / 4, RotateMode.Fast)
		.SetLoops (4, LoopType.Incremental)
		.SetEase (Ease.Linear);
		newAnchor.transform.DOMoveY (goal.y - transform.localPosition.y, rotationDuration).Play ();
		rotationTween
		.Play ()
		.OnUpdate (() => {
			transform.LookAt (target);
			// Fires during the last second of the orbit, after 5 s of 6.
			if (rotationTween.Elapsed () > rotationDuration - 1f) {
				fireEvent = true;
			}
		})
		.OnComplete (() => {
			// Unparent before tweening to the chase goal, since the anchor is destroyed next.
			transform.parent = null;
			SetupCameraPosition (goal);
			Destroy (newAnchor);
		});
	}
	void PlayAnimation (Vector3 targetPos, Transform newTarget) {
		target = newTarget;

		raceOffset = new Vector3 (0, 2.5f, -6f);
		Vector3 goal = Vector3.zero;
		if (target != null) {
			goal = target.forward * raceOffset.z + target.up * raceOffset.y;
			// The listener sits at 10% of the chase offset, e.g. 0.6 behind and 0.25 above the
			// vehicle.
			listener.position = target.position + goal * .1f;
		}
		listener.parent = null;
		animator.SetTrigger ("Intro");
	}

	/// <summary>
	/// Turns to face the vehicle over 1 s and moves there over 1.5 s. Chase following in
	/// FixedUpdate starts only when the move completes.
	/// </summary>
	void SetupCameraPosition (Vector3 targetPos) {
		transform
		.DORotate (Quaternion.LookRotation (target.position - targetPos).eulerAngles, 1f, RotateMode.Fast)
		.SetEase (Ease.InOutSine)
		.Play ();

		transform.DOMove (targetPos, 1.5f)
		.SetEase (Ease.InOutSine)
		.Play ()
		.OnComplete (() => {
			listener.parent = transform;
			cameraSet = true;
		});
		MotorController_2 vc = target.GetComponentInChildren<MotorController_2> ();
		vc.flagChange += OnEnterLoop;
		vc.flagChange += OnLeaveLoop;
	}
	public void SetGameCamera () {
		// The Animator would otherwise keep driving the transform and fight the tweens.
		GetComponent<Animator> ().enabled = false;
		goal = target.position + target.forward * raceOffset.z + target.up * raceOffset.y;
		SetupCameraPosition (goal);
	}

	public void StartCountdown () {
		if (StartRaceEvent != null) {
			StartRaceEvent ();
		}
	}

	void OnEnterLoop (RouteFlag flag) {
		if (flag != RouteFlag.Loop) {
			return;
		}
		// Stops FixedUpdate from steering while the camera rides parented on the vehicle.
		cameraSet = false;

		transform.DOKill ();
		transform.parent = target;
		transform.DOLocalMove (new Vector3 (0, 3.5f, -5f), .5f).Play ();
		transform.DOLocalRotate (new Vector3 (34.6f, 0, 0), .5f, RotateMode.Fast).Play ();
		// Damping drops to a third, e.g. 40 to about 13.3.
		lerpValue = 0f;
		damping /= 3f;
	}
	void OnLeaveLoop (RouteFlag flag) {
		// Any non-loop flag arriving while not following ends the loop view; it runs once because
		// it sets cameraSet.
		if (flag == RouteFlag.Loop || cameraSet) {
			return;
		}
		DOTween.To (() => lerpValue, x => lerpValue = x, originalLerp, 1.5f).Play ();
		transform.DOKill ();
		transform.parent = null;
		cameraSet = true;
		// Triples the current damping over 2 s, e.g. 13.3 back to 40.
		DOTween.To (() => damping, x => damping = x, damping * 3, 2).Play ();
	}
	void FixedUpdate () {
		Vector3 offset = Vector3.zero;
		if (target != null) {
			offset = target.forward * raceOffset.z + target.up * raceOffset.y;
			listener.position = target.position + offset * .1f;
		}

		if (!cameraSet) {
			return;
		}

		goal = target.position + offset;
		// Moves a lerpValue fraction of the remaining gap each physics step, e.g. 20%.
		transform.position = Vector3.Lerp (transform.position, goal, lerpValue);
		Quaternion rotationGoal = Quaternion.LookRotation (target.position - transform.position);
		// Interpolation factor is damping × deltaTime, e.g. 40 × 0.02 = 0.8 per step.
		transform.rotation = Quaternion.Lerp (transform.rotation, rotationGoal, damping * Time.deltaTime);
	}

	void OnGoToMenu () {
		AudioSource source = GetComponent<AudioSource> ();
		if (source == null) {
			return;
		}
		source.DOFade (0f, .4f)
		.SetEase (Ease.Linear)
		.Play ();
	}

	void OnDrawGizmos () {
		if (target == null) {
			return;
		}
		Gizmos.DrawLine (transform.position, target.position);
	}
}
