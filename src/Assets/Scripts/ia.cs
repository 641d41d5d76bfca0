/*
 * Runs an enemy character as a state machine. Start builds its weapons, picks a patrol path and
 * enters Normal. Each frame, Update first checks whether the player is visible, then runs the
 * branch for the current State. That branch moves the character through the NavMeshAgent or, when
 * the agent is disabled, through the CharacterController with gravity added by hand. Only the
 * Set...State methods assign state, and outside code reaches them through SetDamage,
 * SetWonderState, SetTrackState and water triggers. Sleep, Wait and Float all end in CheckReinit,
 * which can replace this object with a fresh copy at its starting pose.
 */
using UnityEngine;

public class ia : MonoBehaviour {

	//states du jeu
	public enum State {Normal, Shoot,Track,Wonder,Sleep, Fight, Attack, MegaAttack, Stunned, Wait, Float};
	/// <summary>
	/// Max is the count used to size the weapon arrays, so every value below it indexes them
	/// directly, and the None slot holds the fist.
	/// </summary>
	public enum WeaponType {None, Anchor, Cimetar, Max};

	//reglage des valeurs
	public float lifeMax=5;
	/// <summary>
	/// A negative value never decreases because only positive ammo is decremented after a
	/// successful shot, so it gives unlimited shots. Zero blocks both entering Shoot and firing.
	/// </summary>
	public int ammo=10;
	public float meleeDistance=3;
	public float visibilityDistance=30;
	/// <summary>
	/// Search radius for Path-tagged colliders when no path is assigned, and the upper bound on the
	/// distance that search accepts.
	/// </summary>
	private float normalPathMaxDistance=5;
	private float normalSpeed=1;
	private float trackSpeed=4;
	/// <summary>
	/// In Track, each arrival within 1 unit counts once; with 2, the first arrival retargets the
	/// player and the second switches to Wonder.
	/// </summary>
	private int trackMaxTimes=2;
	private float trackMaxDelay=20;
	private float stunnedVerticalSpeed=3;
	private float wonderMaxDelay=10;
	private int wonderMaxTimes=2;
	private float wonderRadius=10;
	/// <summary>
	/// After the last wander point, timeNotSeen is set to 10 - 3 = 7, so Wonder gives way to Normal
	/// after 3 more unseen seconds.
	/// </summary>
	private float wonderWaitDelay=3;
	/// <summary>
	/// Fight rolls an attack with chance deltaTime/0.5 per frame, so about two attacks per second
	/// on average.
	/// </summary>
	private float attackPeriod=0.5f;
	/// <summary>
	/// CheckReinit needs the player farther than 30 * 8 = 240 units with these defaults.
	/// </summary>
	private float reinitDistanceCoeff=8;
	/// <summary>
	/// Added to both ends of the shooting ray, so it runs 1.2 units above each root.
	/// </summary>
	private Vector3 playerShootOffset=new Vector3(0,1.2f,0);

	public WeaponType rangePref=WeaponType.Anchor;
	public WeaponType meleePref=WeaponType.Anchor;
	private WeaponType selectedWeapon;

	/// <summary>
	/// Counts frames where seen turns from false to true, not frames spent seen.
	/// </summary>
	private int nbTimesSeen;
	/// <summary>
	/// timeSeen grows only while seen and drops to 0 otherwise; timeNotSeen does the reverse.
	/// Neither changes in Sleep or Float.
	/// </summary>
	private float timeSeen;
	private float timeNotSeen;
	private bool seen;
	private bool lastSeen;
	
	//armes du pirate
	GameObject[] heldWeapon=new GameObject[(int)WeaponType.Max];
	GameObject[] hungWeapon=new GameObject[(int)WeaponType.Max];

	//etat
	State state;
	float life;
	int trackedTimes;
	/// <summary>
	/// Water position saved by SetFloatState; its y sets the float height in Update.
	/// </summary>
	Vector3 floatingRef;

	/// <summary>
	/// Velocity in units per second, used only while the agent is disabled; callers multiply it by
	/// deltaTime before ContactAwareMove.
	/// </summary>
	Vector3 moveDirection;
	/// <summary>
	/// Grounded flag from the previous Sleep frame, so the landing smoke spawns only on the first
	/// grounded frame.
	/// </summary>
	bool lastIsGrounded=false;
	Vector3 wonderPosition;
	/// <summary>
	/// Start pose recorded in Start and reused by CheckReinit for the replacement.
	/// </summary>
	Vector3 positionInit;
	Quaternion rotationInit; //sert pour recreer le meme perso a init

