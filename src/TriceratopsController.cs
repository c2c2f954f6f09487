/*
 * Runs a three-lane dodging game on a tracked marker: an obstacle, objJump, slides along local x
 * from startPos to endPos, then Generate puts it in a random lane at z 7, 0 or -7 and sends it
 * again. The player object obj changes lanes in steps of 7 through PressButtonLeft and
 * PressButtonRight, and Update animates each slide along with a tilt that settles back at yaw 90.
 * A trigger contact with an object named "Push" halts the run, and GoAgain resumes it two seconds
 * later. StartGame and StopGame toggle the buttons and motion flags, and OnTrackingFoundAction
 * restarts coroutines that tracking loss stopped.
 */
using UnityEngine;
using System.Collections;

public class TriceratopsController : BaseSceneController
{
	public float speed = 1;
	public float speedSide = 1;
	public float speedRotate = 1;
	public float startPos = 16;
	public float endPos = -16;
	public GameObject[] animatedObj;

	public Animator anim;
	public Animator animRock;
	public GameObject objJump;
	public GameObject obj;

	/// <summary>
	/// Motion flags polled by Update; each clears itself when its target position or angle is
	/// reached, and the lane buttons ignore input while any of them is set.
	/// </summary>
	private bool isRun; 
	private bool isLeft; 
	private bool isRight;
    private bool isLeftRot; 
	private bool isRightRot; 
	private bool isLeftRotDown; 
	private bool isRightRotDown;
	private bool isGame;

	public GameObject btnStart;
	public GameObject[] btnColor;
	public GameObject btnStop;
	public BoxCollider colObj;
	public GameObject btnRight;
	public GameObject btnLeft;

	private int genId = 0; 
	private float speedCache = 0; 
	/// <summary>
	/// True only while Generate is between picking a lane and releasing the obstacle, so placement
	/// cut off by tracking loss can be restarted.
	/// </summary>
	private bool generate;
	private float destLeft; 
	private float destRight;


	public AudioClip stepClip;
	public AudioClip hitClip;
	private AudioSource audioSrc;

	void Start ()
	{
		objJump.SetActive(false);
        audioSrc = GetComponent<AudioSource>();
	}

	public override void OnTrackingFoundAction()
	{
		base.OnTrackingFoundAction();
		anim.enabled = true;
		animRock.enabled = true;

		if (!isGame) 
		{
			objJump.SetActive(false);
		}

		// Restarts obstacle placement that StopAllCoroutines interrupted in OnTrackingLostAction.
		if (generate) 
		{
			StartCoroutine(Generate ());
		}

		if (isGame) 
		{
			// Tracking loss during the hit pause also stopped GoAgain, so it is restarted while
			// the animator is still in the hit state.
			if (anim.GetCurrentAnimatorStateInfo(0).IsName("hit")) 
			{
				StartCoroutine("GoAgain");
			}
		}

		if (Singleton<ComponentGetter>.Instance.dinosaursMainThemeSource)
		{
			Singleton<ComponentGetter>.Instance.dinosaursMainThemeSource.Play();
		}

		if ((isGame) && (speechClip))
		{
			Singleton<SoundController>.Instance.speechButton.SetActive(false);
		}
	}

	public override void OnTrackingLostAction()
	{
		base.OnTrackingLostAction();
        
        anim.enabled = false;
        animRock.enabled = false;

		StopAllCoroutines ();

		if (Singleton<ComponentGetter>.Instance.dinosaursMainThemeSource)
		{
			Singleton<ComponentGetter>.Instance.dinosaursMainThemeSource.Pause();
		}

    }

