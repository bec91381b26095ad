/*
 * Holds the behaviour all fish share: a wavy wander along a swim direction, sprite flipping,
 * warnings shown while the player is too small, wall bounces, scoring on death and a return to the
 * pool. Subclasses set overridden to take over EntityUpdate but still call Wander, UpdateRotation,
 * UpdateAnimations and HandleWallHit. A static counter tracks enabled fish, guarded by fishOn so
 * enable and disable stay paired. Recycle is the single exit path: it frees any warning icon, then
 * either hands the object to the pool through its spawner or just deactivates it.
 */
using UnityEngine;
using System;

[Serializable]
public class PFXColours {
	public Color minCol = Color.white;
	public Color maxCol = Color.white;
}

public class Enemy : LevelBasedObject {
    /// <summary>
    /// Changed in OnEnable and OnDisable, guarded by fishOn so each fish counts once.
    /// </summary>
    public static int activeEnemies;

	[SerializeField] private AnimationCurve swimCurve;
	[SerializeField] protected float swimSpeed;
	[Tooltip("time = PlayerLevel, Value = Speed")]
	[SerializeField] protected AnimationCurve swimSpeedCurve;
	[SerializeField] private float swimRange;
	[SerializeField] protected int playerLevelRequirement;
	[SerializeField] protected Animator m_anim;
	[SerializeField] private GameObject deathPFX;
	[SerializeField] protected Transform rotationObj;
	[SerializeField] private int points;
	public int experienceForEating;
	[SerializeField] protected Vector3 swimDirection = Vector3.left;
	[SerializeField] protected float playerDetectionRadius = 5f;
	[SerializeField] private PFXColours[] pfxColours;
	[SerializeField] private GameObject[] warningObjects;
	/// <summary>
	/// Starts true so the first ToggleWarningObjects(false) call really hides the warning objects
	/// and resets the mouth.
	/// </summary>
	protected bool warningEnabled = true;

	

	protected Vector3 scale;
	protected Player m_player;
    protected Rigidbody2D m_rigidbody;
	protected TrailRenderer trail;
	protected float timer;
	protected int timerDir = 1;
    protected Vector3 location;
    protected Vector3 rotation;

    /// <summary>
    /// When true, the subclass moves the fish itself and the base EntityUpdate only checks despawn.
    /// </summary>
    protected bool overridden = false;

	private float deSpawnRadius;
	private bool fishOn;
	public bool killsPlayer = true;

    public EnemySpawner mySpawner;

	private bool collidedLastFrame;

	private Collider2D[] m_cols;
	private Vector2[] colliderOffset;
	private Vector3 offset = new Vector3();

    protected Vector3 lastPos = new Vector3();

	private Vector3 moveDir = new Vector3();
	private RaycastHit2D[] hits = new RaycastHit2D[1];
	private ContactFilter2D wallFilter = new ContactFilter2D();
	
	private Rect bounds = new Rect();
	public float healthRestoreAmount = 20f;

	private RectTransform myNotif;
	public string warningAudio;

	public Enemy() {}

	/// <summary>
	/// Falls back to Player.instance lazily, so calls made before Start still find the player.
	/// </summary>
	protected Player player {
		get {
			if(m_player == null) {
				m_player = Player.instance;
			}
			return m_player;
		}
		set {
			m_player = value;
		}
	}

	public int LevelRequirement {
		get {
			return playerLevelRequirement;
		}
	}

	public virtual int ExperienceForEating {
		get {
			return experienceForEating;
		}
	}