	//ia paths
	public GameObject path;
	/// <summary>
	/// GetComponentsInChildren includes the path object itself, so its own transform is waypoint 0.
	/// </summary>
	Transform[] transforms;
	int index;
	int size;

	//references
	GameObject player;
	CharacterController controller;
	Animator animator; 	
	NavMeshAgent navMeshAgent;
	Transform head;


	//caracteristiques du champ de vision
	float horizontalFov=0.7f;
	float verticalFov=0.7f;
	LineRenderer lineRenderer;

	/// <summary>
	/// Starts at -10 so the first real hit number is accepted.
	/// </summary>
	int lastHitNumber=-10;

	public bool Seen(){
		return(seen);
	}

	public int NbTimesSeen(){
		return(nbTimesSeen);
	}


	public void SetDamage (float d, Vector3 speed){
		// Hit -1 always passes the repeat check, and an empty origin never contains the effect
		// marker, so no effects spawn.
		SetDamage (d, speed, -1, string.Empty);
	}

	//damage envoye par un truc ! (marche pas pour le missile)
	public void SetDamage (float d, Vector3 speed, int hit, string origin){
		// Once life reaches zero all further damage is ignored; life is set only in Start.
		if(life<=0){
			return;
		}

		// One swing can touch several times with the same number but counts once. Hits numbered 3,
		// 3, 4 apply damage twice, while -1 always applies.
		if(hit!=lastHitNumber || hit==-1){
			lastHitNumber=hit;
			Debug.Log("damage speed " + speed);
			life -= d;
			// Both outcomes use speed as horizontal knockback; lethal damage goes to Sleep,
			// anything less goes to Stunned.
			if(life <= 0){
				SetSleepState(speed);
			} else {
				SetStunnedState(speed);			
			}

			// Hits whose origin contains this marker spawn smoke and a sound one unit above the
			// root.
			if(origin.Contains("boRoot")){
				Instantiate(Resources.Load("Prefabs/Effects/Particles/hitSmoke"), transform.position+Vector3.up, Quaternion.identity);
				Instantiate(Resources.Load("Prefabs/Utils/megaHitSound"), transform.position+Vector3.up, Quaternion.identity);


			}

		}
		
	}

	public State GetState(){
		return(state);
	}

	/// <summary>
	/// Resumes patrol toward transforms[index] at walking speed, and falls to Wait if the agent
	/// rejects the destination.
	/// </summary>
	void SetNormalState(){
		state=State.Normal;
		animator.SetBool("IsWalking",true);
		animator.SetBool("IsRunning",false);
		animator.SetBool("IsStunned",false);
		animator.SetBool("IsShooting",false);
		animator.SetBool("IsFalling",false);
		animator.SetInteger("AttackNumber",0);
		bool destinationSet=navMeshAgent.SetDestination(transforms[index].position);
		navMeshAgent.Resume();
		navMeshAgent.speed=normalSpeed;

		if(!destinationSet){
			SetWaitState();
		}

		Debug.Log ("Set Normal");
	}

	/// <summary>
	/// Stops the agent in place; IsShooting stays false until Update sees the ranged weapon in
	/// hand.
	/// </summary>
	void SetShootState(){
		state=State.Shoot;
		animator.SetBool("IsWalking",false);
		animator.SetBool("IsRunning",false);		
		animator.SetBool("IsStunned",false);
		animator.SetBool("IsShooting",false);
		animator.SetInteger("AttackNumber",0);
		lineRenderer.enabled=false;
		navMeshAgent.Stop();
	}

	/// <summary>
	/// Wander search around position at running speed. Resetting trackedTimes and timeNotSeen
	/// restarts both the point count and the give-up timer used in Update.
	/// </summary>
	public void SetWonderState(Vector3 position){
		if(state==State.Sleep || state==State.Float){
			return;
		}

		state=State.Wonder;
		animator.SetBool("IsWalking",false);
		animator.SetBool("IsRunning",true);
		animator.SetBool("IsStunned",false);
		animator.SetBool("IsShooting",false);
		animator.SetInteger("AttackNumber",0);
		lineRenderer.enabled=false;

		wonderPosition=position;
		trackedTimes=0;
		timeNotSeen=0;
		// Re-enabled here because Stunned, Sleep or Wait may have disabled it.
		navMeshAgent.enabled=true;
		navMeshAgent.speed=trackSpeed;
		if(trackedTimes<trackMaxTimes){
			navMeshAgent.SetDestination(wonderPosition);
		}
		Debug.Log ("Set Wonder");

	}