	public override void Update ()
	{
		base.Update();

		// Clears each trigger once its state is reached, so a trigger set again meanwhile does not
		// stay pending and replay that state later.
		if (animRock.GetCurrentAnimatorStateInfo (0).IsName("idle")) 
		{
			animRock.ResetTrigger ("idle");
		} 

		if (animRock.GetCurrentAnimatorStateInfo (0).IsName("boom")) 
		{
			animRock.ResetTrigger ("boom");
		}

		if (anim.GetCurrentAnimatorStateInfo (0).IsName("hit")) 
		{
			anim.ResetTrigger ("hit");
		}

		if (isRun)
		{
			// Example: at speed 1 the obstacle needs 32 seconds to go from 16 to -16; past endPos
			// it snaps back to startPos and Generate picks the next lane.
			if (objJump.transform.localPosition.x > endPos) 
			{
				objJump.transform.Translate (new Vector3 (-Time.deltaTime * speed, 0, 0));
			} 
			else 
			{
				objJump.transform.localPosition = new Vector3 (startPos, objJump.transform.localPosition.y, objJump.transform.localPosition.z);
				isRun = false;
				StartCoroutine (Generate ());
			}
		}

		if (isLeft) 
		{
			// Snapping exactly onto destLeft keeps lane z at exactly -7, 0 or 7, which the
			// equality checks in the press handlers need; arrival starts the turn back to 90.
			if (obj.transform.localPosition.z < destLeft) 
			{
				obj.transform.localPosition += new Vector3 (0, 0, Time.deltaTime*speedSide);
			} 
			else 
			{
				isLeft = false;
				isRightRotDown = true;
				obj.transform.localPosition = new Vector3 (obj.transform.localPosition.x, obj.transform.localPosition.y, destLeft);
			}
		}


		if (isRight) 
		{
			if (obj.transform.localPosition.z > destRight) 
			{
				obj.transform.localPosition += new Vector3 (0, 0, -Time.deltaTime*speedSide);
			} 
			else 
			{
				isRight = false;
				isLeftRotDown = true;
				obj.transform.localPosition = new Vector3 (obj.transform.localPosition.x, obj.transform.localPosition.y, destRight);
			}
		}


		if (isRightRot) 
		{
			// Tilt while sliding right: yaw rises from 90 and is clamped at 105; the left tilt
			// goes down to 75, and both return tilts clamp at 90.
			if (obj.transform.localEulerAngles.y < 105) 
			{
				obj.transform.Rotate (0, Time.deltaTime * speedRotate, 0);
			} 
			else 
			{
				isRightRot = false;
				obj.transform.localEulerAngles = new Vector3 (obj.transform.localEulerAngles.x, 105, obj.transform.localEulerAngles.z);
			}
		}

		
		if (isLeftRot) 
		{
			if (obj.transform.localEulerAngles.y > 75) 
			{
				obj.transform.Rotate (0, -Time.deltaTime * speedRotate, 0);
			} 
			else 
			{
				isLeftRot = false;
				obj.transform.localEulerAngles = new Vector3 (obj.transform.localEulerAngles.x, 75, obj.transform.localEulerAngles.z);
			}
		}
			

		if (isRightRotDown) 
		{
			if (obj.transform.localEulerAngles.y < 90) 
			{
				obj.transform.Rotate (0, Time.deltaTime * speedRotate, 0);
			} 
			else 
			{
				isRightRotDown = false;
				obj.transform.localEulerAngles = new Vector3 (obj.transform.localEulerAngles.x, 90, obj.transform.localEulerAngles.z);
			}
		}

		
		if (isLeftRotDown) 
		{
			if (obj.transform.localEulerAngles.y > 90) 
			{
				obj.transform.Rotate (0, -Time.deltaTime * speedRotate, 0);
			} 
			else 
			{
				isLeftRotDown = false;
				obj.transform.localEulerAngles = new Vector3 (obj.transform.localEulerAngles.x, 90, obj.transform.localEulerAngles.z);
			}
		}

	}

	public void StartGame ()
	{

		// Resets the obstacle to the start of its track and the collider offset to 0, matching obj
		// placed at lane z 0.
		objJump.transform.localPosition = new Vector3 (startPos, objJump.transform.localPosition.y, objJump.transform.localPosition.z);
		colObj.center = new Vector3 (colObj.center.x, colObj.center.y, 0);
		StartCoroutine (Generate ());
		obj.transform.localPosition = new Vector3 (-10, 0, 0);
		obj.transform.localScale = new Vector3 (0.8f, 0.8f, 0.8f);
		btnStart.SetActive(false);
		btnRight.SetActive(true);
		btnLeft.SetActive(true);
		btnStop.SetActive(true);
		isRun = true;
		anim.SetTrigger("run");
		AnimatedGo ();
		isGame = true;

		if (speechClip)
		{
			Singleton<SoundController>.Instance.speechButton.SetActive(false);
		}
	}

	public void StopGame ()
	{
		anim.SetTrigger("idle");
		isGame = false;
		isRun = false;
		// Clearing generate and isGame here means OnTrackingFoundAction will not restart Generate
		// or GoAgain after a stop.
		generate = false;
		isLeft = false; 
		isRight = false;
		isLeftRot = false; 
		isRightRot = false; 
		isLeftRotDown = false; 
		isRightRotDown = false;
		objJump.SetActive(false);
		obj.transform.localPosition = new Vector3 (0, 0, 0);
		obj.transform.localScale = new Vector3 (1, 1, 1);
		obj.transform.localEulerAngles = new Vector3 (0, 90, 0);
		btnStart.SetActive(true);
		btnStop.SetActive(false);
		btnRight.SetActive(false);
		btnLeft.SetActive(false);
		AnimatedStop ();
		StopAllCoroutines ();

		if (speechClip)
		{
			Singleton<SoundController>.Instance.speechButton.SetActive(true);
		}
	}