	protected override void Awake() {
		base.Awake();
        
		// Cached so UpdateRotation can flip only the sign of y and keep the authored size.
		scale = rotationObj.localScale;
		m_rigidbody = GetComponent<Rigidbody2D>();

		wallFilter.layerMask = LayerMask.NameToLayer("Obstacle");
		wallFilter.useLayerMask = true;

		trail = GetComponentInChildren<TrailRenderer>();

		// Each collider's original offset is stored so its x can be mirrored when the fish faces
		// left.
		m_cols = GetComponentsInChildren<Collider2D>();
		int colliderCount = m_cols.Length;

		colliderOffset = new Vector2[colliderCount];

		bounds.xMax = float.MinValue;
		bounds.xMin = float.MaxValue;
		bounds.yMax = float.MinValue;
		bounds.yMin = float.MaxValue;

		for(int i = 0; i < colliderCount; i++) {
			colliderOffset[i] = m_cols[i].offset;

			bounds.xMax = Mathf.Max(bounds.xMax, m_cols[i].bounds.max.x);
			bounds.xMin = Mathf.Min(bounds.xMin, m_cols[i].bounds.min.x);
			bounds.yMax = Mathf.Max(bounds.yMax, m_cols[i].bounds.max.x);
			bounds.yMin = Mathf.Min(bounds.yMin, m_cols[i].bounds.min.x);
		}
	}

    private void Start() {
        player = Player.instance;
    }

	private void OnEnable() {
		if(!fishOn) {
			activeEnemies++;
			fishOn = true;
		}

		location = transform.position;
        startPos = transform.position;

		if(trail) {
			trail.Clear();
		}

		timer = 0f;
		timerDir = 1;

		// A random unit direction is picked. With the default offset of 20, maxUpDot is about 0.889, so
		// a direction whose dot with up passes that (within about 27 degrees of vertical) is
		// rotated 20 degrees about z.
		if(EnemyPool.instance.randomiseSwimDirections) {
			swimDirection = UnityEngine.Random.insideUnitCircle;
			swimDirection.Normalize();

			float maxUpDot = 1f - EnemyPool.instance.randomisedSwimDirectionUpOffset / 180f;
			float dot = Vector2.Dot(swimDirection, Vector2.up);
			if(dot > maxUpDot || dot < -maxUpDot) {
				// clamp swim dir
				float angle = EnemyPool.instance.randomisedSwimDirectionUpOffset;
				if(swimDirection.x > 0f && swimDirection.y > 0f || swimDirection.x < 0f && swimDirection.y < 0f) 
					angle = -angle;
				
				swimDirection = Quaternion.AngleAxis(angle, new Vector3(0, 0, 1)) * swimDirection;
			}
		}
	}

	private void OnDisable() {
		if(fishOn) {
			activeEnemies--;
			fishOn = false;
		}
	}

	public override void EntityUpdate(float dt) {

		if(!overridden && !fading) {
			// Only fish inside the camera view move; off-screen ones stay still but can still
			// despawn.
			if(CameraController.instance.CheckPointInCamera(transform.position)) {
				// set the swim speed
				float value = swimSpeedCurve.Evaluate(player.level);
				// A curve value of zero or less keeps the serialized swimSpeed.
				if(value > 0) {
					swimSpeed = value;
				}
				
				// update logic
				Wander(dt);
				UpdateRotation(true);
				UpdateAnimations();
				HandleWallHit(dt);

				// update transform properties
				m_transform.position = location;
				rotationObj.eulerAngles = rotation;

				lastPos = location;

				// A visible fish no longer needs its off-screen warning icon.
				if(myNotif != null) {
					WarningIconManager.instance.RecycleIcon(myNotif.gameObject);
					myNotif = null;
				}
			}
		}

		CheckDespawn();

		base.EntityUpdate(dt);
    }

	protected void CheckDespawn() {
		if(mySpawner && mySpawner.ShouldDespawn()) {
			Recycle();
		}
	}

    /// <summary>
    /// The target runs swimSpeed*timer along swimDirection, with a side offset from swimCurve, so
    /// the fish bobs as it travels. timer runs forward and back, so the fish swings to and fro:
    /// with swimSpeed 2 and swimRange 6 it turns when timer passes 3 and again below -3.
    /// </summary>
    protected void Wander(float dt) {
        timer += dt * timerDir;

        offset.z = swimSpeed * timer;
        offset.y = swimCurve.Evaluate(timer);

		Quaternion rot = Quaternion.LookRotation(swimDirection);

		// MoveTowards caps each step at swimSpeed*dt, so a sudden jump in the target can't
		// teleport the fish.
		location = Vector3.MoveTowards(location, startPos + rot * offset, swimSpeed * dt);

        if(timer * swimSpeed > swimRange && timerDir == 1) {
            timerDir = -1;
        }
        else if(timer * swimSpeed < -swimRange && timerDir == -1) {
            timerDir = 1;
        }
    }