	/// <summary>
	/// Disables the agent, so only the Wait branch of Update runs until CheckReinit replaces the
	/// object.
	/// </summary>
	void SetWaitState(){
		state=State.Wait;
		animator.SetBool("IsWalking",false);
		animator.SetBool("IsRunning",false);
		animator.SetBool("IsStunned",false);
		animator.SetBool("IsShooting",false);
		animator.SetInteger("AttackNumber",0);
		lineRenderer.enabled=false;

		navMeshAgent.enabled=false;
	}

	/// <summary>
	/// Starts a chase toward the player's current position. It re-enables the agent because Stunned
	/// may have disabled it, and it drops to Wait if no destination can be set.
	/// </summary>
	public void SetTrackState(){
		if(state==State.Sleep || state==State.Float){
			return;
		}
		state=State.Track;
		animator.SetBool("IsStunned",false);
		animator.SetBool("IsRunning",true);
		animator.SetBool("IsWalking",false);
		animator.SetBool("IsShooting",false);
		animator.SetInteger("AttackNumber",0);
		trackedTimes=0;
		timeNotSeen=0;
		lineRenderer.enabled=false;
		Debug.Log ("Set Tracking State");
		navMeshAgent.enabled=true;
		navMeshAgent.speed=trackSpeed;
		bool destinationSet=navMeshAgent.SetDestination(player.transform.position);
		if (destinationSet){
			navMeshAgent.Resume();
		}else{
			SetWaitState();
		}
	}

	/// <summary>
	/// Stops movement; the Fight branch of Update then draws the melee weapon and rolls for
	/// attacks.
	/// </summary>
	public void SetFightState(){
		state=State.Fight;
		animator.SetBool("IsWalking",false);
		animator.SetBool("IsRunning",false);
		animator.SetBool("IsStunned",false);
		animator.SetBool("IsShooting",false);
		animator.SetInteger("AttackNumber",0);
		lineRenderer.enabled=false;
		navMeshAgent.Stop();

	}

	/// <summary>
	/// AttackNumber is incremented rather than set, so each attack gives the animator a new value.
	/// The held weapon's hitNumber also advances once per attack, which gives each swing a new
	/// number for the repeat check in SetDamage.
	/// </summary>
	public void SetAttackState(){
		state=State.Attack;
		animator.SetBool("IsWalking",false);
		animator.SetBool("IsRunning",false);
		animator.SetBool("IsStunned",false);
		animator.SetBool("IsShooting",false);
		animator.SetInteger("AttackNumber",animator.GetInteger("AttackNumber")+1);
		lineRenderer.enabled=false;

		Weapon wscript=heldWeapon[(int)selectedWeapon].GetComponent<Weapon>();
		if(wscript){
			wscript.hitNumber++;
		}
	}

	public void SetMegaAttackState(){
		state=State.MegaAttack;
	}

	/// <summary>
	/// A hit while already airborne off the agent keeps the current vertical speed instead of
	/// relaunching upward; otherwise the character pops up at stunnedVerticalSpeed. The agent is
	/// disabled so the controller can apply the knockback.
	/// </summary>
	public void SetStunnedState(Vector3 impactSpeed){
		state=State.Stunned;
		animator.SetBool("IsRunning",false);
		animator.SetBool("IsWalking",false);
		animator.SetBool("IsStunned",true);
		animator.SetBool("IsShooting",false);
		animator.SetInteger("AttackNumber",0);
		lineRenderer.enabled=false;

		float vs=stunnedVerticalSpeed;
		if(!controller.isGrounded && !navMeshAgent.enabled){
			vs=moveDirection.y;
		}
		moveDirection=new Vector3(impactSpeed.x,vs,impactSpeed.z);

		if(navMeshAgent.enabled){
			navMeshAgent.Stop();
			navMeshAgent.enabled=false;
		}
	}

	/// <summary>
	/// Unlike Stunned, this always relaunches upward. Clearing lastIsGrounded ensures the landing
	/// smoke check fires when it comes down.
	/// </summary>
	public void SetSleepState(Vector3 impactSpeed){
		state=State.Sleep;
		animator.SetBool("IsFalling",true);
		animator.SetBool("IsRunning",false);		
		animator.SetBool("IsStunned",false);
		animator.SetBool("IsShooting",false);
		animator.SetInteger("AttackNumber",0);
		lineRenderer.enabled=false;
		lastIsGrounded=false;
		moveDirection=new Vector3(impactSpeed.x,stunnedVerticalSpeed,impactSpeed.z);
		if(navMeshAgent.enabled){
			navMeshAgent.Stop();
		}
		navMeshAgent.enabled=false;
		Debug.Log ("dodooooo! " + moveDirection);

	}


