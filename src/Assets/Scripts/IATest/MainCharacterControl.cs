/*
 * Drives a third-person player character as a state machine over running, sliding, jumping, being
 * ejected or stunned, climbing, staff attacks and swimming, moving a CharacterController by hand.
 * Update reads the fire buttons and the menu toggle and turns them into item actions (staff
 * slashes, aiming and firing arrows or stones, grapple climbs), while FixedUpdate passes movement
 * input to Move, which dispatches on the current State and then updates the camera. Each
 * Set...State method switches state, calls CleanState to reset animator flags and effects, and
 * seeds the timers and velocity that the per-state code reads. Contacts are gathered by
 * OnControllerColliderHit during each controller.Move and cleared by CharacterMove just before it,
 * so transition tests after a move see only that move's contacts. Life, climb force, items, ammo
 * and the offered save action live in the shared SaveData.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainCharacterControl : MonoBehaviour
{
/// <summary>
/// Movement modes that Move dispatches on; state is assigned only inside the Set...State methods
/// (SetMegaAttackState enters Slash), each of which also runs CleanState.
/// </summary>
public enum State
{
	Run,
	Climb,
	Slide,
	Jump,
	Eject,
	Slash,
	Stunned,
	Swim
};

/// <summary>
/// Sub-states while climbing: Wait hangs and reads input, Move interpolates to the next hold over
/// timeClimbStep with the controller disabled, GetUp does the same onto a ledge top and then hands
/// over to Jump.
/// </summary>
private enum ClimbState
{
	Wait,
	Move,
	GetUp
};

public float speed=3.0f;
/// <summary>
/// Vertical speed given by an impulse jump or eject.
/// </summary>
public float jumpSpeed=5.0f;
public Texture2D targetImage;
public Texture2D redTargetImage;

/// <summary>
/// Input locks other scripts can set: FixedUpdate reads enableMove and enableHorizontalMove, Update
/// skips all button handling when enableAct is false, and every jump checks enableJump.
/// </summary>
[HideInInspector]public bool enableMove=true;
[HideInInspector]public bool enableHorizontalMove=true;
[HideInInspector]public bool enableAct=true;
[HideInInspector]public bool enableJump=true;

/// <summary>
/// Seconds airborne, accumulated by CharacterMove; a wall can be grabbed only after 0.2 s, and Run
/// or Slide turns into a fall after 0.5 s.
/// </summary>
float timeInAir = 0.0f;
Vector3 moveDirection = Vector3.zero;
/// <summary>
/// Ground normal smoothed by CorrectDirection, moving 20 % toward the latest sample per call;
/// starts as world up in Start.
/// </summary>
Vector3 runNormal = Vector3.zero;
float runStartTime = 0.0f;
float slideStartTime = 0.0f;
float jumpTimeStart = 0.0f;
/// <summary>
/// Holds a start timestamp in Stunned (set by SetStunnedState) but a duration in Eject (set by
/// SetEjectState and added to jumpTimeStart).
/// </summary>
float stunnedTime=0.0f;

/// <summary>
/// Climb geometry: the two 30-degree angles become tangents of about 0.577 in Start; a normal with
/// y of 0.5 or more counts as walkable ground (at most 60 degrees off flat) and one below -0.5 as
/// ceiling; climbJump (0.5) is the length of one climb step.
/// </summary>
float climbBackSlopeAngle = 30.0f;
float climbFrontSlopeAngle = 30.0f;
float climbStartLimit = 0.5f;
float climbEndLimit = -0.5f;
float climbJump = 0.5f;
/// <summary>
/// timeClimbStep is the duration of each climb interpolation; stepValue and marginValue set probe
/// reach, maxDepthValue is the largest depth mismatch allowed between probe hits, distanceToWall
/// the gap kept from a wall.
/// </summary>
float timeClimbStep = 0.125f;
float stepValue = 0.45f;
float marginValue = 0.1f;
float maxDepthValue = 0.33f;
float distanceToWall = 0.02f;
/// <summary>
/// climbDownJumpToEarth is the downward ray length in GroundBelow; timeBeforeJump is the delay
/// after entering Run or Slide before a jump is accepted; timeBeforeForceRefill delays climb-force
/// refill in Run.
/// </summary>
float timeInAirBeforeClimb = 0.2f;
float climbDownJumpToEarth = 0.5f;
float timeBeforeJump = 0.2f;
float timeBeforeForceRefill = 1.0f;

/// <summary>
/// Horizontal speed shared by running, slash lunges, air control and slide steering.
/// </summary>
float runSpeed = 4.0f;
float smoothOrientSpeed = 0.2f;
float slidePower = 7.0f;
/// <summary>
/// stunnedDelay is the time before a living stunned character recovers; timeInAirBeforeJump is how
/// long Run or Slide may be airborne before becoming a fall.
/// </summary>
float stunnedDelay = 0.3f;
float timeInAirBeforeJump = 0.5f;
float swimSpeed = 3.0f;

/// <summary>
/// Climb force regained per second while grounded in Run.
/// </summary>
float climbForceReloadSpeed = 0.5f;

State 				state;
ClimbState			climbState;
Vector3 			climbObjectivePoint;
Vector3 			climbObjectiveNormal;
Vector3 			climbStartPoint;
Vector3 			climbStartNormal;
Vector3 			climbLastPosition;
float				climbStartTime;
float				backSlopeCoeff;
float  				frontSlopeCoeff;

/// <summary>
/// slashDirection is the lunge direction of the current swing; nextSlash is a queued follow-up;
/// boContact is the staff's Weapon, whose selected flag arms its hitbox.
/// </summary>
Vector3				slashDirection;
bool				nextSlash;
Weapon				boContact;

/// <summary>
/// lastAttackEnd keeps the previous step's AttackEnd value for edge detection; slashDownTime is how
/// long the staff button has been held; timeSinceLastSlash drives putting the staff away.
/// </summary>
float				lastAttackEnd;
float				slashDownTime;
float				timeSinceLastSlash;

/// <summary>
/// Position of the water trigger; its y is the surface height for ripples, buoyancy and the splash.
/// </summary>
Vector3				swimRef;

/// <summary>
/// Filled by OnControllerColliderHit during controller.Move and cleared by CharacterMove;
/// nbContacts counts this move's contacts and lastContactFrame describes the latest one.
/// </summary>
ControllerColliderHit lastContactHit;
Frame				lastContactFrame = new Frame();
struct Frame {
	public Vector3 forward;
	public Vector3 up;
	public Vector3 right;
	public Vector3 point;
	public bool contact;
}	
List<ControllerColliderHit> contactHits = new List<ControllerColliderHit>();
List<Frame> contactFrames = new List<Frame>();
int nbContacts = 0;
CollisionFlags contactFlags;

/// <summary>
/// Latest colliders classified as ground or wall by OnControllerColliderHit.
/// </summary>
Collider lastGroundCollider = null;
Collider lastWallCollider = null;

/// <summary>
/// Starts at -10 so the first incoming hit number is applied unless it happens to be -10.
/// </summary>
int lastHitNumber = -10;

private Animator 		animator;
private CharacterController controller;
private GameObject		mainCamera;
private LineRenderer	lineRenderer;
private Transform		meshTransform;
private ControlManager	controlManager;
private ParticleSystem[]	smokeParticleSystems;
private ParticleSystem[] rippleParticleSystems;
private ItemName		selectedItem = ItemName.None;
/// <summary>
/// Indexed by (int)ItemName with five slots; held copies sit on the hand bones, hung copies on the
/// back, and unfilled slots stay null.
/// </summary>
private GameObject[] heldItem = new GameObject[5];
private GameObject[] hungItem = new GameObject[5];

/// <summary>
/// Aim results: weapon is the launch point 1.25 above the origin, weapon2target the unit aim
/// direction (zero means no shot is ready), targetPoint and targetNormal the grapple hold,
/// weaponDistance the range reading for the crosshair.
/// </summary>
private Vector3		weapon = Vector3.zero;
private Vector3		weapon2target = Vector3.zero;
private Vector3		targetPoint = Vector3.zero;
private Vector3		targetNormal = Vector3.zero;
private bool		isOnExit = false;
/// <summary>
/// Fraction of screen height from the top at which both the crosshair and the aim ray sit.
/// </summary>
private float		targetHeightCoeff = 0.45f;
private float		weaponDistance;
private	bool		showTarget;

public float GetLife()
{
	return SaveData.hero.life;
}

public float GetLifeMax()
{
	return SaveData.hero.lifeMax;
}

/// <summary>
/// Climb force is stored on SaveData.hero; Climb drains it and Run refills it.
/// </summary>
public float GetClimbForce()
{
	return SaveData.hero.climbForce;
}

public float GetClimbForceMax()
{
	return SaveData.hero.climbForceMax;
}

/// <summary>
/// Set on every controller contact by OnControllerColliderHit.
/// </summary>
public bool GetIsOnExit()
{
	return isOnExit;
}

public State GetState()
{
	return state;
}

/// <summary>
/// Applies damage once per hit number: a repeat of the last number is ignored, while -1 always
/// passes, so two calls with hit 7 in a row apply once but two with -1 apply twice. Life is clamped
/// at zero and the character is stunned along the impact vector; Update then loads the title menu
/// on zero life.
/// </summary>
public void Damage(float damage, Vector3 impact, int hit, string origin)
{
	if (hit != lastHitNumber || hit == -1) {
		Debug.Log("Hit " + hit + " at " + Time.time);
		lastHitNumber = hit;
		// Sources whose origin string contains "anchorRoot" also spawn a heavier hit smoke and
		// sound one unit above the character.
		if (origin.Contains("anchorRoot")) {
			Object.Instantiate(Resources.Load("Prefabs/Effects/Particles/hitSmoke"),transform.position+Vector3.up,Quaternion.identity);
			Object.Instantiate(Resources.Load("Prefabs/Utils/megaHitSound"),transform.position+Vector3.up,Quaternion.identity);
		}

		SaveData.hero.life -= damage;
		if(SaveData.hero.life<=0.0f){
			SaveData.hero.life = 0.0f;
		} 
		SetStunnedState(impact);
	}
}

// Use this for initialization
void Start()
{
	// Caches components, the camera and the control manager, precomputes slope tangents, adds a
	// debug line renderer, silences run smoke and swim ripples, then spawns the held bow, sling
	// and staff on the hand bones and a staff hung on the back, all hidden at the end.
	controller = GetComponent<CharacterController>();
	animator = GetComponentInChildren<Animator>();
	animator.SetLayerWeight(1,1.0f);
	
	mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
	
	GameObject manager = GameObject.FindGameObjectWithTag("ControlManager");
	if(manager){
		controlManager = manager.GetComponent<ControlManager>();
	}

	meshTransform = transform.Find("hero");

	// tan(30°) ≈ 0.577; it scales how far climb probes extend per unit of height in
	// GetRaycastOffsetAndDistance and in Climb's corner probes.
	backSlopeCoeff = Mathf.Tan(climbBackSlopeAngle/180*Mathf.PI);
	frontSlopeCoeff = Mathf.Tan(climbFrontSlopeAngle/180*Mathf.PI);


	lineRenderer = gameObject.AddComponent<LineRenderer>();
	lineRenderer.material = (Material)Resources.Load("Materials/particleAdditive");
	lineRenderer.enabled = false;

	moveDirection = Vector3.zero;
	runNormal = Vector3.up;

	// Emission starts at rate zero; Run and Slash raise it with input magnitude through
	// SetRunSmokeRate.
	smokeParticleSystems = transform.Find("runSmoke").GetComponentsInChildren<ParticleSystem>();
	SetRunSmokeRate(0.0f);
	rippleParticleSystems = transform.Find("swimRipples").GetComponentsInChildren<ParticleSystem>();
	SetSwimRipplesRate(0.0f);

	Transform rightHand = transform.Find("hero/heroArmature/root/spine1/spine2/spine3/shoulder_r/upperArm_r/lowerArm_r/hand_r");
	Transform leftHand = transform.Find("hero/heroArmature/root/spine1/spine2/spine3/shoulder_l/upperArm_l/lowerArm_l/hand_l");

	// Only Bow, Sling and Bo get held instances, so the other slots stay null and ShowHeldItem and
	// HideHeldItem skip them.
	heldItem[(int)ItemName.Bow] = Instantiate(Resources.Load("Prefabs/Items/bowRoot")) as GameObject;
	heldItem[(int)ItemName.Bow].transform.parent=leftHand;
	heldItem[(int)ItemName.Bow].transform.localPosition = new Vector3(-0.1343f,0.0033f,-0.0404f);
	heldItem[(int)ItemName.Bow].transform.localEulerAngles = new Vector3(4.76f,287.36f,177.95f);

	heldItem[(int)ItemName.Sling] = Instantiate(Resources.Load("Prefabs/Items/slingRoot")) as GameObject;
	heldItem[(int)ItemName.Sling].transform.parent=leftHand;
	heldItem[(int)ItemName.Sling].transform.localPosition = new Vector3(-0.1343f,0.0033f,-0.0404f);
	heldItem[(int)ItemName.Sling].transform.localEulerAngles = new Vector3(4.76f,287.36f,177.95f);

	heldItem[(int)ItemName.Bo] = Instantiate(Resources.Load("Prefabs/Items/boRoot")) as GameObject;
	heldItem[(int)ItemName.Bo].transform.parent=rightHand;
	heldItem[(int)ItemName.Bo].transform.localPosition = new Vector3(-0.1402f,0.002f,-0.0314f);
	heldItem[(int)ItemName.Bo].transform.localEulerAngles = new Vector3(0.0f,250.0f,0.0f);


	// The staff's Weapon starts with 1 damage and 3 impact power and unarmed; Slash later resizes
	// its hitbox and impact per attack.
	boContact = heldItem[(int)ItemName.Bo].GetComponentInChildren<Weapon>();
	boContact.damage = 1;
	boContact.impactPower = 3;
	boContact.selected = false;

	Transform back = transform.Find("hero/heroArmature/root/spine1/spine2/spine3");
	hungItem[(int)ItemName.Bo] = Instantiate(Resources.Load("Prefabs/Items/backBoRoot")) as GameObject;
	hungItem[(int)ItemName.Bo].transform.parent=back;
	hungItem[(int)ItemName.Bo].transform.localPosition = new Vector3(0.3273f,-0.334f,-0.1271f);
	hungItem[(int)ItemName.Bo].transform.localEulerAngles = new Vector3(0.0f,181.35f,311.31f);

	HideAllHeldItems();
}

/// <summary>
/// Shows an item by scaling it to one rather than activating it, only if it exists and is enabled
/// in the save data; marks its Weapon as selected and hides the back-hung copy.
/// </summary>
private void ShowHeldItem(ItemName i)
{
	if(heldItem[(int)i] && SaveData.hero.items[(int)i].enabled)
	{
		heldItem[(int)i].transform.localScale = Vector3.one;
		Weapon weaponScript = heldItem[(int)i].GetComponent<Weapon>();
		if(weaponScript)
		{
			weaponScript.selected = true;
		}
	}
	if(hungItem[(int)i])
	{
		hungItem[(int)i].transform.localScale = Vector3.zero;
	}
}

/// <summary>
/// Hides the held copy and clears its Weapon selection; the back-hung copy appears only when the
/// save data marks the item enabled, so an item not yet owned shows in neither place.
/// </summary>
private void HideHeldItem(ItemName i){
	if(heldItem[(int)i])
	{
		heldItem[(int)i].transform.localScale = Vector3.zero;
		Weapon weaponScript = heldItem[(int)i].GetComponent<Weapon>();
		if(weaponScript)
		{
			weaponScript.selected = false;
		}
	}
	if(hungItem[(int)i] && SaveData.hero.items[(int)i].enabled)
	{
		hungItem[(int)i].transform.localScale = Vector3.one;
	}
	else if(hungItem[(int)i])
	{
		hungItem[(int)i].transform.localScale = Vector3.zero;
	}
}

/// <summary>
/// Walks all five slots, casting each index back to ItemName.
/// </summary>
private void HideAllHeldItems()
{
	for(int i = 0; i < heldItem.Length; i++){
		HideHeldItem((ItemName)i);
	}
}

/// <summary>
/// Two-phase swap driven by animator parameters: the first call asks the animator to put back the
/// current item (GetBackItemNb) or draw the new one (GetItemNb); a later call, once the animator's
/// GetItem float turns positive or negative, swaps visibility and clears the request. Switching
/// between two items therefore passes through a put-back first.
/// </summary>
private void GetItem(ItemName i){
	if(selectedItem!=i && selectedItem!=ItemName.None){	
		animator.SetInteger("GetBackItemNb", (int)selectedItem);
		Debug.Log("GetBackItemNb " + selectedItem  + " " + i);
	} else if(selectedItem!=i){
		animator.SetInteger("GetItemNb", (int)i);
		Debug.Log("GetItemNb "  + i);
	}
	if(animator.GetFloat("GetItem")>0 && animator.GetInteger("GetItemNb")!=0){
		HideHeldItem(ItemName.None);
		selectedItem = (ItemName)animator.GetInteger("GetItemNb");
		ShowHeldItem(selectedItem);
		animator.SetInteger("GetItemNb", 0);
		Debug.Log("Weapon " + selectedItem  + " " + animator.GetInteger("GetItemNb"));
	} else if(animator.GetFloat("GetItem")<0 && animator.GetInteger("GetBackItemNb")!=0){
		HideHeldItem(selectedItem);
		selectedItem = ItemName.None;
		ShowHeldItem(selectedItem);

		animator.SetInteger("GetBackItemNb", 0);
	}
}

/// <summary>
/// Common reset run by every state change: clears animator flags, levels the mesh to yaw only since
/// climbing tilts it, hides the debug line, disarms the staff hitbox and trails, zeroes the air
/// timer and particle rates, and re-enables the controller that climb steps disable.
/// </summary>
private void CleanState()
{	
	animator.SetBool("IsClimbing",false);
	animator.SetBool("IsJumping",false);
	animator.SetBool("IsStunned",false);	
	animator.SetBool("IsRunning",false);
	animator.SetBool("IsFightIdle",false);
	animator.SetBool("IsAiming",false);
	
	Vector3 euler = meshTransform.rotation.eulerAngles;
	meshTransform.rotation = Quaternion.Euler(0.0f,euler.y,0.0f);
	
	lineRenderer.enabled = false;
	boContact.selected = false;

	timeInAir = 0.0f;
	controller.enabled = true;
	SetRunSmokeRate(0.0f);
	SetSwimRipplesRate(0.0f);

	foreach(MeleeWeaponTrail ms in heldItem[(int)ItemName.Bo].GetComponentsInChildren<MeleeWeaponTrail>()){
		ms.Emit = false;
	}
	Debug.Log(Time.time + " Set Run");
}

private void SetRunState()
{
	// Returns early when already running so runStartTime, which gates jumping and climb-force
	// refill, isn't restarted every step.
	if(state==State.Run){
		return;
	}

	// Landing from Jump spawns smoke; velocity and the combo counter are reset below.
	if(state==State.Jump){
		CreateJumpSmoke(moveDirection.y);
	}

	state = State.Run;
	CleanState();
	animator.SetInteger("AttackNumber",0);
	timeInAir = 0.0f;
	runStartTime = Time.time;
	moveDirection = Vector3.zero;
	EnableRunSmoke();
	Debug.Log(Time.time + " Set Run");
}

/// <summary>
/// Has no early return, so a grapple can start a new climb while already hanging. Begins directly
/// in Move, interpolating from the current position to the given hold, with the reverse of the
/// facing as start normal; items are put away.
/// </summary>
private void SetClimbingState(Vector3 point,Vector3 normal){
	CleanState();

	state = State.Climb;
	animator.SetInteger("AttackNumber",0);
	animator.SetBool("IsClimbing",true);
	climbState = ClimbState.Move;

	climbStartPoint = transform.position;
	climbStartNormal = -transform.forward;
	climbObjectivePoint = point;
	climbObjectiveNormal = normal;
	climbStartTime = Time.time;

	HideAllHeldItems();
	selectedItem = ItemName.None;

	timeInAir=0.0f;
	moveDirection = Vector3.zero;

	Debug.Log("Set Climb");
}

private void SetSlideState(){
	// Returns early if already sliding so slideStartTime keeps counting; Move rebuilds the
	// velocity from the slope each step.
	if(state==State.Slide){
		return;
	}

	state = State.Slide;
	CleanState();
	animator.SetInteger("AttackNumber",0);

	timeInAir=0.0f;
	slideStartTime = Time.time;
	moveDirection = Vector3.zero;

	Debug.Log("Set Slide");
}

/// <summary>
/// With impulse the vertical speed is replaced by jumpSpeed, e.g. direction (2,0,1) gives (2,5,1);
/// without it the vector is used as is, which is how falls keep their own velocity. Smoke only when
/// leaving Run; ignored while already jumping.
/// </summary>
public void SetJumpState(Vector3 direction,bool impulse=true)
{
	if(state == State.Jump){
		return;
	}

	moveDirection = new Vector3(direction.x,impulse?jumpSpeed:direction.y,direction.z);

	if(state==State.Run){
		CreateJumpSmoke(moveDirection.y);
	}
	state = State.Jump;
	CleanState();
	animator.SetInteger("AttackNumber",0);
	animator.SetBool("IsJumping",true);
	timeInAir=0.0f;
	jumpTimeStart = Time.time;

	Debug.Log("Set Jump");
}

/// <summary>
/// Like SetJumpState but enters Eject, where input is ignored, and stores _stunTime as the duration
/// after which Eject hands over to Jump.
/// </summary>
public void SetEjectState(Vector3 direction,bool impulse,float _stunTime)
{
	if(state == State.Eject){
		return;
	}

	moveDirection = new Vector3(direction.x,impulse?jumpSpeed:direction.y,direction.z);

	if(state==State.Run){
		CreateJumpSmoke(moveDirection.y);
	}
	state = State.Eject;
	CleanState();
	animator.SetInteger("AttackNumber",0);
	animator.SetBool("IsJumping",true);
	timeInAir=0.0f;
	jumpTimeStart = Time.time;

	stunnedTime = _stunTime;
	
	Debug.Log("Set Eject");

}

public void SetEjectState(Vector3 direction,bool impulse=true)
{
	// The default eject keeps the player out of control for 1.2 s.
	SetEjectState(direction, impulse, 1.2f);
}

/// <summary>
/// Each call advances the animator's combo counter, aims at FindAutoTarget from the current stick,
/// clears the charge and the queued follow-up, and gives the staff a new hit number;
/// (n+1)%int.MaxValue wraps to 0 instead of overflowing.
/// </summary>
public void SetSlashState()
{
	state = State.Slash;
	CleanState();
	animator.SetInteger("AttackNumber",animator.GetInteger("AttackNumber")+1);
	Vector3 targetPosition = FindAutoTarget(Input.GetAxis("Vertical"),Input.GetAxis("Horizontal"));
	slashDirection = (targetPosition-transform.position).normalized;
	nextSlash = false;
	slashDownTime = 0.0f;
	timeSinceLastSlash=0.0f;
	boContact.hitNumber = (boContact.hitNumber+1)%int.MaxValue;
	boContact.selected = true;
	EnableRunSmoke();
	Object.Instantiate(Resources.Load("Prefabs/Utils/swooshSound"),transform.position,Quaternion.identity);

	Debug.Log(Time.time + " Set Slash " + animator.GetInteger("AttackNumber"));
}

/// <summary>
/// Charged attack: AttackNumber 100 is the marker Slash reads to enlarge the staff hitbox and raise
/// its impact; the lunge goes straight ahead rather than toward a target.
/// </summary>
public void SetMegaAttackState()
{
	state = State.Slash;
	CleanState();
	animator.SetInteger("AttackNumber",100);
	slashDirection = transform.forward;
	nextSlash = false;
	slashDownTime = 0.0f;
	boContact.hitNumber = (boContact.hitNumber+1)%int.MaxValue;
	boContact.selected = true;
	EnableRunSmoke();
	Object.Instantiate(Resources.Load("Prefabs/Utils/swooshSound"),transform.position,Quaternion.identity);
	Object.Instantiate(Resources.Load("Prefabs/Utils/fireSound"),transform.position,Quaternion.identity);

	Debug.Log(Time.time + " Set MegaAttack " + animator.GetInteger("AttackNumber"));
}

/// <summary>
/// Set by ActionDown while the animator's AttackNext window is open; Slash reads it when the attack
/// ends to chain another swing.
/// </summary>
public void SetNextSlash(){
	Debug.Log(Time.time + " Next Slash");
	nextSlash = true;
}

/// <summary>
/// Replaces the current state even when already stunned. Knockback keeps the impact's horizontal
/// part with a fixed upward 3; at zero life the whole vector is scaled by 1.5, e.g. (2,3,0) becomes
/// (3,4.5,0). stunnedTime here is the start time.
/// </summary>
public void SetStunnedState(Vector3 impactSpeed)
{
	state = State.Stunned;
	CleanState();
	animator.SetBool("IsStunned",true);
	animator.SetInteger("AttackNumber",0);
	timeInAir=0.0f;
	stunnedTime = Time.time;
	
	moveDirection = new Vector3(impactSpeed.x,3.0f,impactSpeed.z);
	if(SaveData.hero.life<=0.0f){
		moveDirection *= 1.5f;
	}
	Debug.Log("Set Stunned");
}

/// <summary>
/// Ignored while already swimming; the reference's y is the surface, and the splash spawns there
/// under the character.
/// </summary>
public void SetSwimState(Vector3 reference)
{	
	if(state==State.Swim){
		return;
	}

	state = State.Swim;
	CleanState();
	animator.SetInteger("AttackNumber",0);
	
	swimRef = reference;
	Vector3 splashPosition = new Vector3(transform.position.x,reference.y,transform.position.z);
	Object.Instantiate(Resources.Load("Prefabs/Effects/Particles/waterSplashDroplets"),splashPosition,Quaternion.identity);
	Object.Instantiate(Resources.Load("Prefabs/Utils/waterSplashSound"),splashPosition,Quaternion.identity);
	
	Debug.Log("Set Swim");
}

private void CreateJumpSmoke(float moveDirectionY)
{
	Object.Instantiate(Resources.Load("Prefabs/Effects/Particles/jumpSmoke"),transform.position+Vector3.up*0.25f,Quaternion.identity);
}

public void EnableRunSmoke()
{
	foreach(ParticleSystem p in smokeParticleSystems){
		p.enableEmission = true;
	}
}

public void DisableRunSmoke()
{
	foreach(ParticleSystem p in smokeParticleSystems){
		p.enableEmission = false;
	}
}

/// <summary>
/// Rate is ten particles per unit of input, e.g. full stick 1.0 gives 10 and no input gives 0.
/// </summary>
public void SetRunSmokeRate(float f)
{
	foreach(ParticleSystem p in smokeParticleSystems){
		p.emissionRate = 10.0f*f;
	}
}

public void EnableSwimRipples()
{
	foreach(ParticleSystem p in rippleParticleSystems){
		p.enableEmission = true;
	}
}

public void DisableSwimRipples()
{
	foreach(ParticleSystem p in rippleParticleSystems){
		p.enableEmission = false;
	}
}

public void SetSwimRipplesRate(float f)
{
	foreach(ParticleSystem p in rippleParticleSystems){
		p.emissionRate = 10.0f*f;
	}
}

/// <summary>
/// Zeroes velocity so a teleport doesn't carry falling speed to the new spot.
/// </summary>
public void SetPosition(Vector3 newPos)
{
	transform.position = newPos;
	moveDirection = Vector3.zero;
}

/// <summary>
/// Slide only when no walkable ground is found under the footprint, the character isn't rising, and
/// the last contact of this move has a normal y under 0.5 (the frame's -forward is the normal).
/// </summary>
bool SlideTransition(Vector3 position)
{
	if(RunTransition(position)){
		return false;
	}

	if(moveDirection.y>0.0f){
		return false;
	}

	if(nbContacts>0 && -lastContactFrame.forward.y < climbStartLimit){
		Debug.Log("contact frames suggests slide " + lastContactHit.normal.y.ToString("F4") + " " + (-lastContactFrame.forward.y));
		return true;
	}
	return false;
}

/// <summary>
/// Five downward rays start one radius above position: centre and one radius forward, back, left
/// and right, each three radii long. Any hit with normal y of at least 0.5 counts, so one foot on
/// flat ground is enough; a rising character never transitions.
/// </summary>
bool RunTransition(Vector3 position)
{
	float distance = controller.radius*3.0f;
	
	if(moveDirection.y>0.0f){
		return false;
	}

	if( Physics.Raycast(position+transform.up *controller.radius,-transform.up,        out RaycastHit hit1, distance, ~Utils.playerMask) && hit1.normal.y >= climbStartLimit ||
		Physics.Raycast(position+(transform.up-transform.forward)*controller.radius,-transform.up,out RaycastHit hit2, distance, ~Utils.playerMask) && hit2.normal.y >= climbStartLimit ||
		Physics.Raycast(position+(transform.up+transform.forward)*controller.radius,-transform.up,out RaycastHit hit3, distance, ~Utils.playerMask) && hit3.normal.y >= climbStartLimit ||
		Physics.Raycast(position+(transform.up-transform.right)  *controller.radius,-transform.up,out RaycastHit hit4, distance, ~Utils.playerMask) && hit4.normal.y >= climbStartLimit ||
		Physics.Raycast(position+(transform.up+transform.right)  *controller.radius,-transform.up,out RaycastHit hit5, distance, ~Utils.playerMask) && hit5.normal.y >= climbStartLimit) {
		return true;
	}

	return false;
}

/// <summary>
/// Stricter test for leaving a slide: a single centre ray reaching 0.1 below the capsule bottom
/// must find walkable ground.
/// </summary>
bool SlideToRunTransition(Vector3 position)
{
	const float distance = 0.1f;

	if(Physics.Raycast(position+transform.up*controller.radius,-transform.up, out RaycastHit hit,
					    controller.radius+distance, ~Utils.playerMask) && hit.normal.y >= climbStartLimit){
		Debug.Log("vertical raycast suggests run");
		return true;
	}
	return false;
}

/// <summary>
/// Requires a contact in the last move on an object tagged Climbable, climb force left, more than
/// 0.2 s airborne, a contact normal y strictly between -0.5 and 0.5, and a hold found by
/// CheckFinalClimbPosition, which fills the out parameters; being last in the &amp;&amp; chain, its
/// raycasts run only when everything else passes.
/// </summary>
bool ClimbTransition(Vector3 point,Vector3 direction,out Vector3 climbObjectivePoint,
    																out Vector3 climbObjectiveNormal)
{	
	climbObjectivePoint = Vector3.zero;
	climbObjectiveNormal = Vector3.zero;
	return nbContacts>0 &&
		lastContactHit.gameObject.tag == "Climbable" &&
		SaveData.hero.climbForce>0.0f && 
		timeInAir > timeInAirBeforeClimb && 
	    -lastContactFrame.forward.y < climbStartLimit && 
		-lastContactFrame.forward.y > climbEndLimit &&
	    CheckFinalClimbPosition(point,direction,out climbObjectivePoint,out climbObjectiveNormal);
}

/// <summary>
/// Builds an orthonormal frame with forward pointing into the surface. The seed up is world up for
/// steep surfaces but the character's forward for floor-like ones, where world up would be nearly
/// parallel to the normal and collapse the cross product. On a slope the resulting up points up the
/// incline, which Move's slide pushes against.
/// </summary>
void ComputeContactFrame(Vector3 point, Vector3 normal, out Frame frame)
{
	if(normal.y<climbStartLimit){
		frame.up = Vector3.up;
	} else {
		frame.up = transform.forward;
	}
	frame.forward = -normal;
	frame.right = Vector3.Cross(frame.up,frame.forward);
	frame.right.Normalize();
	frame.up = Vector3.Cross(frame.forward,frame.right);
	frame.up.Normalize();
	frame.point = point;
	frame.contact = true;
}

/// <summary>
/// Debug drawing as a five-point polyline: right tip to the point, out along the normal, back, then
/// up.
/// </summary>
void DisplayContactFrame(Vector3 position,Vector3 right,Vector3 forward,Vector3 up)
{
	lineRenderer.enabled = true;
	lineRenderer.SetVertexCount(5);
	lineRenderer.SetColors(Color.red,Color.green);
	lineRenderer.SetWidth(0.2f,0.2f);

	lineRenderer.SetPosition(0,position+right);
	lineRenderer.SetPosition(1,position);
	lineRenderer.SetPosition(2,position-forward);
	lineRenderer.SetPosition(3,position);
	lineRenderer.SetPosition(4,position+up);

}

void DisplayContactFrame(Frame frame)
{
	DisplayContactFrame(frame.point,frame.right,frame.forward,frame.up);
}

/// <summary>
/// Camera-relative input on the ground plane; lengths above 1 are normalized, so diagonal (1,1)
/// becomes length 1 while partial stick stays proportional, e.g. (0.3,0.4) keeps length 0.5.
/// </summary>
Vector3 GetDirectionFromCamera(float vertical,float horizontal)
{
	Vector3 front = new Vector3(mainCamera.transform.forward.x,0.0f,mainCamera.transform.forward.z);
	front.Normalize();

	Vector3 right = new Vector3(mainCamera.transform.right.x,0.0f,mainCamera.transform.right.z);
	right.Normalize();
	
	Vector3 direction = vertical*front + horizontal*right;
	if(direction.sqrMagnitude>1.0f){
	   direction.Normalize();
	}
	return direction;
}

/// <summary>
/// The air timer grows only when the controller is enabled, not grounded and no collider lies
/// within 0.2 below.
/// </summary>
CollisionFlags CharacterMove(Vector3 direction)
{
	if(controller.enabled && !controller.isGrounded && !Physics.Raycast(transform.position,-Vector3.up,0.2f,~Utils.playerMask)){
		timeInAir += Time.deltaTime; 
	} else {
		timeInAir = 0.0f;
	}
	// Contact records are cleared before controller.Move because OnControllerColliderHit runs
	// inside Move and refills them; with the controller disabled, the previous move's flags are
	// returned.
	nbContacts = 0;
	lastContactFrame.contact = false;

	contactHits.Clear();
	contactFrames.Clear();

	if(controller.enabled){
		contactFlags = controller.Move(direction);
	}

	return contactFlags;
}

/// <summary>
/// Turns 20 % of the way toward the direction per call, then strips pitch and roll; a zero or
/// purely vertical direction leaves the yaw unchanged.
/// </summary>
void CharacterSmoothOrient(Vector3 direction)
{
	direction.Normalize();
	if(direction.x!=0.0f || direction.z!=0.0f){
		Quaternion direction2Quat = new Quaternion();
		direction2Quat.SetLookRotation(direction);
		transform.rotation = Quaternion.Slerp(transform.rotation,direction2Quat,smoothOrientSpeed);
	}
	
	Vector3 euler = transform.rotation.eulerAngles;
	transform.rotation = Quaternion.Euler(0.0f,euler.y,0.0f);
}

/// <summary>
/// Probe offsets grow with height difference along 30-degree slopes: at offsetY 0 each side is
/// 0.45·cos30 + 0.1 ≈ 0.49, at offsetY 1 about 1.07. distanceMax adds both sides, the radius, 0.02
/// and height·tan30, e.g. radius 0.3 and height 1.8 at offsetY 0 give about 2.34. Returns the back
/// side for points above the reference, else the front side.
/// </summary>
float GetRaycastOffsetAndDistance(Vector3 refPos, Vector3 newPos, out float distanceMax)
{
	float offsetY = (newPos-refPos).y;
	float backDist = stepValue*Mathf.Cos(climbBackSlopeAngle/180*Mathf.PI)
					 + Mathf.Abs(offsetY)*backSlopeCoeff
					 + marginValue;
	float frontDist = stepValue*Mathf.Cos(climbFrontSlopeAngle/180*Mathf.PI)
					  + Mathf.Abs(offsetY)*frontSlopeCoeff
					  + marginValue;
	distanceMax = backDist+frontDist+controller.radius+distanceToWall+controller.height*backSlopeCoeff;
	if(offsetY>0.0f){
		return backDist;
	} else {
		return frontDist;
	}
}

bool CheckFinalClimbPosition(Vector3 position,Vector3 direction, 
							 out Vector3 correctedPosition, out Vector3 correctedNormal)
{
	return CheckFinalClimbPosition(position,direction,out correctedPosition,out correctedNormal,true);
}

/// <summary>
/// Looks for a wall to hang on along direction around position. Five rays are cast from points on
/// the body (upper-left, lower-left, lower-right, mid-height and centre), each pulled back against
/// direction and each as long as the distanceMax computed for its own height; all five must hit.
/// The plane through three hit points is then rejected if it is a ceiling, uneven or a floor,
/// otherwise the hang position and normal are returned.
/// </summary>
bool CheckFinalClimbPosition(Vector3 position,Vector3 direction, 
							 out Vector3 correctedPosition, out Vector3 correctedNormal,bool checkMoveDistance)
{
	float height = controller.height;
	float radius = controller.radius;

	Vector3 right = Vector3.Cross(Vector3.up,direction);
	Vector3 up = Vector3.up;
	
	correctedPosition = Vector3.zero;
	correctedNormal = Vector3.zero;
	
	Vector3 left				= position+(height-radius)*up-radius*right;
	Vector3 leftDown            = position+radius*up-radius*right;
	Vector3 rightDown			= position+radius*up+radius*right;
	Vector3 top					= position+height/2*up;
	Vector3 center				= position;
	
	float distanceMax;
	left -= direction*GetRaycastOffsetAndDistance(position,left,out distanceMax);
	
	float leftDownDistanceMax;
	leftDown -= direction*GetRaycastOffsetAndDistance(position,leftDown,out leftDownDistanceMax);
	
	float rightDownDistanceMax;
	rightDown -= direction*GetRaycastOffsetAndDistance(position,rightDown,out rightDownDistanceMax);

	float topDistanceMax;
	top -= direction*GetRaycastOffsetAndDistance(position,top,out topDistanceMax);
	
	float centerDistanceMax;
	center -= direction*GetRaycastOffsetAndDistance(position,center,out centerDistanceMax);
			
	bool foundRight				= Physics.Raycast(left, direction, out RaycastHit rightHit, distanceMax, ~Utils.playerMask);
	bool foundRightDown    		= Physics.Raycast(leftDown, direction, out RaycastHit downHit, leftDownDistanceMax, ~Utils.playerMask);
	bool foundLeftDown     		= Physics.Raycast(rightDown, direction, out RaycastHit leftHit, rightDownDistanceMax, ~Utils.playerMask);
	bool foundTopTop			= Physics.Raycast(top, direction, out RaycastHit topHit, topDistanceMax, ~Utils.playerMask);
	bool foundCenter			= Physics.Raycast(center, direction, centerDistanceMax, ~Utils.playerMask);
	
	if(!foundRight || !foundLeftDown || !foundRightDown || !foundTopTop || !foundCenter){
		
		Debug.Log("Member Ray pb " + foundRight + foundRightDown + foundLeftDown + foundTopTop + foundCenter);
		return false;
	}
	
	// v1, the negated average of three contact normals, is the axis along which hit depths are
	// compared below.
	Vector3 v1 = -(leftHit.normal + downHit.normal + rightHit.normal)/3.0f;
	Vector3 normal = Vector3.Cross(leftHit.point-downHit.point,rightHit.point-downHit.point);
	normal.Normalize();
	
	right = Vector3.Cross(up,normal);
	up = Vector3.Cross(normal,right);
	
	//pas d'accrotchage dans les plafonds
	if(downHit.normal.y<climbEndLimit||leftHit.normal.y<climbEndLimit||rightHit.normal.y<climbEndLimit){
		Debug.Log("Pente trop negative (plafond!) "+downHit.normal.y + " " + climbEndLimit);
		return false;
	}

	//pas d'accrotchage de guingois
	float leftRightDepth = Mathf.Abs(Vector3.Dot(v1,leftHit.point-downHit.point));
	float rightDownDepth = Mathf.Abs(Vector3.Dot(v1,rightHit.point-downHit.point));
	// Rejects holds where either side hit lies more than 0.33 off the lower hit along that axis,
	// e.g. hits 0.4 apart in depth fail.
	if(leftRightDepth>maxDepthValue||rightDownDepth>maxDepthValue){
		Debug.Log("Appuis non coplanaires: " + leftRightDepth + " " + rightDownDepth);
		return false;
	}
	//pas d'accrotchage horizontal			
	if(rightHit.normal.y >= climbStartLimit || downHit.normal.y >= climbStartLimit || leftHit.normal.y >= climbStartLimit){
		Debug.Log("normal too vertical - it's a floor");
		return false;
	}
	
	// Callers store this as the climb normal and face its reverse while hanging.
	correctedNormal = -normal;
	Vector3 horizontalNormal = new Vector3(correctedNormal.x,0.0f,correctedNormal.z);
	horizontalNormal.Normalize();
	// Hangs one radius below the lower hits' midpoint and radius plus 0.02 out along the
	// horizontal normal; hits at (0,1,0) and (0,1,1) with normal (-1,0,0) and radius 0.3 give
	// (-0.32,0.7,0.5).
	correctedPosition = 	0.5f*(downHit.point+leftHit.point)
							-radius*Vector3.up + (radius+distanceToWall)*horizontalNormal;
	
	if(checkMoveDistance){
		//verifie si on a un depart assez proche des bord
		float dot = Vector3.Dot(normal,transform.forward);
		// When the plane normal lines up closely with the facing (dot above 0.9), the target may
		// lie at most one step (0.45) away along it; Aim passes false to skip this for grapple
		// targets.
		if(dot>0.9f){
			Debug.Log("Angle diff pb " + Vector3.Dot(normal,transform.forward));
			float depth = Vector3.Dot(normal,correctedPosition-transform.position);
			if(System.Math.Abs(depth)>stepValue){
				Debug.Log("Depth diff pb" + System.Math.Abs(depth));
				return false;
			}
		}
	}

	return true;
}

/// <summary>
/// Ground to step onto while climbing down: a ray 0.5 down must hit walkable ground and a capsule
/// standing on the hit point must be free.
/// </summary>
bool GroundBelow(Vector3 position)
{
	float raycastLength = climbDownJumpToEarth;

	bool foundBelow = Physics.Raycast(position,-transform.up, out RaycastHit hitBelow, raycastLength, ~Utils.playerMask);

	Vector3 p0BelowTest = hitBelow.point + controller.radius*Vector3.up;
	Vector3 p1BelowTest = hitBelow.point + (controller.height-controller.radius)*Vector3.up;
	bool foundBelowTest = Physics.CheckCapsule(p0BelowTest, p1BelowTest, controller.radius, ~Utils.playerMask);
	return foundBelow && !foundBelowTest && hitBelow.normal.y >= climbStartLimit;
}

/// <summary>
/// Blocks climbing up when a ceiling (normal y below -0.5) lies within one step plus the body
/// height above.
/// </summary>
bool RoofAboveHead(Vector3 position)
{
	float raycastLength = climbJump+controller.height;

	bool foundAbove = Physics.Raycast(position,transform.up, out RaycastHit hitAbove, raycastLength, ~Utils.playerMask);
	return foundAbove && hitAbove.normal.y < climbEndLimit;
}

/// <summary>
/// Looks for a ledge top to climb onto. A forward ray at mid-height finds the wall; normalFix
/// becomes the direction running up its face, so the probe follows a leaning wall. Scaling by
/// raycastLength/normalFix.y makes its rise exactly raycastLength (1.75 for height 1.8, radius
/// 0.3), plus one unit from transform.up. From there, past the wall, a ray down must find walkable
/// ground, a capsule must fit and nothing may lie within body height above the hit.
/// </summary>
bool GroundAbove(Vector3 position, out Vector3 getUpPosition)
{
	const float	addLength = 2.0f; 
	
	Vector3 normalFix = Vector3.up;
	
	float height = controller.height;
	float radius = controller.radius;

	bool foundFront = Physics.Raycast(position+transform.up*controller.height/2.0f,
									  transform.forward, out RaycastHit frontHit, 
									  radius+marginValue+controller.height/2.0f, ~Utils.playerMask);
	if(foundFront){
		normalFix = Vector3.Cross(transform.right,frontHit.normal);
		normalFix -= Vector3.Dot(normalFix,transform.right)*transform.right;
	}

	float raycastLength = height - radius + climbJump/2;
	Vector3 extraPos = normalFix*raycastLength/normalFix.y+transform.up;
	Vector3 objectivePos = position + transform.forward*(radius+distanceToWall)
					 + extraPos + radius*(2*transform.up+transform.forward);

	getUpPosition = Vector3.zero;

	bool found = Physics.Raycast(objectivePos,-transform.up, out RaycastHit hit, raycastLength+addLength, ~Utils.playerMask);
	Vector3 p0Test = objectivePos + Vector3.up*radius;
	Vector3 p1Test = objectivePos + Vector3.up*(height-radius);
	
	bool foundTest = Physics.CheckCapsule(p0Test,p1Test,radius,~Utils.playerMask);
	
	if(!foundTest && found){
		if(hit.normal.y>=climbStartLimit){
			getUpPosition = hit.point + (0.87f*radius+marginValue)*transform.up;
			if( Physics.Raycast(hit.point,Vector3.up,controller.height)){
				return false;
			}
			return true;
		}
	}
		
	return false;
}

/// <summary>
/// Runs each physics step while climbing, with raw input. Climb force drains by the step time; when
/// empty, a hanging character is ejected for 0.5 s, while a step in progress finishes first. In
/// Wait one direction is chosen and options are tried in priority order; success sets Move or GetUp
/// and disables the controller so the interpolation isn't blocked by collisions.
/// </summary>
void Climb(float vertical,float horizontal,bool jump)
{
	Vector3 step = new Vector3(0.0f,0.0f,0.0f);
	float radius = controller.radius;
	SaveData.hero.climbForce -= Time.deltaTime;
	if(SaveData.hero.climbForce<=0.0f){
		SaveData.hero.climbForce = 0.0f;
		if(climbState==ClimbState.Wait){
			animator.SetBool("IsClimbMoving",false);
			animator.SetBool("IsClimbMovingRight",false);
			animator.SetBool("IsClimbMovingLeft",false);
			// The mesh is levelled to the root's facing so the wall tilt doesn't carry into the
			// eject.
			meshTransform.rotation = Quaternion.LookRotation(transform.forward,Vector3.up);
			SetEjectState(-transform.forward, false, 0.5f);
			return;
		}
	}

	if(climbState==ClimbState.Wait)
	{
		
		// Inside the 0.5 dead zone with no jump the character keeps hanging with move animations
		// cleared.
		if(Mathf.Abs(horizontal)<0.5f && Mathf.Abs(vertical)<0.5f && !jump){
			animator.SetBool("IsClimbMoving",false);
			animator.SetBool("IsClimbMovingRight",false);
			animator.SetBool("IsClimbMovingLeft",false);
			return;
		}

		// One step is climbJump (0.5) along the chosen axis; horizontal input wins and zeroes
		// vertical, so diagonals move sideways only.
		if(horizontal>0.0f)
		{
			step = climbJump*transform.right;
			animator.SetBool("IsClimbMoving",false);
			animator.SetBool("IsClimbMovingLeft",false);
			vertical=0.0f;
		} 
		else if(horizontal<0.0f)
		{
			step = -climbJump*transform.right;
			animator.SetBool("IsClimbMoving",false);
			animator.SetBool("IsClimbMovingRight",false);
			vertical=0.0f;
		}
		else if(vertical>0.0f)
		{
			step = climbJump*transform.up;
			animator.SetBool("IsClimbMovingRight",false);
			animator.SetBool("IsClimbMovingLeft",false);
		} 
		else if(vertical<0.0f)
		{
			step = -climbJump*transform.up;
			animator.SetBool("IsClimbMoving",false);
			animator.SetBool("IsClimbMovingRight",false);
			animator.SetBool("IsClimbMovingLeft",false);
		}
		
		// The current pose becomes the start of any interpolation; the start normal comes from the
		// mesh, which can be tilted to the wall, rather than the upright root.
		climbStartPoint = transform.position;
		climbStartNormal = - transform.Find("hero").forward;
		climbStartTime = Time.time;
		// With radius 0.3 and height 1.8 these are about 0.87, letting corner probes sit nearer or
		// farther along forward.
		float offsetBox = (controller.height-controller.radius)*backSlopeCoeff;
		float offsetFace = (controller.height-controller.radius)*frontSlopeCoeff;
		
		if(enableJump && jump)
		{
			ComputeContactFrame(climbStartPoint,climbStartNormal,out lastContactFrame);

			Vector3 euler = meshTransform.rotation.eulerAngles;
			meshTransform.rotation = Quaternion.Euler(0.0f,euler.y,0.0f);

			animator.SetBool("IsClimbMoving",false);
			animator.SetBool("IsClimbMovingRight",false);
			animator.SetBool("IsClimbMovingLeft",false);

			// Jumping off a wall whose start normal points upward becomes a slide; otherwise the
			// state switches to Jump.
			if(climbStartNormal.y>0.0f){
				SetSlideState();
			} else {
				Vector3 jumpDirection = -lastContactFrame.forward;
				SetJumpState(jumpDirection,false);	
			}	
		} 
		else if(vertical<0.0f && GroundBelow(transform.position)){
			// Ground within 0.5 below ends the climb when pushing down.
			SetRunState();
		}
		else if(vertical>0.0f && RoofAboveHead(transform.position)){
			// A ceiling above stops an upward step before any hold is searched.
			animator.SetBool("IsClimbMoving",false);
			return;
		}
		else if(horizontal>0.0f && 
			CheckFinalClimbPosition(transform.position,transform.right,out climbObjectivePoint,out climbObjectiveNormal) ||
			horizontal <0.0f &&
			CheckFinalClimbPosition(transform.position,-transform.right,out climbObjectivePoint,out climbObjectiveNormal))
		{
			// Side move onto a surface found by searching along the character's right or left
			// instead of forward.
			climbState = ClimbState.Move;
			if(horizontal>0.0f){
				animator.SetBool("IsClimbMovingRight",true);	
			} else if(horizontal<0.0f){
				animator.SetBool("IsClimbMovingLeft",true);	
			}
			controller.enabled = false;
		}
		else if(CheckFinalClimbPosition(transform.position+step,transform.forward,
										out climbObjectivePoint,out climbObjectiveNormal)|| 
				CheckFinalClimbPosition(transform.position+step/2,transform.forward,
										out climbObjectivePoint,out climbObjectiveNormal))
		{	
			// Next hold on the wall ahead, displaced one full step, or half a step if the full one
			// fails.
			climbState = ClimbState.Move;
			if(vertical>0.0f){
				animator.SetBool("IsClimbMoving",true);
			} else if(horizontal>0.0f){
				animator.SetBool("IsClimbMovingRight",true);
			} else if(horizontal<0.0f){
				animator.SetBool("IsClimbMovingLeft",true);
			}
			controller.enabled = false;
		} 

		else if((horizontal>0.0f &&
				 CheckFinalClimbPosition(transform.position+(transform.right*(climbJump+radius)
				 						 +transform.forward*(radius*2+marginValue)),
										-transform.right,
				                        out climbObjectivePoint,out climbObjectiveNormal))		         
			  ||(horizontal>0.0f && 
			     CheckFinalClimbPosition(transform.position+(transform.right*(climbJump+radius)+
				 						 				  transform.forward*(radius*2+marginValue-offsetBox)),
										-transform.right,out climbObjectivePoint,out climbObjectiveNormal))
			  ||(horizontal>0.0f && 
			     CheckFinalClimbPosition(transform.position+(transform.right*(climbJump+radius)+
				 						 				  transform.forward*(radius*2+marginValue+offsetFace)),
								        -transform.right,out climbObjectivePoint,out climbObjectiveNormal))
				// to the left
			  ||(horizontal<0.0f && 
			     CheckFinalClimbPosition(transform.position+(-transform.right*(climbJump+radius)
				 						 +transform.forward*(radius*2+marginValue)),
										transform.right,out climbObjectivePoint,out climbObjectiveNormal))
			  ||(horizontal<0.0f &&
			     CheckFinalClimbPosition(transform.position+(-transform.right*(climbJump+radius)
							+transform.forward*(radius*2+marginValue-offsetBox)),
							transform.right,out climbObjectivePoint,out climbObjectiveNormal))
			  ||horizontal<0.0f &&
			    CheckFinalClimbPosition(transform.position+(-transform.right*(climbJump+radius)
							+transform.forward*(radius*2+marginValue+offsetFace)),transform.right,
							out climbObjectivePoint,out climbObjectiveNormal))
		{	
			// Outside corner: the probe moves one step plus radius sideways and two radii plus
			// margin forward (also nearer or farther by the slope offsets), then looks back toward
			// the character for the wall's other face.
			climbState = ClimbState.Move;
			if(horizontal>0.0f){
				animator.SetBool("IsClimbMovingRight",true);
			} else if(horizontal<0.0f){
				animator.SetBool("IsClimbMovingLeft",true);
			}
			controller.enabled = false;
		} 
		else if(vertical>0.0f && GroundAbove(transform.position,out climbObjectivePoint))
		{	
			// Ledge: the target normal keeps the current facing; GetUp ends by switching to Jump
			// with zero velocity so landing goes through the usual Run test.
			climbObjectiveNormal = -transform.forward;
			climbState = ClimbState.GetUp;
			controller.enabled = false;
			animator.SetBool("IsClimbMoving",false);
			animator.SetBool("IsJumping",true);
		}
		else{
			animator.SetBool("IsClimbMoving",false);
			animator.SetBool("IsClimbMovingRight",false);
			animator.SetBool("IsClimbMovingLeft",false);
		}
	}
	else
	{		
		// Shared interpolation for Move and GetUp: progress is elapsed time over 0.125 s clamped
		// to 0..1, e.g. 0.05 s in gives 0.4. Position lerps linearly; the root turns by yaw only
		// while the mesh also tilts to the full normal.
		float timeInClimb = (Time.time-climbStartTime)/timeClimbStep;
		timeInClimb = Mathf.Clamp(timeInClimb,0.0f,1.0f);

		Vector3 objectiveHorizontalNormal = new Vector3(climbObjectiveNormal.x,0.0f,climbObjectiveNormal.z);
		objectiveHorizontalNormal.Normalize();
		Vector3 startHorizontalNormal = new Vector3(climbStartNormal.x,0.0f,climbStartNormal.z);
		startHorizontalNormal.Normalize();
		Quaternion initQ1 = Quaternion.LookRotation(-startHorizontalNormal,Vector3.up);
		Quaternion targetQ2 = Quaternion.LookRotation(-objectiveHorizontalNormal,Vector3.up);
		transform.rotation = Quaternion.Slerp(initQ1, targetQ2,timeInClimb);

		Quaternion meshQ1 = Quaternion.LookRotation(-climbStartNormal,Vector3.up);
		Quaternion meshQ2 = Quaternion.LookRotation(-climbObjectiveNormal,Vector3.up);
		meshTransform.rotation = Quaternion.Slerp(meshQ1, meshQ2,timeInClimb);
		transform.position = climbStartPoint + (climbObjectivePoint-climbStartPoint)*timeInClimb;

		if(timeInClimb>=1.0f)
		{
			// The controller is re-enabled before the next Wait step reads input.
			controller.enabled = true;
			if(climbState==ClimbState.Move){
				climbState = ClimbState.Wait; 
			}
			else{
				SetJumpState(Vector3.zero,false);
			}
		}
	}
	// Reached by every path except the empty-force eject, which returns before it and keeps its
	// push.
	moveDirection = Vector3.zero;
}

/// <summary>
/// Air control: horizontal velocity eases toward camera-relative input at runSpeed with a blend
/// factor equal to seconds since the jump, so early frames barely steer and after one second input
/// sets it fully. Without input the target equals the current horizontal velocity, so momentum is
/// kept.
/// </summary>
void Jump(float vertical,float horizontal)
{
	Vector3 direction = GetDirectionFromCamera(vertical,horizontal);
	Vector3 horizontalMove = new Vector3(moveDirection.x,0.0f,moveDirection.z);

	if(direction.magnitude==0.0f){
		direction = horizontalMove/runSpeed;
	} 
	
	float timeFromJump = Time.time - jumpTimeStart;
	if(timeFromJump <= 1.0f) {
		horizontalMove = Vector3.Lerp(horizontalMove, runSpeed*direction, timeFromJump);
	} else {
		horizontalMove =  runSpeed*direction;
	}

	// Vertical speed carries over and gains gravity; the horizontal part is replaced by the
	// blended value.
	moveDirection = new Vector3(0,moveDirection.y,0);
	moveDirection += Physics.gravity*Time.deltaTime;
	moveDirection += horizontalMove;

	CharacterSmoothOrient(moveDirection);
	CharacterMove(moveDirection*Time.deltaTime);
	
	// Grab, land and slide are tested in that order, using contacts and isGrounded from this move.
	if(ClimbTransition(transform.position,transform.forward,out climbObjectivePoint,out climbObjectiveNormal))
	{
		SetClimbingState(climbObjectivePoint,climbObjectiveNormal);
	} 
	else if(controller.isGrounded && RunTransition(transform.position)){
		SetRunState();
	} else if(controller.isGrounded && SlideTransition(transform.position)){
		SetSlideState();
	}
}

/// <summary>
/// Input is ignored and velocity only gains gravity; after stunnedTime seconds without grabbing,
/// landing or sliding, control passes to Jump with the current velocity.
/// </summary>
void Eject()
{
	moveDirection += Physics.gravity*Time.deltaTime;

	CharacterSmoothOrient(moveDirection);
	CharacterMove(moveDirection*Time.deltaTime);
	
	if(ClimbTransition(transform.position,transform.forward,out climbObjectivePoint,out climbObjectiveNormal))
	{
		SetClimbingState(climbObjectivePoint,climbObjectiveNormal);
	} 
	else if(controller.isGrounded && RunTransition(transform.position)){
		SetRunState();
	} else if(controller.isGrounded && SlideTransition(transform.position)){
		SetSlideState();
	} else if(Time.time> jumpTimeStart + stunnedTime) {
		// No impulse, so the eject's velocity carries into the jump.
		SetJumpState(moveDirection,false);
	}
}

/// <summary>
/// Forces the staff into hand, lunges at runSpeed along the slash direction flattened and adapted
/// to the slope, and sizes the staff hitbox per attack; trails show while the animator's AttackHitR
/// is positive.
/// </summary>
void Slash()
{
	if(selectedItem!=ItemName.Bo){
		HideHeldItem(selectedItem);
		selectedItem = ItemName.Bo;
		ShowHeldItem(selectedItem);
	}
	// Grounded lunges start from rest each step; airborne ones keep their vertical speed so
	// gravity still acts.
	if(controller.isGrounded){
		moveDirection = Vector3.zero;
	}else{
		moveDirection = new Vector3(0,moveDirection.y,0);
	}

	Vector3 direction2 = new Vector3(slashDirection.x,0.0f,slashDirection.z);
	SetRunSmokeRate(slashDirection.magnitude);
	direction2.Normalize();

	Vector3 correctedDirection = CorrectDirection(direction2);
	moveDirection += runSpeed*correctedDirection;
	moveDirection += Physics.gravity*Time.deltaTime;

	CharacterSmoothOrient(direction2);
	CharacterMove(moveDirection*Time.deltaTime);

	// Charged attack gets a 1×2.5×1 hitbox and impact 12; normal swings get 0.6×1.2×0.6 and impact
	// 3, so each swing resets what the previous one set.
	if(animator.GetInteger("AttackNumber")==100){
		heldItem[(int)ItemName.Bo].GetComponent<BoxCollider>().size = new Vector3(1.0f,2.5f,1.0f);
		heldItem[(int)ItemName.Bo].GetComponent<Weapon>().impactPower = 12;

		foreach(MeleeWeaponTrail ms in heldItem[(int)ItemName.Bo].GetComponentsInChildren<MeleeWeaponTrail>()){
			ms.Emit = animator.GetFloat("AttackHitR")>0;
		}
	} else {
		heldItem[(int)ItemName.Bo].GetComponent<BoxCollider>().size = new Vector3(0.6f,1.2f,0.6f);
		heldItem[(int)ItemName.Bo].GetComponent<Weapon>().impactPower = 3;
		heldItem[(int)ItemName.Bo].GetComponent<MeleeWeaponTrail>().Emit = animator.GetFloat("AttackHitR")>0;
	}
	
	// Fires once, on the step where AttackEnd turns positive after being zero or negative,
	// chaining to a queued slash or returning to Run.
	if(animator.GetFloat("AttackEnd")>0.0f && lastAttackEnd<=0.0f)
	{
		foreach(MeleeWeaponTrail ms in heldItem[(int)ItemName.Bo].GetComponentsInChildren<MeleeWeaponTrail>()){
			ms.Emit = false;
		}
		Debug.Log(Time.time + " End Attack");
		if(nextSlash){
			SetSlashState();
		} else {
			SetRunState();
		}
		
	}
	lastAttackEnd = animator.GetFloat("AttackEnd");
}

/// <summary>
/// Adapts a horizontal run direction to the ground. Downhill (sampled normal leaning with the
/// direction by more than 0.1) it is projected onto the smoothed slope and rescaled to keep its
/// horizontal speed: once runNormal has settled at (0.6,0.8,0), (1,0,0) becomes (1,-0.75,0). Uphill
/// it stays horizontal but shrinks by the projection's horizontal share: (-1,0,0) becomes
/// (-0.64,0,0). Steep or missing ground leaves it unchanged.
/// </summary>
Vector3 CorrectDirection(Vector3 direction)
{
	Vector3 normalCorrection = Vector3.up;
	const float rayDistance = 0.5f;
	const float NORMAL_DAMPING = .2f;
	bool foundDown = Physics.Raycast(transform.position+Vector3.up*0.1f,
									 -Vector3.up, out RaycastHit hit, rayDistance, ~Utils.playerMask);

	if(foundDown){
		normalCorrection = hit.normal;
	}
	// With no ground below, the sample is world up, so runNormal drifts back toward up over
	// several steps.
	runNormal = Vector3.Lerp(runNormal,normalCorrection,NORMAL_DAMPING);
	runNormal.Normalize();

	Vector3 correctedDirection = direction;

	if(foundDown && Vector3.Dot(normalCorrection,direction)>.1f && normalCorrection.y>=climbStartLimit){
		
		correctedDirection -= runNormal*Vector3.Dot(direction,runNormal);
		float oldMagnitude = direction.magnitude;
		float horizontalMagnitude = new Vector3(correctedDirection.x,0.0f,correctedDirection.z).magnitude;
		
		correctedDirection *= oldMagnitude / horizontalMagnitude;
	}else if(foundDown && Vector3.Dot(normalCorrection,direction)<-.1f && normalCorrection.y>=climbStartLimit){
		
		correctedDirection -= runNormal*Vector3.Dot(direction,runNormal);
		float oldMagnitude = direction.magnitude;
		float horizontalMagnitude = new Vector3(correctedDirection.x,0.0f,correctedDirection.z).magnitude;
		
		correctedDirection = direction * (horizontalMagnitude / oldMagnitude);
	}

	return correctedDirection;
}

/// <summary>
/// Per-physics-step dispatcher keeping velocity in moveDirection between steps. Slide, Run, Stunned
/// and Swim are handled inline, Jump, Eject, Climb and Slash by their own methods; Climb gets raw
/// input so it sees exact zeros. Branches generally apply gravity, move, then test transitions.
/// </summary>
void Move(float vertical,float horizontal,float verticalRaw,float horizontalRaw,bool jump)
{
	timeSinceLastSlash+=Time.deltaTime;
	if(state == State.Slide){
		Vector3 cameraHorizontalRight = new Vector3(mainCamera.transform.right.x,0.0f,mainCamera.transform.right.z);
		// The steering sign flips when the slope's right points against the camera's right, so
		// pushing right steers toward screen right.
		float sign = horizontal*Mathf.Sign(Vector3.Dot(cameraHorizontalRight,lastContactFrame.right));
		// Probes start one radius up and one radius back from position; the centre probe is tried
		// first, then one radius toward world +x and -x.
		Vector3 offsetTestPos = transform.position+(controller.radius*(transform.up-transform.forward));

		float maxDist = controller.radius+marginValue+0.5f;
		bool foundForwardMid = Physics.Raycast(offsetTestPos+Vector3.up*marginValue,-Vector3.up,
											   out RaycastHit midHit, maxDist, ~Utils.playerMask);

		bool foundForwardLeft = Physics.Raycast(offsetTestPos+Vector3.up*marginValue + Vector3.right*controller.radius
											    ,-Vector3.up,out RaycastHit leftHit, maxDist, ~Utils.playerMask);

		bool foundForwardRight = Physics.Raycast(offsetTestPos+Vector3.up*marginValue - Vector3.right*controller.radius
											     ,-Vector3.up,out RaycastHit rightHit, maxDist, ~Utils.playerMask);
		Frame forwardFrame = new Frame();
		// The first probe on a non-walkable surface defines the slide frame; failing that, the
		// last contact frame is used when grounded, else the frame stays empty with contact false.
		if(foundForwardMid && midHit.normal.y<climbStartLimit){
			ComputeContactFrame(midHit.point,midHit.normal,out forwardFrame);
		}else if(foundForwardLeft && leftHit.normal.y<climbStartLimit){
			ComputeContactFrame(leftHit.point,leftHit.normal,out forwardFrame);
		}else if(foundForwardRight && rightHit.normal.y<climbStartLimit){
			ComputeContactFrame(rightHit.point,rightHit.normal,out forwardFrame);
		}else if(controller.isGrounded){
			forwardFrame = lastContactFrame;
		}
		
		// Downslope push of 7 plus lateral steering at runSpeed, e.g. full right input adds 4
		// sideways.
		Vector3 slideForce = -slidePower*forwardFrame.up + sign*runSpeed*forwardFrame.right;
		
		// Airborne with a frame keeps only the downslope push; with no frame the previous velocity
		// carries on, gaining gravity.
		if(controller.isGrounded && forwardFrame.contact){
			moveDirection = slideForce;
		} else {
			if(forwardFrame.contact){
				moveDirection = -slidePower*forwardFrame.up;
			}
			Debug.Log("No slope contact " + controller.isGrounded + " " + forwardFrame.contact);
		}
		
		moveDirection += Physics.gravity*Time.deltaTime;
		CharacterSmoothOrient(moveDirection);
		CharacterMove(moveDirection*Time.deltaTime);
		
		// Jumping from a slide needs 0.2 s since it started; after 0.5 s airborne the slide
		// becomes a fall without impulse.
		if(controller.isGrounded){
			if(enableJump && jump && Time.time-slideStartTime > timeBeforeJump){
				SetJumpState(moveDirection);
			} else if(SlideToRunTransition(transform.position)) {
				SetRunState();
			}
		} else if(timeInAir>timeInAirBeforeJump) {
			SetJumpState(moveDirection,false);
		}

	} 
	else if(state == State.Run)
	{
		// Grounded running rebuilds velocity from input each step; airborne only vertical speed is
		// kept. Climb force refills at 0.5 per second once Run has lasted one second, capped at
		// the max, e.g. from 0 to 1 takes 2 s of refill.
		if(controller.isGrounded){
			moveDirection = Vector3.zero;
			if(Time.time - runStartTime > timeBeforeForceRefill){
				SaveData.hero.climbForce += climbForceReloadSpeed*Time.deltaTime;
				if(SaveData.hero.climbForce>SaveData.hero.climbForceMax){
					SaveData.hero.climbForce = SaveData.hero.climbForceMax;
				}
			}
		}else{
			moveDirection = new Vector3(0,moveDirection.y,0);
		}
		
		Vector3 direction = GetDirectionFromCamera(vertical,horizontal);
		bool fightMode = IsFightMode();
		animator.SetBool("IsFightIdle",fightMode);

		// Outside combat the staff is put away after 5 s without a slash while standing still.
		if(!fightMode && selectedItem==ItemName.Bo && timeSinceLastSlash>5.0f  && !animator.GetBool("IsRunning"))
		{
			animator.SetInteger("GetBackItemNb",(int)ItemName.Bo);
			HideAllHeldItems();
			selectedItem = ItemName.None;
		} else {
			animator.SetInteger("GetBackItemNb",0);
		}
		
		// Running animation for any raw input or analog magnitude above 0.35.
		animator.SetBool("IsRunning",verticalRaw!=0.0f||horizontalRaw!=0.0f|| direction.magnitude>0.35f);
		SetRunSmokeRate(direction.magnitude);

		Vector3 correctedDirection = CorrectDirection(direction);
		moveDirection += runSpeed*correctedDirection;
		moveDirection += Physics.gravity*Time.deltaTime;

		// While aiming the body faces the camera's look direction instead of the move direction.
		if(animator.GetBool("IsAiming")){
			direction = new Vector3(mainCamera.transform.forward.x,0.0f,mainCamera.transform.forward.z);
		}

		CharacterSmoothOrient(direction);
		CharacterMove(moveDirection*Time.deltaTime);
		
		// Jumping needs 0.2 s in Run; with no transition the leftover velocity is cleared on the
		// ground.
		if(controller.isGrounded){
			if(enableJump && jump && Time.time-runStartTime > timeBeforeJump){
				SetJumpState(moveDirection);
			} else if(SlideTransition(transform.position)) {
				SetSlideState();
			} else {
				moveDirection = Vector3.zero;
			}
		} else if(timeInAir>timeInAirBeforeJump) {
			SetJumpState(moveDirection,false);
		}
	}
	else if(state == State.Jump)
	{
		Jump(vertical,horizontal);
	}
	else if(state == State.Eject)
	{
		Eject();
	}
	else if(state == State.Climb)
	{	
		Climb(verticalRaw,horizontalRaw,jump);
	}
	else if(state == State.Slash)
	{
		Slash();
	}
	else if(state == State.Stunned)
	{
		// Knockback coasts under gravity until grounded and falling, then stops.
		if(controller.isGrounded && moveDirection.y<=0.0f){
			moveDirection = Vector3.zero;
		}else{
			moveDirection += Physics.gravity*Time.deltaTime;
		}

		// Moves through controller.Move directly, so contact records and the air timer aren't
		// refreshed while stunned.
		controller.Move(moveDirection*Time.deltaTime);
		
		Quaternion initRot = new Quaternion();
		// Faces against the knockback, turning 40 % per step, while horizontal speed exceeds 0.01.
		Vector3 direction = -moveDirection;
		direction = new Vector3(direction.x,0.0f,direction.z);
		if(direction.magnitude>0.01f){
			initRot.SetLookRotation(direction);
			transform.rotation = Quaternion.Slerp(transform.rotation,initRot,0.4f);
		}

		// Recovery after 0.3 s, only while alive; at zero life the character stays stunned.
		if(Time.time > stunnedTime + stunnedDelay && SaveData.hero.life>0.0f){
			SetRunState();
		}
	}
	else if(state == State.Swim)
	{
		// Ripples follow the character on the surface, 0.005 above it.
		transform.Find("swimRipples").position = new Vector3(transform.position.x,swimRef.y+0.005f,transform.position.z);
		
		if(controller.isGrounded){
			moveDirection = Vector3.zero;
		} else {
			moveDirection = new Vector3(0.0f,moveDirection.y,0.0f);
		}
		
		// diff is the origin's height relative to 0.7 below the surface; more than 3 below that
		// point, vertical speed is cleared.
		float maxDepth = 3.0f;
		float diff = transform.position.y - (swimRef.y-0.7f);
		if(diff<-maxDepth){
			moveDirection = Vector3.zero;
		}
		
		// Buoyancy: gravity is scaled by 1+2·diff with diff clamped to -1..0, so it is full at 0.7
		// below the surface or higher, zero at 1.2 below, and reversed at 1.7 below or deeper.
		float hCoeff = 2.0f;
		diff = Mathf.Clamp(diff,-1.0f,0.0f);
		moveDirection += Physics.gravity*Time.deltaTime*(1.0f+hCoeff*diff);
		// 7 % damping per step; input then adds up to swimSpeed (3).
		moveDirection *= 0.93f;
		
		
		Vector3 direction = GetDirectionFromCamera(vertical,horizontal);
		SetSwimRipplesRate(direction.magnitude);
		
		moveDirection += swimSpeed*direction;

		CharacterSmoothOrient(direction);
		CharacterMove(moveDirection*Time.deltaTime);
		
		// Jumping out needs the origin higher than 1.3 below the surface (diff above -0.6).
		if(enableJump && jump&&diff>-0.6f){
				SetJumpState(moveDirection);
		} 
	}
}

/// <summary>
/// Among guards within 4 units not in Sleep, picks the one whose bearing best matches the stick
/// direction (or the facing without input) by largest cosine, not by distance; with none, aims 1.5
/// units ahead. Returns a world position.
/// </summary>
Vector3 FindAutoTarget(float vertical,float horizontal){
	Collider[] found = Physics.OverlapSphere(transform.position,4.0f);
	Collider target = null;
	Vector3 relativePos;
	Vector3 maxDist = Vector3.zero;
	Vector3 direction = GetDirectionFromCamera(vertical,horizontal);
	if(direction.magnitude > 0.0f){
		direction.Normalize();
	} else {
		direction = transform.forward;
	}

	foreach(Collider i in found){
		if(i.gameObject.tag == "Guard" && i.GetComponent<ia>().GetState() != ia.State.Sleep){
			relativePos = i.transform.position - transform.position;
			if(target == null){
				target = i;
				maxDist = target.transform.position - transform.position;
			} else if(Vector3.Dot(relativePos.normalized,direction) > Vector3.Dot(maxDist.normalized,direction)){
				target = i;
				maxDist = target.transform.position - transform.position;
			}
		}
	}

	if(target!=null){
		return target.transform.position;
	} else {
		return transform.position + direction*1.5f;
	}
}

/// <summary>
/// Combat is on when any guard found by Utils.GetGuard within 20 units is in a state other than
/// Normal, Sleep, Float or Wait.
/// </summary>
bool IsFightMode(){
	Collider[] found = Physics.OverlapSphere(transform.position,20.0f);
	GameObject iANode;
	foreach(Collider i in found){
		iANode = Utils.GetGuard(i.gameObject);
		if(iANode){
			ia.State sentryState = iANode.GetComponent<ia>().GetState();
			if(sentryState != ia.State.Normal && sentryState != ia.State.Sleep && 
			   sentryState != ia.State.Float && sentryState != ia.State.Wait){
				return true;
			}
		}
	}
	return false;
}

/// <summary>
/// Runs each frame the button is held. With the staff drawn it charges: after more than 1 s the
/// staff's particles emit and ActionUp can release a charged attack. Arrow, Stones and Graple aim
/// every frame; aiming holds only while standing in Run (or hanging idle for the grapple),
/// otherwise the item is put away and the crosshair hidden.
/// </summary>
void ActionYes(ItemName i){
	if(i==ItemName.Bo && selectedItem == ItemName.Bo){
		slashDownTime += Time.deltaTime;
		timeSinceLastSlash = 0.0f;
		if(slashDownTime > 1.0f){
			foreach(ParticleSystem ps in heldItem[(int)ItemName.Bo].GetComponentsInChildren<ParticleSystem>()){
				ps.enableEmission = true;
			}
		}
	} else if(i==ItemName.Arrow){
		Aim(ItemName.Arrow);
		if(state==State.Run && !animator.GetBool("IsRunning")){
			animator.SetBool("IsAiming",true);
			selectedItem = ItemName.Arrow;
			HideAllHeldItems();
			ShowHeldItem(ItemName.Arrow);
			showTarget = true;
		} else {
			animator.SetBool("IsAiming",false);
			HideHeldItem(ItemName.Arrow);
			selectedItem = ItemName.None;
			showTarget = false;
		}
	} else if(i==ItemName.Stones){
		Aim(ItemName.Stones);
		if(state==State.Run && !animator.GetBool("IsRunning")){
			animator.SetBool("IsAiming",true);
			selectedItem = ItemName.Stones;
			HideAllHeldItems();
			ShowHeldItem(ItemName.Stones);
			showTarget = true;
		} else {
			animator.SetBool("IsAiming",false);
			HideHeldItem(ItemName.Stones);
			selectedItem = ItemName.None;
			showTarget = false;
		}
	}else if(i==ItemName.Graple){
		Aim(ItemName.Graple);
		if(state==State.Run && !animator.GetBool("IsRunning") || 
		  (state==State.Climb && climbState==ClimbState.Wait)){
			selectedItem = ItemName.Graple;
			showTarget = true;
		} else {
			selectedItem = ItemName.None;
			showTarget = false;
		}
	}
}

/// <summary>
/// Runs each frame the button is up: stops the staff glow and cancels aiming for the item if it is
/// selected, clearing weapon2target so a later release can't fire.
/// </summary>
public void ActionNo(ItemName i){
	if(i==ItemName.Bo){
		foreach(ParticleSystem ps in heldItem[(int)ItemName.Bo].GetComponentsInChildren<ParticleSystem>()){
			ps.enableEmission = false;
		}
	}
	if(i==ItemName.Arrow && selectedItem==ItemName.Arrow){
		animator.SetBool("IsAiming",false);
		HideHeldItem(ItemName.Arrow);
		selectedItem = ItemName.None;
		showTarget = false;
		weapon2target = Vector3.zero;
	}
	if(i==ItemName.Stones && selectedItem==ItemName.Stones){
		animator.SetBool("IsAiming",false);
		HideHeldItem(ItemName.Stones);
		selectedItem = ItemName.None;
		showTarget = false;
		weapon2target = Vector3.zero;
	}
	if(i==ItemName.Graple && selectedItem==ItemName.Graple){
		selectedItem = ItemName.None;
		showTarget = false;
		weapon2target = Vector3.zero;
	}
}

/// <summary>
/// The two checks are sequential, so a press from Run first enters Slash and then may immediately
/// queue a follow-up if AttackNext is already open.
/// </summary>
private void ActionDown(ItemName i){
	if(i==ItemName.Bo){
		if(state==State.Run)
		{
			SetSlashState();
		}
		if(state==State.Slash && animator.GetFloat("AttackNext")>0.0f) {
			SetNextSlash();
		}
	} 
}

/// <summary>
/// Release actions: a charged attack if still in Run after holding the staff over 1 s; Arrow and
/// Stones fire along weapon2target from the aim point when standing in Run, arrows at 30 costing
/// one Bow ammo, stones at 20 for free; Graple climbs to Aim's hold when valid.
/// </summary>
private void ActionUp(ItemName i){
	if(i==ItemName.Bo){
		Debug.Log("actionUp & Bo");
		if(state==State.Run && slashDownTime>1.0f){
			SetMegaAttackState();
		} 
	}
	if(i==ItemName.Arrow){
		if(state==State.Run && !animator.GetBool("IsRunning") &&
	   	    SaveData.hero.items[(int)ItemName.Bow].ammo>0 && weapon2target != Vector3.zero){
			GameObject newArrowR = (GameObject)Instantiate(Resources.Load("Prefabs/Items/arrowRoot"),weapon,Quaternion.identity);
			newArrowR.transform.LookAt(weapon+weapon2target);
			Debug.Log("w2t " + weapon2target);
			newArrowR.GetComponent<Arrow>().v0 = weapon2target*30.0f;
			newArrowR.GetComponent<Arrow>().origin = gameObject;
			newArrowR.GetComponent<Arrow>().range = SaveData.hero.items[(int)ItemName.Bow].range;
			SaveData.hero.items[(int)ItemName.Bow].ammo--;
		}
	} 
	if(i==ItemName.Stones){
		if(state==State.Run && !animator.GetBool("IsRunning") && weapon2target != Vector3.zero){
			GameObject newArrowR = (GameObject)Instantiate(Resources.Load("Prefabs/Items/slingStoneRoot"),weapon,Quaternion.identity);
			newArrowR.transform.LookAt(weapon+weapon2target);
			newArrowR.GetComponent<Arrow>().v0 = weapon2target*20.0f;
			newArrowR.GetComponent<Arrow>().origin = gameObject;
			newArrowR.GetComponent<Arrow>().range = SaveData.hero.items[(int)ItemName.Sling].range;
		}
	}
	if(i==ItemName.Graple){
		if(state==State.Run && !animator.GetBool("IsRunning") || 
		  (state==State.Climb && climbState==ClimbState.Wait)){
			// Aim sets weaponDistance to -1 for blocked or unclimbable targets, so the > 0 test
			// rejects them.
			if(weapon2target != Vector3.zero && weaponDistance<SaveData.hero.items[(int)ItemName.Graple].range && weaponDistance > 0.0f){
				SetClimbingState(targetPoint,targetNormal);
				Debug.Log("Cool Climb " + targetPoint + " " + targetNormal);
			} else {
				Debug.Log("Bad Climb " + weaponDistance + " " + targetPoint + " " + targetNormal);
			}
		}
	}
}

/// <summary>
/// Casts from the camera through the crosshair, then from 1.25 above the origin toward that hit,
/// limited to the item's range. weaponDistance becomes the distance to the hit, -1 if something
/// else blocks the line of fire or the grapple target can't be climbed, or the full range if
/// nothing lies within range.
/// </summary>
private void Aim(ItemName item){
	Item[] items = SaveData.hero.items;
	// Screen y counts from the bottom here but GUI y from the top, so 1-0.45 here and 0.45 in
	// OnGUI name the same point; on a 1080-high screen both are 594 pixels from the bottom.
	Ray screenRay = Camera.main.ScreenPointToRay(new Vector3(Screen.width/2,Screen.height*(1.0f-targetHeightCoeff),0.0f));
	Vector3 offsetY = new Vector3(0.0f,1.25f,0.0f);
	weapon = transform.position+offsetY;
	
	if(Physics.Raycast(screenRay,out RaycastHit hit,1000.0f,~Utils.playerMask)){
		weapon2target = hit.point - weapon;
		weapon2target.Normalize();
		Vector3 target = hit.point;
		if(Physics.Raycast(weapon,weapon2target,out hit,items[(int)item].range,~Utils.playerMask)){
			Vector3 limitTarget = hit.point;
			weaponDistance = hit.distance;
			// A hit more than 0.05 from the camera's hit point lies between the weapon and the
			// target.
			if((target - limitTarget).magnitude > 0.05f){
				weaponDistance = -1.0f;
			} else if(item == ItemName.Graple){
				// The grapple probe starts at the hit lowered by the aim height and stepped out by
				// radius plus margin, looking back into the surface.
				Vector3 pos = hit.point-offsetY+hit.normal*(controller.radius+marginValue);
				if(!CheckFinalClimbPosition(pos,-hit.normal,out targetPoint,out targetNormal,false) ||
				    hit.collider.tag != "Climbable"){
					weaponDistance = -1.0f;
				}
			}
		} else {
			// Nothing within range: weaponDistance equals the range, which OnGUI draws red.
			weaponDistance = items[(int)item].range;
		}
	} else {
		// The camera ray hit nothing: aim at the point 1000 units along it.
		weapon2target = screenRay.origin + screenRay.direction*1000.0f - weapon;
		weapon2target.Normalize();
		weaponDistance = items[(int)item].range;
		
	}
}

// Update is called once per frame
void Update()
{

	// Per-frame input; movement runs in FixedUpdate. Nothing happens outside gameplay or during
	// cutscenes and dialogs, Fire4 toggles the in-game menu, and the rest needs the Play sub-state
	// and enableAct.
	if(GameManager.GetGameState() != GameManager.GameState.Game){
		return;
	}

	if(GameManager.GetInGameState()==GameManager.InGameState.Cutscene 
	     || GameManager.GetInGameState()==GameManager.InGameState.Dialog){
		return;
	}

	if(Input.GetButtonDown("Fire4")){
		if(GameManager.GetInGameState() == GameManager.InGameState.Play){
			GameManager.SetMenuInGameState();
		} else if(GameManager.GetInGameState() == GameManager.InGameState.Menu) {
			GameManager.SetPlayInGameState();
		}
	}

	if(GameManager.GetInGameState() != GameManager.InGameState.Play){
		return;
	}

	if(!enableAct){
		return;
	}

	// Zero life loads the title menu level; input handling still continues this frame.
	if(SaveData.hero.life<=0.0f){
		SaveData.hero.life = 0.0f;
		SaveLoadManager.Get().LoadLevel("titleMenu");
	}
	// The primary item's press, release and hold handlers run each frame; the secondary item is
	// handled only while the primary button is not held.
	if(Input.GetButtonDown("Fire1")){
		ActionDown(SaveData.inventory.primary);
	} 
	if(Input.GetButtonUp("Fire1")){
		ActionUp(SaveData.inventory.primary);
	} 
	if(Input.GetButton("Fire1")){
		ActionYes(SaveData.inventory.primary);
	} else {
		ActionNo(SaveData.inventory.primary);
		if(Input.GetButtonDown("Fire2")){
			ActionDown(SaveData.inventory.secondary);
		} 
		if(Input.GetButtonUp("Fire2")){
			ActionUp(SaveData.inventory.secondary);
		} 
		if(Input.GetButton("Fire2")){
			ActionYes(SaveData.inventory.secondary);
		} else {
			ActionNo(SaveData.inventory.secondary);
		}
	} 
	
	// Opens the save menu when OnTriggerStay has offered Save.
	if(controlManager.GetAction1Button() && SaveData.inventory.action!=Action.None){
		if(SaveData.inventory.action==Action.Save){
			Debug.Log("Run Save Menu");
			MenuManager.Get().RunSaveMenu();
		}
	}
}

/// <summary>
/// Physics-rate movement and camera. Cutscenes freeze everything; outside the game or the Play
/// sub-state Move still runs with no input so gravity and timers keep going. enableMove false gives
/// no input, enableHorizontalMove false passes only vertical input and never jumps; the camera
/// updates after the move.
/// </summary>
void FixedUpdate()
{
	// Fetched again if Start's tag lookup found no control manager.
	if(!controlManager){
		Debug.Log("Alaaarm pas de controlManager!");
		controlManager = ControlManager.Get();
	}

	if(GameManager.GetGameState()==GameManager.GameState.Game && GameManager.GetInGameState()==GameManager.InGameState.Cutscene)
	{
		return;
	} 
	
	if(GameManager.GetGameState()!=GameManager.GameState.Game)
	{
		Move(0.0f,0.0f,0.0f,0.0f,false);
		mainCamera.GetComponent<MouseCameraControl>().UpdateCamera();
		return;
	}
	
	if(GameManager.GetInGameState() != GameManager.InGameState.Play || controlManager==null)
	{
		Move(0.0f,0.0f,0.0f,0.0f,false);
		mainCamera.GetComponent<MouseCameraControl>().UpdateCamera();
		return;
	}
	
	if(enableMove && enableHorizontalMove)
	{
		
		Move(
		   	 controlManager.GetVertical(),
			 controlManager.GetHorizontal(),
			 controlManager.GetVerticalRaw(),
			 controlManager.GetHorizontalRaw(),
			 controlManager.GetJumpButton());
		
	}
	else if (enableMove)
	{
		
		Move(
		   	 controlManager.GetVertical(),
			 0.0f,
			 controlManager.GetVerticalRaw(),
			 0.0f,
			 false);
		
	}
	else
	{
		Move(0.0f,0.0f,0.0f,0.0f,false);
	}


	
	mainCamera.GetComponent<MouseCameraControl>().UpdateCamera();
}


/// <summary>
/// Called by the CharacterController during each Move, once per contact. The normal is replaced by
/// the face normal from a short ray (starting 0.1 out along the normal, 0.2 long) when it hits, and
/// a contact frame is stored for Jump, Eject and Slide to read. Normal y of 0.5 or more marks
/// ground, from -0.5 up to that marks wall.
/// </summary>
void OnControllerColliderHit(ControllerColliderHit hit)
{	
	contactHits.Add(hit);
	lastContactHit = hit;
	
	Frame frame;

	Vector3 normal = hit.normal;
	bool foundCenter = Physics.Raycast(hit.point+0.1f*hit.normal,-hit.normal,out RaycastHit centerHit,0.2f,~Utils.playerMask);
	if(foundCenter){
		normal = centerHit.normal;
	}
	Debug.DrawRay(centerHit.point,centerHit.normal,Color.white,1.0f,false);
	Debug.DrawRay(centerHit.point,centerHit.normal/2.0f,Color.red,1.0f,false);

	ComputeContactFrame(centerHit.point,normal,out frame);
	contactFrames.Add(frame);
	
	lastContactFrame = frame;
	nbContacts ++;

	if(centerHit.normal.y>=climbStartLimit){
		lastGroundCollider = centerHit.collider;
	} else if(centerHit.normal.y>=climbEndLimit) {
		lastWallCollider = centerHit.collider;
	}

	if(hit.gameObject.tag == "Guard"){
		Debug.Log("contact guard!");
	}

	// Touching a Goal object marks it reached.
	if(hit.gameObject.tag == "Goal") {
		hit.gameObject.GetComponent<Goal>().SetReached();
	}

	// Set on every contact, so the last contact of a move decides whether the character is on an
	// exit.
	isOnExit = hit.gameObject.tag == "Exit";

}

void OnTriggerEnter(Collider other){
	if(other.gameObject.tag == "Guard"){
		Debug.Log("contact guard!");
	}
}

/// <summary>
/// Save is offered only while running inside a SavePoint; any trigger contact in another state
/// clears it. Falling into water with the origin below the water object's position starts swimming,
/// and SetSwimState ignores repeats.
/// </summary>
private void OnTriggerStay(Collider other){
	if(state != State.Run) {
		SaveData.inventory.action = Action.None;
	} else if(other.tag == "SavePoint" && GameManager.GetGameState()==GameManager.GameState.Game){
		SaveData.inventory.action = Action.Save;
	}

	if(other.tag == "Water" && moveDirection.y<0.0f){
		if(transform.position.y<other.transform.position.y){
			SetSwimState(other.transform.position);
		}
	}
}

/// <summary>
/// Leaving a save point withdraws the save action.
/// </summary>
private void OnTriggerExit(Collider other){
	if(other.tag == "SavePoint" ){ 
		SaveData.inventory.action = Action.None;
	}
}

/// <summary>
/// Draws a 50-pixel crosshair centred 0.45 of the screen height from the top, where Aim casts its
/// ray; green only when weaponDistance lies strictly between 0 and the selected item's range, red
/// otherwise.
/// </summary>
void OnGUI(){
	int screenWidth = Screen.width;
	int screenHeight = Screen.height;
	if(showTarget){
		if(weaponDistance > 0.0f && weaponDistance < SaveData.hero.items[(int)selectedItem].range){
			GUI.DrawTexture(new Rect(screenWidth/2-25,targetHeightCoeff*screenHeight-25,50,50),targetImage);
		} else {
			GUI.DrawTexture(new Rect(screenWidth/2-25,targetHeightCoeff*screenHeight-25,50,50),redTargetImage);
		}
		
	}
}
}