	protected void HandleWallHit(float dt) {
		if(CheckForWall(out hits[0])) {
			// Only the first frame of contact reverses the timer, so resting against a wall
			// doesn't flip direction every frame; the extra 2*dt step pushes the timer back past
			// the hit.
			if(collidedLastFrame == false) {
				timerDir = -timerDir;
				timer += 2f * dt * timerDir;
			}
			collidedLastFrame = true;

		} else {
			collidedLastFrame = false;
		}
	}

    protected void UpdateRotation(bool clampedRot = true) {
		// Heading comes from the move since lastPos, so callers must set lastPos after each move.
		moveDir = location - lastPos;

		// reject case if we are not moving
		if(moveDir.sqrMagnitude == 0f) {
			return;
		}

		moveDir.Normalize();

		Vector3 r = new Vector3();

		float angle = Mathf.Atan2(moveDir.y, moveDir.x) * Mathf.Rad2Deg;
		// Wraps atan2's -180..180 into 0..360, so -90 becomes 270.
		angle -= Mathf.Floor(angle / 360.0f) * 360.0f;

		// Left-facing moves flip the sprite on y. With clampedRot the angle snaps to 180 or 0 so
		// the fish stays level, and collider x offsets are mirrored only when the angle changes.
		if(angle > 90.0f && angle < 270.0f) {
			scale.y = -Mathf.Abs(scale.y);
			if(clampedRot) {
				angle = 180.0f;
				if(rotation.z != angle) {
					for(int i = 0; i < m_cols.Length; i++) {
						m_cols[i].offset = new Vector2(-colliderOffset[i].x, m_cols[i].offset.y);
					}
				}
			}
		}
		else {
			scale.y = Mathf.Abs(scale.y);
			if(clampedRot) {
				angle = 0.0f;
				if(rotation.z != angle) {
					for(int i = 0; i < m_cols.Length; i++) {
						m_cols[i].offset = new Vector2(colliderOffset[i].x, m_cols[i].offset.y);
					}
				}
			}
		}

		r.z = angle;

		rotation = r;
		rotationObj.localScale = scale;
    }

	/// <summary>
	/// Turns freely to any heading and flips y when pointing left so the sprite isn't upside down;
	/// collider offsets are left as they are.
	/// </summary>
	protected void UpdateRotation(Vector3 forward) {
		// reject case if we are not moving
		if(forward.sqrMagnitude == 0f) {
			return;
		}

		Vector3 r = new Vector3();

		float angle = Mathf.Atan2(forward.y, forward.x) * Mathf.Rad2Deg;
		angle -= Mathf.Floor(angle / 360.0f) * 360.0f;

		r.z = angle;

		if(angle > 90.0f && angle < 270.0f) {
			scale.y = -Mathf.Abs(scale.y);
		}
		else {
			scale.y = Mathf.Abs(scale.y);
		}


		rotation = r;
		rotationObj.localScale = scale;
	}


	protected virtual void UpdateAnimations() {
		// Warnings show only while the player's level is below the requirement and the player is
		// inside the detection radius.
		if(player.level < playerLevelRequirement) {

			if(Vector2.SqrMagnitude(transform.position - player.transform.position) < playerDetectionRadius * playerDetectionRadius) {
				ToggleWarningObjects(true);
			} else {
				ToggleWarningObjects(false);
			}

		} else {
			ToggleWarningObjects(false);
		}
    }