	/// <summary>
	/// The guard makes repeated OnTriggerStay calls act once, so the splash spawns once at the
	/// water's height under the character.
	/// </summary>
	public void SetFloatState(Vector3 reference){
		if(state==State.Float){
			return;
		}
		state=State.Float;
		animator.SetBool("IsFalling",false);
		animator.SetBool("IsRunning",false);
		animator.SetBool("IsStunned",false);
		animator.SetBool("IsShooting",false);
		animator.SetBool("IsFloating",true);
		animator.SetInteger("AttackNumber",0);
		lineRenderer.enabled=false;
		floatingRef=reference;


		Vector3 pos=new Vector3(transform.position.x, reference.y, transform.position.z);
		Instantiate(Resources.Load("Prefabs/Effects/Particles/waterSplashDroplets"), pos, Quaternion.identity);
		
		if(navMeshAgent.enabled){
			navMeshAgent.Stop();
		}

		navMeshAgent.enabled=false;
		
		
		Debug.Log ("Set Floating");
	}


	/// <summary>
	/// Called every frame with the wanted weapon, it only requests a swap through animator
	/// integers. The swap completes when the animation drives the GetWeapon float. If another
	/// weapon is held, it is first put back (negative curve, which returns to the fist and None),
	/// and a later call then requests the new one. For example, Float asking for None while the
	/// Anchor is held sets GetBackWeaponNb to 1 and then stops asking once selectedWeapon becomes
	/// None.
	/// </summary>
	void GetWeapon(WeaponType w){
		if(selectedWeapon!=w && selectedWeapon!=WeaponType.None){
			animator.SetInteger("GetBackWeaponNb", (int)selectedWeapon);
		} else if(selectedWeapon!=w){
			animator.SetInteger ("GetWeaponNb", (int)w);
		}

		// A positive curve completes a pending draw; GetWeaponNb 0 means no draw was requested.
		if (animator.GetFloat ("GetWeapon") > 0 && animator.GetInteger ("GetWeaponNb") != 0) {
			selectedWeapon = (WeaponType)animator.GetInteger ("GetWeaponNb");
			Debug.Log("Weapon "+selectedWeapon+" "+animator.GetInteger ("GetWeaponNb"));
			if(heldWeapon[(int)selectedWeapon]){
				heldWeapon[(int)selectedWeapon].transform.localScale=Vector3.one;
				Weapon wscript=heldWeapon[(int)selectedWeapon].GetComponent<Weapon>();
				wscript.selected=true;

			}

			if(hungWeapon[(int)selectedWeapon]){
				hungWeapon[(int)selectedWeapon].transform.localScale=Vector3.zero;
			}

			// The fist is hidden while a real weapon is in hand.
			if(heldWeapon[(int)WeaponType.None]){
				heldWeapon[(int)WeaponType.None].transform.localScale=Vector3.zero;
				Weapon wscript=heldWeapon[(int)WeaponType.None].GetComponent<Weapon>();
				wscript.selected=false;
			}

			// Cleared so the same draw is not applied again on the next frame.
			animator.SetInteger ("GetWeaponNb", 0);

		} else if (animator.GetFloat ("GetWeapon") < 0) {
			if(heldWeapon[(int)selectedWeapon]){
				heldWeapon[(int)selectedWeapon].transform.localScale=Vector3.zero;
				Weapon wscript=heldWeapon[(int)selectedWeapon].GetComponent<Weapon>();
				wscript.selected=false;
			}

			if(hungWeapon[(int)selectedWeapon]){
				hungWeapon[(int)selectedWeapon].transform.localScale=Vector3.one;
			}
			
			if(heldWeapon[(int)WeaponType.None]){
				heldWeapon[(int)WeaponType.None].transform.localScale=Vector3.one;
				Weapon wscript=heldWeapon[(int)WeaponType.None].GetComponent<Weapon>();
				wscript.selected=true;
			}

			animator.SetInteger ("GetBackWeaponNb", 0);
			selectedWeapon=WeaponType.None;


		}
	}