	public void OnTriggerEnter (Collider col)
	{
		if(col.gameObject.name == "Push")
		{
			// Repeat contacts during the hit animation are ignored, so one collision causes one
			// pause.
			if (!anim.GetCurrentAnimatorStateInfo (0).IsName ("hit")) 
			{
				Debug.Log ("pushka");
				anim.SetTrigger ("hit");
				animRock.SetTrigger ("boom");
				AnimatedStop ();
				isRun = false;
				StartCoroutine (GoAgain ());

            }
		}
	}

	IEnumerator GoAgain ()
	{
		yield return new WaitForSeconds (2);
		anim.SetTrigger("run");
		objJump.transform.localPosition = new Vector3 (startPos, objJump.transform.localPosition.y, objJump.transform.localPosition.z);
		StartCoroutine (Generate ());
		AnimatedGo ();
	}

	IEnumerator Generate ()
	{
		generate = true;
		objJump.SetActive(false);
		animRock.SetTrigger("idle");
		// With int arguments the upper bound is excluded, so genId is 0, 1 or 2, mapping to lanes
		// z 7, 0 and -7.
		genId = Random.Range(0,3);

		switch(genId)
		{
		case 0: 
			objJump.transform.localPosition = new Vector3 (objJump.transform.localPosition.x, objJump.transform.localPosition.y, 7);
			break;

		case 1: 
			objJump.transform.localPosition = new Vector3 (objJump.transform.localPosition.x, objJump.transform.localPosition.y, 0);
			break;

		case 2: 
			objJump.transform.localPosition = new Vector3 (objJump.transform.localPosition.x, objJump.transform.localPosition.y, -7);
			break;
		}

		// The obstacle stays hidden for 0.1 s after moving to its new lane, before isRun lets
		// Update move it again.
		yield return new WaitForSeconds(0.1f);
		isRun = true;
		objJump.SetActive(true);
		generate = false;
	}

	public void PressButtonLeft ()
	{
		// Left raises z by one lane; example: from z 0 destLeft becomes 7, and at z 7 input stops.
		if (obj.transform.localPosition.z < 7) 
		{
			// Refuses the press during a hit, outside a game, or while any slide or tilt is still
			// running.
			if (!anim.GetCurrentAnimatorStateInfo (0).IsName ("hit") && !isRightRot && !isLeftRotDown && !isRight && !isLeftRot && !isRightRotDown && !isLeft && isGame) 
			{
				Debug.Log ("left");
				
				if (obj.transform.localPosition.z == -7) 
				{
					destLeft = 0;
				}

				if (obj.transform.localPosition.z == 0) 
				{
					destLeft = 7;
				}

				isLeft = true;
				isLeftRot = true;
				// The collider center moves a full lane at once, before obj finishes its slide.
				colObj.center = new Vector3(colObj.center.x, colObj.center.y, colObj.center.z + 7);
			}
		}
	}

	public void PressButtonRight ()
	{
		// Right lowers z by 7: from 7 the target is 0, from 0 it is -7, and at -7 input stops.
		if (obj.transform.localPosition.z > -7) 
		{
			if (!anim.GetCurrentAnimatorStateInfo (0).IsName ("hit") && !isLeftRot && !isRightRotDown && !isLeft && !isRightRot && !isLeftRotDown && !isRight && isGame) 
			{
				Debug.Log ("right");
				
				if (obj.transform.localPosition.z == 7) 
				{
					destRight = 0;
				}
				
				if (obj.transform.localPosition.z == 0) 
				{
					destRight = -7;
				}

				isRight = true;
				isRightRot = true;
				colObj.center = new Vector3(colObj.center.x, colObj.center.y, colObj.center.z - 7);
			}
		}
	}

	public void AnimatedGo ()
	{
		// Scrolling stays off if layer 0 of anim is mid-transition when this is called.
		if(!anim.IsInTransition(0))
		{
			for(int a = 0; a < animatedObj.Length; a++)
			{
				animatedObj[a].GetComponent<AnimatedUVs>().enabled = true;
			}
		}
	}

	public void AnimatedStop ()
	{
		// Each element of animatedObj needs an AnimatedUVs component, here and in AnimatedGo.
		for(int a = 0; a < animatedObj.Length; a++)
		{
			animatedObj[a].GetComponent<AnimatedUVs>().enabled = false;
		}
	}

	public void PlayStepSound()
	{
		// PlayOneShot layers the clip over whatever the source is already playing instead of
		// replacing it.
		audioSrc.PlayOneShot(stepClip);

	}

	public void PlayHitSound()
	{
		audioSrc.PlayOneShot(hitClip);
	}
}