    protected virtual void ToggleWarningObjects(bool status) {
		// Acts only when the state changes, so the sounds play once per change and not every
		// frame.
		if(warningEnabled != status) {
			if(m_anim) {
				m_anim.SetFloat("MouthOpen", status ? 0.5f : 0f);
			}
			for(int i = 0; i < warningObjects.Length; i++) {
				warningObjects[i].SetActive(status);
			}

			if(warningAudio != null) {
				AudioController.Play(warningAudio);
			}

			// Integer division groups levels into transformation bands: with interval 5,
			// requirement 12 and player level 9 this gives 2 > 1, so the large-warning sound
			// plays.
			if(LevelRequirement / player.majorTransformationIntervals > player.Level / player.majorTransformationIntervals) {
				AudioController.Play("Enemy_Large_Warning");
			}

			warningEnabled = status;
		}
	}

	/// <summary>
	/// Recycles first, then counts the fish, plays the death effect at its spot and adds points,
	/// doubled during frenzy and doubled again when asked: 10 points with both gives 40.
	/// </summary>
	public virtual void OnKilled(bool _shouldReceiveDoublePoints = false) {
		Recycle();
		Inventory.Currencies.Add(Inventory.CurrencyTypes.FishEaten, 1, false);

		if(deathPFX) {
			if(pfxColours == null || pfxColours.Length == 0) {
				PFXPool.instance.PlayPFX(deathPFX, transform.position, null);
			} else {
				PFXPool.instance.PlayColouredPFX(deathPFX, transform.position, pfxColours);
			}
		}
		int pts = points * (player.currentFrenzyTimer > 0f ? 2 : 1);
		if(_shouldReceiveDoublePoints) pts *= 2;
		Inventory.Currencies.Add(Inventory.CurrencyTypes.CurrentScore, pts, false);
		PointsPopupPool.instance.ShowPointsPopup(pts, CameraController.instance.GetCamera().WorldToScreenPoint(m_transform.position));
		AudioController.Play("Bite");
		AudioController.Play("Enemy_Death");
    }

	public override void Restart() {
		timer = 0f;
		timerDir = 1;

		offset.x = 0f;
		offset.y = 0f;
		offset.z = 0f;

		Recycle();

		startPos = m_transform.position;

        base.Restart();
	}

	public void DisableEnemy() {
		Recycle();
	}

	/// <summary>
	/// Pooled fish go back to their level's pool bucket and unlink from their spawner so it can
	/// spawn again; fish with no spawner are just deactivated.
	/// </summary>
	protected virtual void Recycle() {
		if(myNotif != null) {
			WarningIconManager.instance.RecycleIcon(myNotif.gameObject);
			myNotif = null;
		}
        if(mySpawner != null) {
			EnemyPool.instance.Recycle(LevelRequirement, gameObject);
			mySpawner.RemoveSpawnedObject();
            mySpawner = null;
        }
        else {
            gameObject.SetActive(false);
        }
    }

	public void OnKillPlayer() {
		Debug.Log("Player killed by: " + this.gameObject.name, this.gameObject);
		if(m_anim) {
			m_anim.SetTrigger("Bite");
		}
		
	}

	protected bool CheckForWall(out RaycastHit2D hit) {
		hit = hits[0];
		// Uses the rigidbody's current contacts with the Obstacle layer; the out value is just the
		// cached array entry.
		if(m_rigidbody) {
			return m_rigidbody.IsTouchingLayers(1 << LayerMask.NameToLayer("Obstacle"));
		}
		return false;
	}

	public override bool CheckFadeCondition() {
		if(myNotif != null) {
			WarningIconManager.instance.RecycleIcon(myNotif.gameObject);
			myNotif = null;
		}
		// A fish fades once the player's level has passed its requirement.
		return LevelRequirement < Player.instance.Level;
	}

	protected override void OnFadeEnd() {
		Recycle();
		base.OnFadeEnd();
	}

	protected override void StartFade(float fadeTime, Action fadeEndCall) {
		// Warnings are hidden before the fade so a fish that is now edible stops showing them.
		ToggleWarningObjects(false);
		base.StartFade(fadeTime, fadeEndCall);
	}
}