	/// <summary>
	/// Fills only the Anchor and None slots. The hand anchor starts hidden at scale zero and the
	/// fist visible, matching selectedWeapon None; the other slots stay null, which the checks in
	/// GetWeapon skip.
	/// </summary>
	void InitWeapons(){
		selectedWeapon=WeaponType.None;
		Transform back=transform.Find ("pirate/Armature/root/spine1/spine2/spine3/backWeapon");
		hungWeapon[(int)WeaponType.Anchor]=Instantiate(Resources.Load ("Prefabs/Items/anchorRoot")) as GameObject;
		hungWeapon[(int)WeaponType.Anchor].transform.parent=back;
		hungWeapon[(int)WeaponType.Anchor].transform.localRotation=Quaternion.Euler(0,90,90);
		hungWeapon[(int)WeaponType.Anchor].transform.localPosition=Vector3.zero;

		//on enleve le collider auto qui sert a rien
		Destroy (hungWeapon[(int)WeaponType.Anchor].collider);


		//selected weapon
		Transform hand=transform.Find ("pirate/Armature/root/spine1/spine2/spine3/shoulder_r/upperArm_r/lowerArm_r/hand_r/handWeapon");
		heldWeapon[(int)WeaponType.Anchor]=Instantiate(Resources.Load ("Prefabs/Items/anchorRoot")) as GameObject;
		heldWeapon[(int)WeaponType.Anchor].transform.parent=hand;
		heldWeapon[(int)WeaponType.Anchor].transform.localPosition=new Vector3(0,0,0);
		heldWeapon[(int)WeaponType.Anchor].transform.localRotation=Quaternion.Euler(0,90,90);
		heldWeapon[(int)WeaponType.Anchor].transform.localScale=Vector3.zero;

		heldWeapon[(int)WeaponType.None]=Instantiate(Resources.Load ("Prefabs/Items/fistRoot")) as GameObject;
		heldWeapon[(int)WeaponType.None].transform.parent=hand;
		heldWeapon[(int)WeaponType.None].transform.localPosition=new Vector3(-0.25f,0,0);
		heldWeapon[(int)WeaponType.None].transform.localEulerAngles=Vector3.zero;
		heldWeapon[(int)WeaponType.None].transform.localScale=Vector3.one;


	}

	/// <summary>
	/// With no assigned path, takes the nearest Path-tagged collider within range. If its parent is
	/// also tagged Path, the parent becomes the path. For a parent P with children A, B, C, the
	/// waypoints are [P, A, B, C]; if B is nearest, index becomes 2 and the agent aims at C.
	/// </summary>
	void InitPaths(){
		index=0;

		navMeshAgent=(NavMeshAgent)GetComponent(typeof(NavMeshAgent));

		Debug.Log ("nav Mesh agent "+navMeshAgent);
		//on init les points de route si pas de path
		if(!path){
			Collider[] neighbours=Physics.OverlapSphere(transform.position,normalPathMaxDistance);
			GameObject nearestPath=null;
			float d=normalPathMaxDistance;
			Vector3 pos=transform.position;	
			foreach(Collider col in neighbours){
				if(col.tag=="Path"){
					Vector3 diff=col.transform.position-pos;
					float vDist=diff.magnitude;
					// Starting d at the search radius rejects anything at or beyond it.
					if(vDist<d){
						nearestPath=col.gameObject;
						d=vDist;
					}
				}
			}
			if(nearestPath){
				if(nearestPath.transform.parent!=null && nearestPath.transform.parent.tag=="Path"){
					path=nearestPath.transform.parent.gameObject;
				} else {
					path=nearestPath;
				}

				Transform[] ts= path.GetComponentsInChildren<Transform>();
				
				int count=0;
				foreach(Transform t in ts){
					if(t.gameObject==nearestPath.gameObject){
						index=count;
					}
					count++;
				}
				
			}
		}


		if(path){
			transforms=path.GetComponentsInChildren<Transform>();
			size=transforms.Length ;
			// Teleports onto the current waypoint. SetNormalState, which Start calls next,
			// retargets that same point, so the first arrival check in Update moves on to the next
			// one.
			transform.position=transforms[index].position;
			navMeshAgent.SetDestination(transforms[(index+1)%size].position);
		} else {
			//impossible normalement j'ai fait un path vide
			GameObject pathO=Instantiate(Resources.Load("Prefabs/Utils/path"), transform.position, transform.rotation) as GameObject;
			// Fallback path with a single waypoint at the spawn point; with size 1 the Normal
			// branch stands still and turns to face the waypoint's rotation.
			Transform t=pathO.transform;
			transforms=new Transform[1];
			transforms[0]=t;
			size=transforms.Length;
		}
	}

	// Use this for initialization
	void Start () {
		// Order matters here. The controller, animator, line renderer and waypoints must exist
		// before SetNormalState uses them, and InitPaths must run before it because it fills
		// transforms.
		positionInit=transform.position;
		rotationInit=transform.rotation;


		//references
		if(!player){
			player = GameObject.FindGameObjectWithTag("Player");
		}

		// Created at runtime with its own material, which CheckReinit destroys before destroying
		// the object.
		lineRenderer=gameObject.AddComponent<LineRenderer>();
		lineRenderer.material=new Material(Shader.Find("Particles/Alpha Blended"));	


		//references
		controller =GetComponent<CharacterController>();
		animator=GetComponentInChildren<Animator>();
		
		head=transform.Find ("pirate/Armature/root/spine1/spine2/spine3/neck/head");
		
		life=lifeMax;
		InitWeapons();
		InitPaths();
		SetNormalState();


	}

	/// <summary>
	/// True only when the first thing hit within the held weapon's range belongs to the player
	/// according to Utils.GetPlayer. Layer 2, Ignore Raycast, is excluded.
	/// </summary>
	bool IsPlayerShootable(){
		Vector3 player=this.player.transform.position+playerShootOffset;
		Vector3 own=transform.position+playerShootOffset;
		Vector3 diff = player-own;
		diff.Normalize();
		RaycastHit hit;
		float range=heldWeapon[(int)selectedWeapon].GetComponent<Weapon>().range;
		bool shoot=Physics.Raycast(own, diff, out hit, range, ~(1<<2));
		
		return(shoot && Utils.GetPlayer(hit.collider.gameObject));
	}

	/// <summary>
	/// Casts from just under the top of its own collider to the player's collider center, up to
	/// visibilityDistance.
	/// </summary>
	bool PlayerVisible(){
		RaycastHit hit;

		Vector3 own=collider.bounds.center+new Vector3(0, collider.bounds.extents.y-0.1f, 0);
		Vector3 other=player.transform.collider.bounds.center;
		Debug.DrawLine(own, other, Color.red);

		Vector3 ray=(other-own);

		bool shoot=false;
		int masq=1<<2 | 1<<11;
		if(Physics.Raycast(own,ray,out hit, visibilityDistance, ~(masq))){
			// Adding two units of forward pulls near targets toward the view axis. If the head's
			// right matches the body's, a target 2 right and 2 ahead gives a dot of 0.447 and
			// passes, where the raw ray's 0.707 would fail.
			Vector3 diff = ray+transform.forward*2;
			ray.Normalize();
			diff.Normalize();

			shoot= Mathf.Abs(Vector3.Dot(diff, head.right)) < horizontalFov && Mathf.Abs(Vector3.Dot(diff, head.up)) < verticalFov && Vector3.Dot(ray,transform.forward)>0 && Utils.GetPlayer(hit.collider.gameObject);
		}
		
		return(shoot);
	}

	/// <summary>
	/// Takes a per-frame displacement. If the capsule would hit something, only the horizontal part
	/// is dropped, so falling and rising still happen.
	/// </summary>
	void ContactAwareMove(Vector3 moveDirection){
		//pour faire glisser le perso sur les obstacles

		int masq=1<<2 | 1<<11;

		if(Physics.CapsuleCast (transform.position,transform.position+controller.height*Vector3.up, controller.radius, moveDirection, moveDirection.magnitude, ~masq)){
			moveDirection=new Vector3(0,moveDirection.y, 0);
		}

		controller.Move(moveDirection);


	}

	/// <summary>
	/// Turns 40% of the remaining angle per call on the horizontal plane, and ignores near-zero
	/// directions that have no defined heading.
	/// </summary>
	void SmoothOrient(Vector3 direction){
		Quaternion rot=new Quaternion();
		direction= new Vector3(direction.x, 0, direction.z);
		if(direction.magnitude>0.01){
			rot.SetLookRotation(direction);
			transform.rotation=Quaternion.Slerp(transform.rotation, rot, 0.4f);
		}
	}


	// Update is called once per frame
	void Update () {

		// The player is looked up again every frame until found; with no player, nothing else
		// runs.
		if(!player){
			player = GameObject.FindGameObjectWithTag("Player");
		}

		if(!player){
			return;
		}
	
		if(state!= State.Sleep && state!=State.Float){
			seen = PlayerVisible();

			if(seen){
				if(!lastSeen){
					nbTimesSeen++;
				}
				timeSeen+=Time.deltaTime;
				timeNotSeen=0;
			} else {
				timeSeen=0;
				timeNotSeen+=Time.deltaTime;
			}
			lastSeen=seen;
		}


		//normal
		if(state==State.Normal){

			// Waypoints wrap with modulo; with size 4, index 3 goes to 0, the path object itself.
			if(!navMeshAgent.pathPending && navMeshAgent.remainingDistance<0.2){
				if(size>1){
					Debug.Log (this.name + " nextMove");
					index=(index+1)%size;
					navMeshAgent.SetDestination(transforms[index].position);

				} else {
					navMeshAgent.Stop();
					transform.rotation=Quaternion.Slerp(transform.rotation, transforms[index].rotation, Time.deltaTime/0.2f);
					animator.SetBool("IsWalking",false);
				}
			}

			//si le joeur est vu
			if(seen && timeSeen < 1){
				
				Color c=Color.Lerp(Color.green, Color.red, timeSeen);
				
				
				Vector3 own=collider.bounds.center+new Vector3(0, collider.bounds.extents.y-0.1f, 0);
				Vector3 other=player.transform.collider.bounds.center;
				
				lineRenderer.enabled=true;
				lineRenderer.SetVertexCount(2);
				lineRenderer.SetColors(c,c);
				lineRenderer.SetWidth(0.1f,0.1f);
				
				lineRenderer.SetPosition(0, own);
				lineRenderer.SetPosition(1, other);
				
			} else {
				lineRenderer.enabled=false;
			}
			
			
			//je le suis
			if(timeSeen > 1){
				SetTrackState();
			}
		//tracking
		} else if(state==State.Track){
			// The checks below run in order, and a later transition overrides an earlier one in
			// the same frame. If the player is both shootable and within melee range, Fight
			// replaces Shoot.
			if (!navMeshAgent.pathPending && navMeshAgent.remainingDistance < 1) {
				trackedTimes++;
				if(trackedTimes<trackMaxTimes){
					navMeshAgent.SetDestination(player.transform.position);
				} else {
					SetWonderState(transform.position);
				}
			}

			if(seen){
				navMeshAgent.SetDestination(player.transform.position);
			}

			if(timeNotSeen>trackMaxDelay){
				SetWonderState(transform.position);
			}

			if(seen && IsPlayerShootable() && ammo!=0){
				SetShootState();
			}

			// remainingDistance is the path length to the current destination, while Fight leaves
			// on straight-line distance.
			if(seen && navMeshAgent.remainingDistance < meleeDistance){
				SetFightState();
			}
	
		//shooting
		} else if(state==State.Shoot){

			GetWeapon (rangePref);

			// Nothing else happens until the draw animation puts the ranged weapon in hand.
			if(selectedWeapon==rangePref){

			
				animator.SetBool("IsShooting",true);

				if(seen){
					transform.LookAt(new Vector3(player.transform.position.x, transform.position.y, player.transform.position.z));
				} else {
					SetTrackState ();
				}
				
				//shoot
				if(seen && IsPlayerShootable() && ammo!=0){
					// Shoot returns whether a shot was fired, and only a fired shot uses up ammo.
					bool shot = heldWeapon[(int)selectedWeapon].GetComponent<Weapon>().Shoot(player.transform.position+Vector3.up*1.2f);
					if(ammo>0 && shot){
						ammo--;
					}
				} else {
					SetTrackState ();
				}
			}
		} else if(state==State.Wonder){
			// With wonderMaxTimes 2, the first arrival picks a random point within ±10 on x and z.
			// The second stops the agent and fast-forwards timeNotSeen.
			if(trackedTimes<wonderMaxTimes && !navMeshAgent.pathPending && navMeshAgent.remainingDistance < 1){
				trackedTimes++;
				float rx = Random.Range(-wonderRadius, wonderRadius);
				float rz = Random.Range(-wonderRadius, wonderRadius);
				if(trackedTimes<wonderMaxTimes){
					navMeshAgent.SetDestination(wonderPosition+new Vector3(rx, 0,rz));
				} else {
					navMeshAgent.Stop();
					animator.SetBool("IsRunning",false);
					timeNotSeen=wonderMaxDelay-wonderWaitDelay;//on attend wonderWaitDelay secondes		
				}
			}

			if(seen){
				SetTrackState();
			} else if (timeNotSeen>wonderMaxDelay){
				SetNormalState();
			}

		} else if(state==State.Fight){

			GetWeapon(meleePref);
		
			
			// The agent is still stopped, so leaving melee range requires SetTrackState to start
			// moving again.
			if(Vector3.Distance(player.transform.position, transform.position)>meleeDistance){
				SetTrackState();
			}

			SmoothOrient(player.transform.position-transform.position);


			// Attacks are rolled only after the melee weapon is drawn; at 60 fps the chance is
			// about 0.033 per frame.
			if(selectedWeapon==meleePref && Random.Range(0f,1f) < Time.deltaTime/ attackPeriod){
				SetAttackState();
			}
		} else if(state==State.Attack){
			GetWeapon (meleePref);
			SmoothOrient(player.transform.position-transform.position);
			// Returns to Fight when the animation's AttackEnd float turns positive or the weapon
			// changes.
			if(selectedWeapon!=meleePref || animator.GetFloat("AttackEnd") >0){
				SetFightState();
			}
		} else if(state==State.Stunned){
			// Zeroing velocity on landing stops gravity from building up against the ground.
			if(controller.isGrounded && moveDirection.y <=0){
				moveDirection=Vector3.zero;
			} else {
				moveDirection+=Physics.gravity*Time.deltaTime;
			}

			ContactAwareMove(moveDirection*Time.deltaTime);
			SmoothOrient(-moveDirection);
			// The agent stays disabled in Fight until SetTrackState re-enables it.
			if(controller.isGrounded){
				SetFightState();
			}
		} else if(state==State.Sleep){
			// On the first grounded frame after a fall faster than 0.5 units per second, spawns
			// landing smoke. The controller is then shrunk to zero size.
			if(controller.isGrounded && moveDirection.y < 0){
				if(!lastIsGrounded && moveDirection.y < -0.5f){
					Instantiate(Resources.Load ("Prefabs/Effects/Particles/jumpSmoke"), transform.position, Quaternion.identity);
				}

				moveDirection=Vector3.zero;
				controller.radius=0;
				controller.height=0;
				controller.center=Vector3.zero;
			} else {
				moveDirection+=Physics.gravity*Time.deltaTime;
			}

			// Stored after the landing check, so the next frame compares against this one.
			lastIsGrounded=controller.isGrounded;
			SmoothOrient(-moveDirection);
			ContactAwareMove(moveDirection*Time.deltaTime);

			//reinit de l'ia
			CheckReinit();

		} else if(state==State.Wait){
			if(controller.isGrounded && moveDirection.y < 0){
				moveDirection=Vector3.zero;
			} else {
				moveDirection+=Physics.gravity*Time.deltaTime;
			}
			CheckReinit();
		} else if(state==State.Float){
			GetWeapon (WeaponType.None);
			// The offset from 0.2 above the water is clamped to [-1, 0] and scales gravity by 1 +
			// 2 * ratio. At or above that line gravity is full, 0.5 below it is zero, and 1 or
			// more below it is reversed. Damping by 0.93 each frame settles the bobbing.
			float ratioHigh=transform.position.y-(floatingRef.y+0.2f);
			float coeffBuoyancy=2;
			ratioHigh=Mathf.Clamp(ratioHigh, -1, 0);
			moveDirection+=Physics.gravity*Time.deltaTime*(1+coeffBuoyancy*ratioHigh);
			moveDirection *= 0.93f;
			ContactAwareMove(moveDirection*Time.deltaTime);
			CheckReinit();
		}
	
	}

	/// <summary>
	/// Replaces the character only when the player is far away and both the current and starting
	/// positions are behind the camera plane, so neither the removal nor the respawn is in view.
	/// </summary>
	void CheckReinit(){
		//reinit de l'ia
		if(Vector3.Distance(transform.position,player.transform.position) > visibilityDistance*reinitDistanceCoeff && 
			Vector3.Dot(Camera.main.transform.forward, transform.position-Camera.main.transform.position) < 0 && 
			Vector3.Dot(Camera.main.transform.forward, positionInit-Camera.main.transform.position) < 0
		){
			Instantiate(Resources.Load ("Prefabs/Characters/Pirate/pirateRoot"), positionInit, rotationInit);
			Destroy(lineRenderer.sharedMaterial);
			Destroy(gameObject);
		}
	}

	void OnGUI() {
		if(Camera.main==null){
			return;
		}

		bool visible = Vector3.Dot(Camera.main.transform.forward, transform.position-Camera.main.transform.position) > 0;
		string txt=string.Empty;
		if(state==State.Normal){
			txt+=transforms[index].position.ToString();
		}

		
		if(state==State.Sleep && visible){
			// The extra z count cycles 0, 1, 2 with each second of game time, showing Z, Zz, Zzz.
			int n=(int)Time.time%3;
			string buf="Z";
			for(int i=0;i<n;i++){
				buf+="z";
			}
			
			// Screen y is flipped because screen points start at the bottom and GUI rectangles at
			// the top.
			Vector2 pos = Camera.main.WorldToScreenPoint(transform.position+new Vector3(0,1,0));
			Utils.OutlinedLabel(new Rect(pos.x, Screen.height-pos.y, 30,30), buf);
		}
	}

	void OnTriggerStay(Collider other) {
		if(other.tag=="Water"){
			// Floats only once the root is more than half the controller's height below the water
			// object's position.
			if(transform.position.y<other.transform.position.y-(controller.height/2)){
				SetFloatState(other.transform.position);
			}
		}
	}
}
