/*
 * Runs a Unity character that can be the player or a NavMesh-driven partner or enemy, handling
 * weapons, health, death and the camera. Load runs once from Start. It finds named child objects,
 * builds the recoil and tremor splines, instantiates the weapons from prefabs and fills pools of
 * missiles, grenades and bullets. After that, UpdateExtended calls a fixed sequence of steps that
 * share fields such as weaponState, WeaponPosition, the recoil splines and the dead flag.
 * UpdateWeaponStates is a state machine: its state chooses both the clip to play and when shots
 * are taken from the pools. The static MainCharacterList lets each AI character pick the nearest
 * living opponent.
 */
using System.Collections.Generic;  
using UnityEngine;  
using RALNEVAN.Basics;  
using RALNEVAN.Generic;  
using RALNEVAN.Characters.FirstPerson; 

namespace RALNEVAN.OneClickWeaponCreator {
/// <summary>
/// Extends GenericMainCharacter and uses its members AIEnabled, AIType and UpdateExtended, which
/// are not declared here; AIEnabled decides whether the character reads player input or is driven
/// by UpdateAI.
/// </summary>
public class MainCharacter : GenericMainCharacter {
	
	/// <summary>
	/// UpdateAI sets this to null at the start of each search and then assigns the transform of the
	/// nearest living opponent, so it stays null when no candidate is active.
	/// </summary>
	[HideInInspector] public Transform actualAITarget = null;
	/// <summary>
	/// Clip names are built as prefix plus weapon family plus suffix, for example "Weapon_" +
	/// "Rifle" + "Guard" gives "Weapon_RifleGuard". UpdateWeaponStates plays "Weapon_All" in place
	/// of that name while the weapon is lowered, the camera is tilted, or the component was just
	/// enabled.
	/// </summary>
	private const string MAIN_CHARACTER_WEAPONS_ANIMATION_PREFIX = "Weapon_";
	private const string MAIN_CHARACTER_WEAPONS_ANIMATION_ALL = "Weapon_All";
	private const string GUARD_ANIMATION_SUFIX = "Guard"; //RifleGuard
	private const string SHOOT_ANIMATION_SUFIX = "Shoot"; //RifleShoot
	
	/// <summary>
	/// The rifle states also serve the basic gun, shotgun and grenade launcher; the noWeapon type
	/// maps to leaveWeapon in GoToActualGuardState. Each value has its own case in
	/// UpdateWeaponStates.
	/// </summary>
	enum WeaponState {leaveWeapon, takeWeapon, rifle_guard, RifleShoot, machinegun_guard, machinegun_shoot, bazooka_guard, bazooka_shoot}
	
	public bool enableGyroscopeToMoveCamera = false;
	public bool automaticForwardMovement = false;
	public bool automaticShootOnEnemies = false;
	public bool autoReloadSceneOnDead = false;
	public bool cursorEnabledInEditorMode = false;
	public bool enableManualJoystickToMoveCamera = true;
	public bool enableManualJoystickToMoveCharacter = true;
	
	/// <summary>
	/// Set on a weapon change by HandleWeaponSelection and TryToChangeWeapon. While it is true,
	/// UpdateWeaponStates blocks firing and each guard state moves to leaveWeapon. LeaveWeapon
	/// clears it once the weapon is fully lowered and the camera is back at rest.
	/// </summary>
	private bool haveToGoToGuardState = false;
	
	enum cAIMode {quiet,scared,attacking}
	/// <summary>
	/// Starts at quiet, the enum's first value. UpdateAI sets attacking when the target comes
	/// within AIDistanceToDetectUs and scared when life drops to AILifeToBecomeScared or below. It
	/// returns to quiet only on death or when no target is found, not when the target moves back
	/// out of range.
	/// </summary>
	cAIMode AIMode;
	
	UnityEngine.AI.NavMeshAgent AIAgent;
	/// <summary>
	/// Worked example with the defaults of 13, 9, 6 and 5: a target 10 units away switches the mode
	/// to attacking and the agent runs at 4 because 10 &gt;= 9. At 7 units it walks, because 7 -
	/// 0.5 = 6.5 &gt;= 5. At 5.2 units, 4.7 &lt; 5, so the agent stops. Shots are only forced below
	/// 6 units.
	/// </summary>
	public float AIDistanceToDetectUs = 13.0f;
	public float AIDistanceToRun = 9.0f;
	public float AIDistanceToShootUs = 6.0f;
	public float AIStoppingDistance = 5.0f;
	public float AIBaseOffset = 1.0f;
	public float AIWalkingSpeed = 2.0f;
	public float AIRunningSpeed = 4.0f;
	public float AIRotationSpeed = 2.0f;
	public float AIDispersionHandicap = 1.0f;
	public float AILifeToBecomeScared = 25.0f;
	/// <summary>
	/// Compared in UpdateAI against the angle between the character's forward and the vector from
	/// the target to the character. Vector3.Angle returns 0 to 180, so in practice the test passes
	/// above 150, which means the target lies within 30 degrees of straight ahead.
	/// </summary>
	Vector2 targetAngles = new Vector2(150,190);
		
	public bool useNewAimSystem = false;
	bool AIM_ALLOWED = true;
	/// <summary>
	/// Toggled by releasing the Aim button, at most once every 0.5 seconds through timeBetweenAims.
	/// When true, HandleWeaponAim narrows the field of view and HandleMainMeshMovement uses the
	/// weapon's aimRotation.
	/// </summary>
	private bool aimEnabled = false;
	private float timeBetweenAims = 0.0f;
	/// <summary>
	/// Set to 0.5 on a manual weapon change; until it counts down, HandleMainMeshMovement leaves
	/// MainMesh at its base rotation.
	/// </summary>
	private float timeBeforeChangeAim = 0.0f;
	
	private GameObject misilsContainer = null;
	private const string RIFLE_NAME = "Rifle";
	private const string MACHINEGUN_NAME = "Machinegun";
	private const string BAZOOKA_NAME = "Bazooka";
	/// <summary>
	/// Together with actionSufix this forms the clip name. In first person it also decides which
	/// weapon base object EnableOrDisableRenderers shows.
	/// </summary>
	private string actualAnimationName = RIFLE_NAME;
	private string actionSufix = GUARD_ANIMATION_SUFIX;
		
	/// <summary>
	/// Set by OnEnable. The next unforced UpdateWeaponStates call plays "Weapon_All" once and then
	/// clears the flag.
	/// </summary>
	private bool justEnabled = false;
	/// <summary>
	/// Set by ForceShoot and by the AI when a target is in the firing cone. UpdateWeaponStates
	/// reads it and resets it at its start, so each request lasts for a single call.
	/// </summary>
	private bool forceShootThisFrame = false;

	private GameObject FirstPersonCamera = null;
	private Transform PlayerContainer = null;
	private Transform PlayerAim = null;
	private GameObject MainMesh = null;
	public enum cMainSpineRotationType {X,Y,Z};
	/// <summary>
	/// The axis that CheckSpineIK uses for the camera pitch and the spineFix offsets; it only takes
	/// effect when MainSpine is assigned and a third-person character exists.
	/// </summary>
	public cMainSpineRotationType MainSpineRotationType = cMainSpineRotationType.Z;
	public Transform MainSpine = null; 
	public float spineFixForForward = 0.0f;
	public float spineFixForRunning = 0.0f;
	public float spineFixForLateral = 0.0f;
	Vector3 MainSpineRotation = Vector3.zero;
	Quaternion MainSpineOriginalRotation;
	private GameObject CharacterRigidBody = null;

	/// <summary>
	/// Looks up the collider on every access, so it needs Load to have found the
	/// "CharacterRigidBody" child first.
	/// </summary>
	public Collider CharacterRigidBodyCollider {get{return CharacterRigidBody.GetComponent<Collider>();}}
	
	Vector3 PlayerContainerBasePosition;
	Vector3 PlayerAimOriginalLocalPosition;

	private Vector3 basePosition = Vector3.zero;
	private Quaternion baseRotation = Quaternion.identity;
	
	/// <summary>
	/// Applied on every update, whatever the platform: when the flag is true the cursor is shown
	/// and free, otherwise it is hidden and locked.
	/// </summary>
	void HandleCursor() {
		if (cursorEnabledInEditorMode == true) {
			if (Cursor.visible == false) {Cursor.visible = true;}
			Cursor.lockState = CursorLockMode.None;
		}else{
			if (Cursor.visible == true) {Cursor.visible = false;}
			Cursor.lockState = CursorLockMode.Locked;
		}
	}
	
	/// <summary>
	/// Starts at 1.0, is reset to 1.0 by RepositionatePlayerDisabledThisFrame and is lowered by
	/// deltaTime in UpdateTimers. ReposionatePlayerToBase does nothing while it is &gt;= 0, so
	/// repositioning stays blocked for about one second after start and after each reset.
	/// </summary>
	float repositionatePlayerDisabledThisFrameCounter = 1.0f;
	public void RepositionatePlayerDisabledThisFrame() {
		repositionatePlayerDisabledThisFrameCounter = 1.0f;
	}

	void OnEnable() {
		justEnabled = true;
	}

	/// <summary>
	/// The log line is written even when the call is blocked. The position and rotation it restores
	/// are the ones Load captured before anything else ran.
	/// </summary>
	public void ReposionatePlayerToBase(string zone) {
		Debug.Log("ReposionatePlayerToBase in "+zone);
		if (repositionatePlayerDisabledThisFrameCounter >= 0.0f) {
			return; 
		}
		this.transform.position = basePosition;
		this.transform.rotation = baseRotation;
		BasicFunctions.ShowBasicMessage("REPOSIONATED!",2.0f);	
	}

	/// <summary>
	/// Each character creates its own root "_MISILS" object, and CreatePhyMisils parents its pool
	/// under it, so Load must call this first.
	/// </summary>
	void CreateContainers() {misilsContainer = new GameObject("_MISILS");}

	float timerBetweenReceivedAttacks = 0.0f;
	bool deadState = false;
	float lastTimeShootCounter = 0.0f;

	/// <summary>
	/// timerBetweenReceivedAttacks is clamped to zero before the decrement, so it rests just below
	/// zero, which still passes the &lt;= 0 test in ReceiveAttack. The other counters are not
	/// clamped and keep falling. lastTimeShootCounter is reset to 2.0 by each shot.
	/// </summary>
	public void UpdateTimers() {
		if (timerBetweenReceivedAttacks <= 0.0f) {timerBetweenReceivedAttacks = 0.0f;}
		timerBetweenReceivedAttacks -= Time.deltaTime;
		repositionatePlayerDisabledThisFrameCounter -= Time.deltaTime;
		lastTimeShootCounter -= Time.deltaTime;
	}
	
	public GameObject GetCharacterRigidBodyObject() { return CharacterRigidBody; }
	
	/// <summary>
	/// These predicates index weaponList with selectedWeapon, so they need a non-empty list and a
	/// valid index; otherwise List throws ArgumentOutOfRangeException.
	/// </summary>
	bool GetBasicGunSelected() {return weaponList[selectedWeapon].weaponType == GenericWeapon.WeaponType.basicGun;}
	bool GetShotGunSelected() {return weaponList[selectedWeapon].weaponType == GenericWeapon.WeaponType.shotgun;}
	bool GetGrenadeLauncherSelected() {return weaponList[selectedWeapon].weaponType == GenericWeapon.WeaponType.grenadeLauncher;}
	bool GetNoWeaponSelected() {return weaponList[selectedWeapon].weaponType == GenericWeapon.WeaponType.noWeapon;}
	bool GetBazookaSelected() {return weaponList[selectedWeapon].weaponType == GenericWeapon.WeaponType.bazooka;}
	bool GetRifleSelected() {return weaponList[selectedWeapon].weaponType == GenericWeapon.WeaponType.rifle;}
	bool GetMachineGunSelected() {return weaponList[selectedWeapon].weaponType == GenericWeapon.WeaponType.machinegun;}

	public Texture mainTexture;
	public Texture secondaryTexture;

	/// <summary>
	/// MainMesh is hidden while dead or when the selected type is noWeapon. With a third-person
	/// model, the weapon bases follow the selected type, and the rifle base also serves the grenade
	/// launcher. In first person they follow actualAnimationName, and the rifle base is split three
	/// ways between rifle, basic gun and shotgun. Only the selected weapon instance stays active.
	/// The hands texture switches to secondaryTexture for the basic gun, and the hands are hidden
	/// while the machinegun base is shown.
	/// </summary>
	void EnableOrDisableRenderers() {
		MainMesh.gameObject.SetActive(GetDeadState() == false && GetActualWeaponIsAWeapon());

		if (ThirdPersonCharacter) {
			WeaponBase_Rifle.gameObject.SetActive((GetRifleSelected() || GetGrenadeLauncherSelected()) );
			WeaponBase_MachineGun.gameObject.SetActive(GetMachineGunSelected());
			WeaponBase_Bazooka.gameObject.SetActive(GetBazookaSelected());
			WeaponBase_BasicGun.gameObject.SetActive(GetBasicGunSelected());
			WeaponBase_ShotGun.gameObject.SetActive(GetShotGunSelected());
		}else{
			WeaponBase_Rifle.gameObject.SetActive(actualAnimationName == RIFLE_NAME && GetBasicGunSelected()==false && GetShotGunSelected()==false);
			WeaponBase_MachineGun.gameObject.SetActive(actualAnimationName == MACHINEGUN_NAME);
			WeaponBase_Bazooka.gameObject.SetActive(actualAnimationName == BAZOOKA_NAME);
			WeaponBase_BasicGun.gameObject.SetActive(actualAnimationName == RIFLE_NAME && GetBasicGunSelected());
			WeaponBase_ShotGun.gameObject.SetActive(actualAnimationName == RIFLE_NAME && GetShotGunSelected());
		}
		
		for (int weaponNumber=0; weaponNumber < weaponList.Count; ++weaponNumber) 
			weaponList[weaponNumber].gameObject.SetActive(selectedWeapon == weaponNumber);
		
		Bullet.gameObject.SetActive(actualAnimationName == RIFLE_NAME && GetBasicGunSelected()==false && GetShotGunSelected()==false && ThirdPersonCharacter==null);
		FlashOne.gameObject.SetActive(GetBasicGunSelected()==false && GetShotGunSelected()==false);
		
		if (GetBasicGunSelected() == false) {
			MeshToTexturize.GetComponent<Renderer>().material.mainTexture = mainTexture;
		}else{
			MeshToTexturize.GetComponent<Renderer>().material.mainTexture = secondaryTexture;
		}
		MeshToTexturize.GetComponent<Renderer>().enabled = WeaponBase_MachineGun.gameObject.activeSelf == false;
	}

	#region Basic Public Functions
	
	/// <summary>
	/// First person only: WeaponPosition, whose y is animated by TakeWeapon and LeaveWeapon, plus
	/// the recoil spline point; the spline's middle point at z -0.16 pulls the mesh back during a
	/// kick.
	/// </summary>
	void UpdateMainMeshLocalPosition() {
		if (ThirdPersonCameraEnabled == false) {
			MainMesh.transform.localPosition = WeaponPosition + splineForRecoilPosition.GetActualPoint();
		}
	}
	
	public float weaponLightIntensityMultiplier = 1.0f;
	private float baseWeapongLightIntensity = 1.0f;
	public bool weapongLightShadowsEnabled = false;
	private Light WeapongLight;

	/// <summary>
	/// Recursively switches off shadow casting on this transform and every child renderer. Nothing
	/// is changed when a third-person model exists, which is why Load calls LoadThirdPersonCamera
	/// before this.
	/// </summary>
	private void DisableAllShadows(Transform src)  {
		if (ThirdPersonCharacter) {
			return;
		}

		if (src.GetComponent<Renderer>())
			src.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off ;

		//child
		foreach (Transform child in src)  {
			Transform newChild = src.Find(child.name);
			if (newChild != null)
				DisableAllShadows(child);
		}
	}

	/// <summary>
	/// Kept between 0 and 100 by ReceiveAttack and AddLife; SetLife stores the value without
	/// clamping.
	/// </summary>
	private float life = 100.0f;

	public float GetLife() {return life;}
	
	public void SetLife(float l) {life = l;}
	
	public void AddLife(float l) {
		BasicFunctions.ShowBasicMessage("LIFE RESTORED!",2.0f);
		life += l; 
		if (life >= 100.0f) {life = 100.0f;}
	}

	private float animationSpeed = 1.0f;

	public float AnimationSpeed {
		get{ return animationSpeed; }
		set{ animationSpeed = value; }
	}

	private int cullingProtectionCounter = 4;

		
	public List<AudioClip> HitReceivedSoundList = new List<AudioClip>();
	
	RALNEVAN.Generic.GenericSplineFunction cameraTremorSpline = null;
	float cameraYOffset = 0.0f;
	float cameraRotation = 0.0f;
	
	/// <summary>
	/// Scales the tremor spline, whose points reach -1 on y and z, so the player container shakes
	/// by at most 0.1 units.
	/// </summary>
	private float tremorMultiplier = 0.1f;

	private Vector3 cameraBasePosition = Vector3.zero;
	/// <summary>
	/// Randomised to +1 or -1 on each death to choose which way the camera rolls.
	/// </summary>
	private int cameraRotationSign = 1;

	/// <summary>
	/// Builds three splines and calls ForceEnd on each. The tremor is replayed through Restart in
	/// GenerateNewTremor. Both recoil splines are replayed on rifle shots, and the rifle states
	/// wait for their EndState before firing again. The rotation spline's points are all zero, so
	/// it only affects that wait, not the pose.
	/// </summary>
	void CreateCameraAndOthersSpline() {
		cameraTremorSpline = new RALNEVAN.Generic.GenericSplineFunction();
		cameraTremorSpline.AddPoint(new Vector3(0,0,0),false);
		cameraTremorSpline.AddPoint(new Vector3(0,-1.0f,-1.0f),false);
		cameraTremorSpline.AddPoint(new Vector3(0,-0.5f,1.0f),false);
		cameraTremorSpline.AddPoint(new Vector3(0,0,0),true);	
		cameraTremorSpline.ForceEnd();
		
		splineForRecoilPosition = new RALNEVAN.Generic.GenericSplineFunction();
		splineForRecoilPosition.AddPoint(new Vector3(0,0,0),false);
		splineForRecoilPosition.AddPoint(new Vector3(0,0,-0.16f),false);
		splineForRecoilPosition.AddPoint(new Vector3(0,0,0),true);
		splineForRecoilPosition.ForceEnd();
		
		splineForRecoilRotation = new RALNEVAN.Generic.GenericSplineFunction();
		splineForRecoilRotation.AddPoint(new Vector3(0,0,0),false);
		splineForRecoilRotation.AddPoint(new Vector3(0,0,0),false);
		splineForRecoilRotation.AddPoint(new Vector3(0,0,0),true);
		splineForRecoilRotation.ForceEnd();
	}
	
	void GenerateNewTremor() {
		cameraTremorSpline.Restart();
	}
	
	/// <summary>
	/// Dead characters ignore hits, and at most one hit lands per 0.5-second window; hits inside
	/// the window are dropped, not added up. Example: two 30-point hits 0.3 s apart take life from
	/// 100 to 70, not 40. Only the player gets the tremor and the HUD strike. The receivingShoot
	/// flag starts the third-person hit clip.
	/// </summary>
	public void ReceiveAttack(float damage,string zone) {
		if (GetDeadState() == true) {return;}
		if (timerBetweenReceivedAttacks <= 0.0f) {
			// Random.Range with ints excludes the max. An empty HitReceivedSoundList plays no sound.
			int n = UnityEngine.Random.Range(0,HitReceivedSoundList.Count);
			if (n < HitReceivedSoundList.Count)
				RALNEVAN.Basics.BasicFunctions.PlaySound(FirstPersonCamera.GetComponent<AudioSource>(),HitReceivedSoundList[n],1.0f);	
			if (AIEnabled == false) {GenerateNewTremor();}
			receivingShoot = true;
			if (AIEnabled == false) {
				if (MainHUD.Singleton) {MainHUD.Singleton.NewStrike();}
			}
			timerBetweenReceivedAttacks = 0.5f;
			life -= damage;
			// Reaching zero sets the dead state once; GoToDeadState ignores later calls until
			// Resurrect.
			if (life <= 0) {
				life = 0;
				GoToDeadState("ReceiveAttack in "+zone);
			}
		}
	}

	/// <summary>
	/// Does nothing unless dead. UpdateDead then brings the camera back up, because deadState is
	/// false again.
	/// </summary>
	public void Resurrect(string zone) {
		if (deadState == true) {
			Debug.Log("Resurrect in "+zone);
			life = 100.0f;
			deadState = false;
			if (AIAgent) {AIAgent.enabled = true;}
		}
	}
	
	public AudioClip sound_weDead;
	
	
	/// <summary>
	/// Runs only on the alive-to-dead transition. Random.Range(0,100) returns 0 to 99, so the &lt;
	/// 50 test picks either roll direction with a 50% chance. Setting leaveWeapon lowers the
	/// weapon; because the camera is tilted while dead, LeaveWeapon never moves on to takeWeapon.
	/// </summary>
	public void GoToDeadState(string zone) {
		if (deadState == false) {
			switch(AIType) {
				case GenericMainCharacter.cAIType.noAI:
					Debug.Log("WeAreDead in "+zone+" in position "+this.transform.position);
					break;
				case GenericMainCharacter.cAIType.partner:
					Debug.Log("Partner died "+zone+" in position "+this.transform.position);
					break;
				case GenericMainCharacter.cAIType.enemy:
					Debug.Log("Enemy died "+zone+" in position "+this.transform.position);
					break;
			}
			RALNEVAN.Basics.BasicFunctions.PlaySound(FirstPersonCamera.GetComponent<AudioSource>(),sound_weDead,0.4f);	
			cameraRotationSign = 1;
			if (UnityEngine.Random.Range(0,100) < 50) {cameraRotationSign = -1;}
			deadState = true;
			weaponState = WeaponState.leaveWeapon;
		}
	}
	
	public bool GetDeadState() {return deadState;}
	
		
	
	/// <summary>
	/// Always true with a third-person model. In first person it is true only when the death offset
	/// and roll are exactly zero, which the clamps in UpdateDead make reachable. It gates firing,
	/// raising the weapon and the aim pose.
	/// </summary>
	bool GetCameraInZeroPosition() {
		if (ThirdPersonCameraEnabled) {
			return true;
		}
		return (cameraYOffset == 0) && (cameraRotation == 0);
	}
	
	/// <summary>
	/// Dying lowers the camera at 4 units per second to -1.61, which takes about 0.4 s, and rolls
	/// it at 160 degrees per second to 80 degrees, which takes 0.5 s. Being alive runs both back to
	/// zero at the same rates.
	/// </summary>
	void UpdateDead() {
		if (deadState == true) {
			cameraYOffset -= 4*Time.deltaTime;
			if (cameraYOffset <= -1.61f) {cameraYOffset = -1.61f;}
			
			cameraRotation += 160 * Time.deltaTime;
			if (cameraRotation >= 80) {cameraRotation = 80;}
		}else{
			cameraYOffset += 4*Time.deltaTime;
			if (cameraYOffset >= 0) {cameraYOffset = 0;}
			
			cameraRotation -= 160 * Time.deltaTime;
			if (cameraRotation <= 0) {cameraRotation = 0;}
		}
	}
	
	/// <summary>
	/// The camera's local transform is only rewritten while dead or still returning, so the
	/// controller's own camera control is left alone once the camera is back at rest. The movement
	/// controller, the CharacterController and the rigid body object follow the dead flag. The
	/// recoil splines advance in proportion to the weapon's RecoilSpeed times 4000 times deltaTime.
	/// </summary>
	void UpdateCameraAndOthers() {
		cameraTremorSpline.UpdateUntilEnd(10000.0f*Time.deltaTime);
		
		if (ThirdPersonCameraEnabled == false) {
			PlayerContainer.transform.localPosition = PlayerContainerBasePosition+(tremorMultiplier*cameraTremorSpline.GetActualPoint());
		}
		
		if (GetDeadState() == true || GetCameraInZeroPosition() == false) {
			FirstPersonCamera.transform.localPosition = cameraBasePosition+new Vector3(0,cameraYOffset,0);
			FirstPersonCamera.transform.localRotation = Quaternion.identity;
			FirstPersonCamera.transform.Rotate(new Vector3(0,0,cameraRotationSign*cameraRotation),Space.Self);
		}
		
		if (actualRALNEVANFirstPersonController) {
			actualRALNEVANFirstPersonController.enabled = deadState==false;
		}
		if (actualCharacterController) {
			actualCharacterController.enabled = deadState==false;
		}
		if (CharacterRigidBody) {
			CharacterRigidBody.gameObject.SetActive(deadState==false);
		}


		splineForRecoilPosition.UpdateUntilEnd(GetActualWeaponRecoilSpeed()*4000*Time.deltaTime);
		splineForRecoilRotation.UpdateUntilEnd(GetActualWeaponRecoilSpeed()*4000*Time.deltaTime);
	}

	public override bool GetHaveRecenltyShooteed() {
		// True for two seconds after any bullet, grenade or missile shot, since each sets
		// lastTimeShootCounter to 2.0.
		return lastTimeShootCounter > 0.0f;
	}

	/// <summary>
	/// Taken from MainMesh, or from this object when MainMesh has no Animation; when both lack one,
	/// the playing checks return false and clip playback is skipped.
	/// </summary>
	private Animation meshAnimation;

	bool GetMeshAnimationPlaying() {
		if (meshAnimation) {
			return meshAnimation.isPlaying;
		}
		return false;
	}

	bool GetMeshAnimationPlaying(string animationName) {
		if (meshAnimation) {
			return meshAnimation.IsPlaying(animationName);
		}
		return false;
	}

	void UpdateDebug() {
	}
	
		
	public List<GenericWeapon> weaponPrefabList = new List<GenericWeapon>();
	/// <summary>
	/// Filled by CreateWeapons in the same order as weaponPrefabList, so selectedWeapon indexes
	/// both lists alike.
	/// </summary>
	[HideInInspector] public List<GenericWeapon> weaponList = new List<GenericWeapon>();
	WeaponState weaponState = WeaponState.takeWeapon;
	/// <summary>
	/// The lowered height relative to the weapon's base y: LeaveWeapon and HideWeapon stop 4 units
	/// below the base.
	/// </summary>
	float weaponOffsetPositionY = -4.0f;

	float counterShootingBazooka;
	float timerBetweenWeaponChange;
	float weaponBasePositionY;
	Vector3 WeaponPosition;
	float counterBetweenShoots;
	float counterBeforeShotingMisil;
	RALNEVAN.Generic.GenericSplineFunction splineForRecoilPosition;
	RALNEVAN.Generic.GenericSplineFunction splineForRecoilRotation;
	
	RALNEVAN.Characters.FirstPerson.RALNEVANFirstPersonController actualRALNEVANFirstPersonController;
	CharacterController actualCharacterController;

	/// <summary>
	/// Looks up children by name, and each named child must exist, because .gameObject and
	/// GetComponent are called on the result. The base positions are recorded here, before any
	/// update moves them, and later code offsets from them. The weapon light's starting intensity
	/// is kept for the multiplier in UpdateLights.
	/// </summary>
	void FindSomeImportantObjects(){
		actualRALNEVANFirstPersonController = GetComponent<RALNEVAN.Characters.FirstPerson.RALNEVANFirstPersonController>();
		actualCharacterController = GetComponent<CharacterController>();
		
		FirstPersonCamera = RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(this.transform,"FirstPersonCamera").gameObject;
		PlayerContainer = RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(this.transform,"PlayerContainer");
		PlayerAim = RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(this.transform,"PlayerAim");
		MainMesh = RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(this.transform,"MainMesh").gameObject;
		PlayerContainerBasePosition = PlayerContainer.transform.localPosition;
		cameraBasePosition = FirstPersonCamera.transform.localPosition;
		PlayerAimOriginalLocalPosition = PlayerAim.localPosition;
		weaponBasePositionY = MainMesh.transform.localPosition.y;
		WeaponPosition = new Vector3(0,weaponBasePositionY,0);

		CharacterRigidBody = RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(this.transform,"CharacterRigidBody").gameObject;
		WeaponBase_Bazooka = RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(this.transform,"WeaponBase_Bazooka").gameObject;
		WeaponBase_MachineGun = RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(this.transform,"WeaponBase_MachineGun").gameObject;
		WeaponBase_Rifle = RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(this.transform,"WeaponBase_Rifle").gameObject;
		WeaponBase_BasicGun = RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(this.transform,"WeaponBase_BasicGun").gameObject;
		WeaponBase_ShotGun = RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(this.transform,"WeaponBase_ShotGun").gameObject;
		Bullet = RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(this.transform,"Bullet").gameObject;
		FlashOne = RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(this.transform,"Box001").gameObject;
		MeshToTexturize = RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(this.transform,"HandsOK").gameObject;

		WeapongLight = RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(this.transform,"WeapongLight").GetComponent<Light>();
		baseWeapongLightIntensity = WeapongLight.intensity;

		spotlight = RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(this.transform,"Spotlight").GetComponent<Light>();

		TestIfPostProcessAreAsignedToCamera();

		meshAnimation = MainMesh.GetComponent<Animation>();
		if (meshAnimation == null) { 
			meshAnimation = GetComponent<Animation>();
		}
	}
	

	Quaternion mainMeshBaseRotation = Quaternion.identity;
	Vector3 mainMeshActualRotation = Vector3.zero;
	Vector3 mainMeshTargetRotation = Vector3.zero;
	/// <summary>
	/// Stores MainMesh's starting local rotation; HandleMainMeshMovement resets to it each pass
	/// before adding sway or the aim pose.
	/// </summary>
	void LoadMainMeshMovementHandle() {
		mainMeshBaseRotation = MainMesh.transform.localRotation;
		mainMeshActualRotation = mainMeshTargetRotation;
	}
	

	/// <summary>
	/// Copies this component's settings into the movement controller on every update, so changes in
	/// the inspector take effect at runtime; the gyroscope is enabled whatever
	/// enableGyroscopeToMoveCamera says.
	/// </summary>
	void UpdateInputVariables() {
		Input.gyro.enabled = true;
		actualRALNEVANFirstPersonController.enableManualJoystickToMoveCamera = enableManualJoystickToMoveCamera;
		actualRALNEVANFirstPersonController.enableGyroscopeToMoveCamera = enableGyroscopeToMoveCamera;
		actualRALNEVANFirstPersonController.enableManualJoystickToMoveCharacter = enableManualJoystickToMoveCharacter;
		actualRALNEVANFirstPersonController.AIEnabled = AIEnabled;
		actualRALNEVANFirstPersonController.automaticForwardMovement = automaticForwardMovement;
		actualRALNEVANFirstPersonController.automaticShootOnEnemies = automaticShootOnEnemies;
	}

	/// <summary>
	/// Sets fixed sway targets from the joystick's sign. HandleMainMeshMovement reads the keyboard
	/// axes right after this, so a nonzero axis there overwrites these values.
	/// </summary>
	void CatchNewJoystickActions() {
		if (RALNEVAN.SpecialInput.RALNEVANNewJoystick.Singleton) {
			if (RALNEVAN.SpecialInput.RALNEVANNewJoystick.Singleton.JoystickInput.x < 0.0f) {mainMeshTargetRotation.y = -5.0f;}
			if (RALNEVAN.SpecialInput.RALNEVANNewJoystick.Singleton.JoystickInput.x > 0.0f) {mainMeshTargetRotation.y = 5.0f;}
			if (RALNEVAN.SpecialInput.RALNEVANNewJoystick.Singleton.JoystickInput.y > 0.0f) {mainMeshTargetRotation.x = 1.0f;}
			if (RALNEVAN.SpecialInput.RALNEVANNewJoystick.Singleton.JoystickInput.y < 0.0f) {mainMeshTargetRotation.x = -1.0f;}	
		}
	}

	/// <summary>
	/// The sway target decays toward zero and the actual sway follows it, both with a Lerp factor
	/// of 9*deltaTime. At 60 fps that is 0.15, so a target of 5 becomes 4.25 on the next update.
	/// Sway and recoil apply only after the aim-change delay and with the camera at rest. Aiming
	/// replaces the base rotation with the weapon's aimRotation.
	/// </summary>
	void HandleMainMeshMovement() {
		if (AIEnabled == false) {
			if (enableManualJoystickToMoveCharacter) {
				CatchNewJoystickActions();
				if (RALNEVAN.SpecialInput.RALNEVANCrossPlatformInputManager.GetAxis("Horizontal")<0.0f) {mainMeshTargetRotation.y = -5.0f;}
				if (RALNEVAN.SpecialInput.RALNEVANCrossPlatformInputManager.GetAxis("Horizontal")>0.0f) {mainMeshTargetRotation.y = 5.0f;}
				if (RALNEVAN.SpecialInput.RALNEVANCrossPlatformInputManager.GetAxis("Vertical")<0.0f) {mainMeshTargetRotation.x = 1.0f;}
				if (RALNEVAN.SpecialInput.RALNEVANCrossPlatformInputManager.GetAxis("Vertical")>0.0f) {mainMeshTargetRotation.x = -1.0f;}	
			}
		}
		mainMeshTargetRotation = Vector3.Lerp(mainMeshTargetRotation,Vector3.zero,9.0f*Time.deltaTime);
		mainMeshActualRotation = Vector3.Lerp(mainMeshActualRotation,mainMeshTargetRotation,9.0f*Time.deltaTime);
		
		MainMesh.transform.localRotation = mainMeshBaseRotation;

		if (timeBeforeChangeAim <= 0.0f && GetCameraInZeroPosition()) {
			if (AimEnabled) {
				MainMesh.transform.localRotation = Quaternion.Euler(GetActualWeaponAimRotation());
			}else{
				MainMesh.transform.Rotate(mainMeshActualRotation+splineForRecoilRotation.GetActualPoint());
			}
			actualRALNEVANFirstPersonController.m_UseFovKick = false;
		}

		timeBeforeChangeAim -= Time.deltaTime;
	}
	
	
	/// <summary>
	/// Player only. Releasing ChangeWeapon steps the index with wraparound, so with three weapons
	/// index 2 goes to 0. It also sets haveToGoToGuardState, so the state machine lowers the
	/// current weapon before raising the new one.
	/// </summary>
	void HandleWeaponSelection() {
		if (AIEnabled == false) {
			if (RALNEVAN.SpecialInput.RALNEVANCrossPlatformInputManager.GetButtonUp("ChangeWeapon") && timerBetweenWeaponChange <= 0.0f ) {
				timeBeforeChangeAim = 0.5f;
				selectedWeapon++;
				if (selectedWeapon > weaponList.Count-1) {
					selectedWeapon = 0;
				}
				haveToGoToGuardState = true;
				BasicFunctions.ShowBasicMessage(GetSelectedWeaponName()+" SELECTED!",2.0f);
			}
		}
		

		timerBetweenWeaponChange -= Time.deltaTime;
		if (timerBetweenWeaponChange <= 0.0f) {timerBetweenWeaponChange = 0.0f;}
		
	}


	public bool AimEnabled {
		get {
				return aimEnabled;
		}
	}

	/// <summary>
	/// True when LoadThirdPersonCamera found a "ThirdPersonCharacter" child; this switches off
	/// several first-person behaviours.
	/// </summary>
	public bool ThirdPersonCameraEnabled {
		get {
			return ThirdPersonCharacter != null;
		}
	}

	Vector3 GetActualWeaponAimOffset() {return weaponList[selectedWeapon].aimOffset;}
	Vector3 GetActualWeaponAimRotation() {return weaponList[selectedWeapon].aimRotation;}
	
	/// <summary>
	/// The toggle stores the negation of aimEnabled only when AIM_ALLOWED is set. The field of view
	/// moves at 200 degrees per second toward the weapon's aimFOV while aiming, or back to
	/// defaultFov otherwise. For example, going from 40 to an aimFOV of 25 takes 15/200 = 0.075 s.
	/// Death pulls the view back out even if aimEnabled is still set.
	/// </summary>
	void HandleWeaponAim() {
		bool aimSelected = false;

		if (RALNEVAN.SpecialInput.RALNEVANCrossPlatformInputManager.GetButtonUp("Aim")) {
			aimSelected = true;
		}
		
		if (aimSelected == true && timeBetweenAims <= 0.0f) {
			aimEnabled = aimEnabled == false && AIM_ALLOWED;
			timeBetweenAims = 0.5f;
		}

		timeBetweenAims -= Time.deltaTime;
		
		if (AIM_ALLOWED == false) {
			return;
		}

		Camera myCamera = FirstPersonCamera.GetComponent<Camera>();
		if (aimEnabled && GetDeadState() == false) {
			Vector3 weaponAimOffset = GetActualWeaponAimOffset();
			PlayerAim.localPosition = PlayerAimOriginalLocalPosition+weaponAimOffset;
			myCamera.fieldOfView -= aimSpeed*Time.deltaTime;
			if (myCamera.fieldOfView <= GetSelectedWeaponFov()) {
				myCamera.fieldOfView = GetSelectedWeaponFov();
			}
			
			EnableDepthOfFieldScatterIfItsPossible(true);
		}else{
			
			PlayerAim.localPosition = PlayerAimOriginalLocalPosition;
			myCamera.fieldOfView += aimSpeed*Time.deltaTime;
			if (myCamera.fieldOfView >= defaultFov) {
				myCamera.fieldOfView = defaultFov;
			}
			EnableDepthOfFieldScatterIfItsPossible(false);
		}
	
	
	}

	public float defaultFov = 40.0f;
	float aimSpeed = 200.0f;
	
	#endregion
	
	#region PostProsecessFix En UA bug
	MonoBehaviour depthOfFieldScatter;
	
	void TestIfPostProcessAreAsignedToCamera() {
		// Looks the effect up by component type name and casts it to MonoBehaviour. The search is
		// retried on every update while nothing is found, and toggling does nothing while it is
		// absent.
		if (depthOfFieldScatter == null)		{depthOfFieldScatter = (FirstPersonCamera.GetComponent("DepthOfField") as MonoBehaviour);}
	}
	
	void EnableDepthOfFieldScatterIfItsPossible(bool e) {
		if (depthOfFieldScatter != null) {depthOfFieldScatter.enabled = e;}
	}
	#endregion

	private float lightShowingCounter = 0.0f;
	private float notGroundedCounter = 0.0f;
	/// <summary>
	/// A character grounded again after more than 2 seconds in the air counts as a fatal fall in
	/// UpdateProtections.
	/// </summary>
	private float timeNotGroundedBeforeDie = 2.0f;

	void ShowLight(float time) {
		lightShowingCounter = time;
	}

	/// <summary>
	/// The light is moved under the current weapon's launch zone on every update, so it follows
	/// weapon switches. It is lit only while lightShowingCounter is positive: bullets and grenades
	/// set 0.05 s and missiles set 0.25 s.
	/// </summary>
	void UpdateLights() {
		WeapongLight.transform.parent = GetActualWeaponLaunchZone();
		WeapongLight.transform.localPosition = Vector3.zero;

		if (weapongLightShadowsEnabled) {
			WeapongLight.shadows = LightShadows.Hard;
		}else{
			WeapongLight.shadows = LightShadows.None;
		}
		
		WeapongLight.intensity = weaponLightIntensityMultiplier*baseWeapongLightIntensity;

		WeapongLight.enabled = lightShowingCounter > 0.0f;
		lightShowingCounter -= Time.deltaTime;
		if (lightShowingCounter <= 0.0f) {
			lightShowingCounter = 0.0f;
		}
	}

	/// <summary>
	/// Turns the spotlight on for night scenes when a scene configuration exists; otherwise it
	/// keeps its serialized state.
	/// </summary>
	void LoadProtections() {
		if (GenericSceneConfiguration.Singleton) {
			SetSpotLightState(GenericSceneConfiguration.Singleton.NightScene);
		}
	}

	/// <summary>
	/// Makes a player character the Singleton and resets the controller's stored rotations.
	/// </summary>
	public void ChangeCharacter() {
		if (AIEnabled == false) {
			Singleton = this;
		}
		actualRALNEVANFirstPersonController.RestartRotations();
	}

	bool GetFalling() {
		return notGroundedCounter > timeNotGroundedBeforeDie;
	}

	/// <summary>
	/// A player character re-assigns Singleton on every update, so with several player characters
	/// the last one updated holds it. Landing after more than 2 s airborne applies 100000 damage,
	/// which is enough to kill. Example: after 2.5 s in the air, the next grounded update kills the
	/// character.
	/// </summary>
	void UpdateProtections() {
		if (AIEnabled == false) {
			Singleton = this;
		}
		if (GetDeadState() == false) {
			if (actualRALNEVANFirstPersonController.IsGrounded) {
				if (GetFalling()) {
					ReceiveAttack(100000.0f,"UpdateProtections");
				}
				notGroundedCounter = 0.0f;
			}else{
				notGroundedCounter += Time.deltaTime;
			}
		}
	}
	
	void PlayWeaponShootSound() {
		weaponList[selectedWeapon].NewShoot(this);
	}

	/// <summary>
	/// Maps the weapon type to its guard state: the basic gun, shotgun, rifle and grenade launcher
	/// share rifle_guard, and noWeapon goes to leaveWeapon.
	/// </summary>
	void GoToActualGuardState() {
		switch(weaponList[selectedWeapon].weaponType) {
			case GenericWeapon.WeaponType.basicGun:   weaponState = WeaponState.rifle_guard;	break;
			case GenericWeapon.WeaponType.shotgun:    weaponState = WeaponState.rifle_guard; 	break;
			case GenericWeapon.WeaponType.rifle:      weaponState = WeaponState.rifle_guard;	break;
			case GenericWeapon.WeaponType.grenadeLauncher:   weaponState = WeaponState.rifle_guard;	break;
			case GenericWeapon.WeaponType.noWeapon:   weaponState = WeaponState.leaveWeapon;	break;
			case GenericWeapon.WeaponType.machinegun: weaponState = WeaponState.machinegun_guard; 	break;
			case GenericWeapon.WeaponType.bazooka:    weaponState = WeaponState.bazooka_guard; 	break;
		}
	}

	/// <summary>
	/// Chooses the clip family by weapon type, with noWeapon sharing the Rifle family, and resets
	/// the suffix to Guard.
	/// </summary>
	void GoToActualGuardAnimation() {
		switch(weaponList[selectedWeapon].weaponType) {
			case GenericWeapon.WeaponType.basicGun: 
			case GenericWeapon.WeaponType.shotgun:
			case GenericWeapon.WeaponType.rifle:
			case GenericWeapon.WeaponType.grenadeLauncher:
			case GenericWeapon.WeaponType.noWeapon:   actualAnimationName = RIFLE_NAME;       break;
			case GenericWeapon.WeaponType.machinegun: actualAnimationName = MACHINEGUN_NAME;   break;
			case GenericWeapon.WeaponType.bazooka:    actualAnimationName = BAZOOKA_NAME;     break;
		}
		actionSufix = GUARD_ANIMATION_SUFIX;
	}
	
	/// <summary>
	/// Raises WeaponPosition.y at 9 units per second from the lowered height to the base: from 4
	/// units down that is about 0.44 s. An empty weapon skips the raise and jumps to its guard
	/// state, and each guard state moves straight on to leaveWeapon when ammo is needed.
	/// </summary>
	void TakeWeapon() {
		EnableOrDisableRenderers();
		GoToActualGuardAnimation();
		if (GetWeNeedAmmo()) {
			GoToActualGuardState();
		}else{
			WeaponPosition.y += 9*Time.deltaTime;
			if (WeaponPosition.y >= weaponBasePositionY) {
				WeaponPosition.y = weaponBasePositionY;
				GoToActualGuardState();
			}
		}
	}

	/// <summary>
	/// With a third-person model the raise and lowering finish in a single update, because 9999
	/// units per second covers the 4-unit drop at once.
	/// </summary>
	float GetHideLeaveWeaponSpeed() {
		if (ThirdPersonCameraEnabled) {
			return 9999.0f;
		}
		return 9.0f;
	}

	/// <summary>
	/// After reaching the lowered height it waits until the camera is at rest, which never happens
	/// while dead. It then clears the pending weapon change, picks the new weapon's clip family and
	/// starts takeWeapon.
	/// </summary>
	void LeaveWeapon() {
		WeaponPosition.y -= GetHideLeaveWeaponSpeed()*Time.deltaTime;
		if (WeaponPosition.y <= weaponBasePositionY+weaponOffsetPositionY) {
			WeaponPosition.y = weaponBasePositionY+weaponOffsetPositionY;
			if (GetCameraInZeroPosition()) {
				haveToGoToGuardState = false; 
				GoToActualGuardAnimation();
				weaponState = WeaponState.takeWeapon;
			}
		}
	}
	
	void HideWeapon() {
		WeaponPosition.y -= GetHideLeaveWeaponSpeed()*Time.deltaTime;
		if (WeaponPosition.y <= weaponBasePositionY+weaponOffsetPositionY) {
			WeaponPosition.y = weaponBasePositionY+weaponOffsetPositionY;
		}
	}
	
	/// <summary>
	/// Lowers the weapon and returns true when the selected weapon is empty, so each guard or shoot
	/// state can switch to leaveWeapon.
	/// </summary>
	bool HideWeaponIfWeNeedAmmo() {
		if (GetWeNeedAmmo()) {
			HideWeapon();
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Only the player reads the held Action button; AI characters fire through
	/// forceShootThisFrame.
	/// </summary>
	public bool GetWeWantAction() {
		if (AIEnabled) {
			return false;
		}
		if (RALNEVAN.SpecialInput.RALNEVANCrossPlatformInputManager.GetButton("Action")) {
			return true;
		}
		return false;
	}

	public void ForceShoot() { forceShootThisFrame = true; }
	
	/// <summary>
	/// The force parameter comes only from SetSelectedWeapon. It refreshes the renderers at once
	/// and skips the "Weapon_All" substitution.
	/// </summary>
	void UpdateWeaponStates(bool force) {
		float finalShotSpeed = 1.0f;
		// A forced shot starts the request; the flag is cleared right away, so it must be raised
		// again for the next call.
		bool weWantAction = forceShootThisFrame;
		forceShootThisFrame = false;
		// A held Action button first runs the ammo check, which may switch weapons. For the
		// player, the request then becomes true only when the camera is at rest.
		if (GetWeWantAction() && GetDeadState() == false) {
			TestIfWeHaveAmmoToShowTheMessage();
			if (AIEnabled == false) {
				weWantAction = GetCameraInZeroPosition();
			}
		}

		// A pending weapon change blocks firing until LeaveWeapon clears it.
		if (haveToGoToGuardState) {weWantAction = false;}
		
		switch(weaponState) {
			case WeaponState.leaveWeapon:
				LeaveWeapon();
				break;
			case WeaponState.takeWeapon:
				TakeWeapon();
				break;
			case WeaponState.rifle_guard:
				actualAnimationName = RIFLE_NAME;
				actionSufix = GUARD_ANIMATION_SUFIX;
				if (HideWeaponIfWeNeedAmmo()) {
					weaponState = WeaponState.leaveWeapon;
				}else if (haveToGoToGuardState) {
					weaponState = WeaponState.leaveWeapon;
				}else if (weWantAction && GetWeNeedAmmo()==false && splineForRecoilPosition.EndState && splineForRecoilRotation.EndState) {
					if (GetGrenadeLauncherSelected() == false) {
						ShootSimpleBullets("rifle_guard");
					}
					weaponState = WeaponState.RifleShoot;
				}
			break;
			case WeaponState.RifleShoot:
				finalShotSpeed = GetShootSpeed();
				actualAnimationName = RIFLE_NAME;
				actionSufix = SHOOT_ANIMATION_SUFIX;
				if (HideWeaponIfWeNeedAmmo()) {
					weaponState = WeaponState.leaveWeapon;
				}else if (weWantAction && GetWeNeedAmmo()==false) {
					// With recoil enabled, or for AI, a shot needs finished recoil splines. It
					// also needs an idle animation, which AI skips. The minimum interval applies
					// to everything except the grenade launcher. The recoil is restarted even when
					// the interval blocks the shot.
					if (GetActualWeaponRecoilEnabled() || AIEnabled) {
						if (splineForRecoilPosition.EndState && splineForRecoilRotation.EndState) {	
							if (GetMeshAnimationPlaying() == false || AIEnabled) {
								if (counterBetweenShoots >= GetMinTimeBetweenShoots() || GetGrenadeLauncherSelected()) {
									if (GetGrenadeLauncherSelected()) {
										ShootGrenade("RifleShoot");
									}else{
										ShootSimpleBullets("RifleShoot");
									}
								}
								splineForRecoilPosition.Restart();
								splineForRecoilRotation.Restart();
							}
						}
					}else{
						if (GetMeshAnimationPlaying()==false && counterBetweenShoots >= GetMinTimeBetweenShoots()) {
							if (GetGrenadeLauncherSelected()) {
								ShootGrenade("RifleShoot 2");
							}else{
								ShootSimpleBullets("RifleShoot 2");
							}
						}
					}	
					// The interval counter grows only while firing is held, and each shot resets
					// it to zero; releasing stops the clip and returns to guard.
					counterBetweenShoots += Time.deltaTime;
				}else{
					if (meshAnimation) {meshAnimation.Stop();}
					weaponState = WeaponState.rifle_guard;
				}
				break;
			case WeaponState.machinegun_guard:
				actualAnimationName = MACHINEGUN_NAME;
				actionSufix = GUARD_ANIMATION_SUFIX;
				if (HideWeaponIfWeNeedAmmo()) {
					weaponState = WeaponState.leaveWeapon;
				}else if (haveToGoToGuardState) {
					weaponState = WeaponState.leaveWeapon;
				}else if(weWantAction && GetWeNeedAmmo()==false) {
					if (GetGrenadeLauncherSelected()) {
						ShootGrenade("machinegun_guard");
					}else{
						ShootSimpleBullets("machinegun_guard");
					}
					weaponState = WeaponState.machinegun_shoot;
				}
				break;
			case WeaponState.machinegun_shoot:
				finalShotSpeed = GetShootSpeed();
				actualAnimationName = MACHINEGUN_NAME;
				actionSufix = SHOOT_ANIMATION_SUFIX;
				if (HideWeaponIfWeNeedAmmo()) {
					weaponState = WeaponState.leaveWeapon;
				}else if (weWantAction && GetWeNeedAmmo()==false) {
					// The machinegun fires whenever the interval has passed, with no recoil or
					// animation wait. Example: a ShootMinTime of 0.1 at 60 fps gives a shot about
					// every 6 to 7 updates.
					if (counterBetweenShoots >= GetMinTimeBetweenShoots()) {
						if (GetGrenadeLauncherSelected()) {
							ShootGrenade("machinegun_shoot");
						}else{
							ShootSimpleBullets("machinegun_shoot");
						}
					}
					counterBetweenShoots += Time.deltaTime;
				}else{
					if (meshAnimation) {meshAnimation.Stop();}
					weaponState = WeaponState.machinegun_guard; 
				}
				break;
			case WeaponState.bazooka_guard:
				actualAnimationName = BAZOOKA_NAME;
				actionSufix = GUARD_ANIMATION_SUFIX;
				if (HideWeaponIfWeNeedAmmo()) {
					weaponState = WeaponState.leaveWeapon;
				}else if (haveToGoToGuardState) {
					weaponState = WeaponState.leaveWeapon;
				}else if (weWantAction && GetWeNeedAmmo()==false) {
					// Starts the shot: this clears the counters and arms the one-shot missile
					// flag. It also sets the Shoot suffix so the end of this call already plays
					// the bazooka shoot clip.
					counterBeforeShotingMisil = 0.0f;
					misilHasToBeShooted = true;
					actualAnimationName = BAZOOKA_NAME;
					actionSufix = SHOOT_ANIMATION_SUFIX;
					counterShootingBazooka = 0.0f;
					weaponState = WeaponState.bazooka_shoot;
				}
				break;
			case WeaponState.bazooka_shoot:
				actualAnimationName = BAZOOKA_NAME;
				actionSufix = SHOOT_ANIMATION_SUFIX;
				if (GetWeNeedAmmo()==true) {
					HideWeapon();
				}

				string actualAnimation = MAIN_CHARACTER_WEAPONS_ANIMATION_PREFIX+actualAnimationName+actionSufix;
				// The missile leaves once, after the shoot clip has played for 0.35 s. The state
				// ends when the clip stops or after 0.8 s, whichever comes first.
				if (GetMeshAnimationPlaying(actualAnimation)==true && counterShootingBazooka <= 0.8f){
					if (counterBeforeShotingMisil > 0.35f) {
						if (misilHasToBeShooted) {
							misilHasToBeShooted = false;
							ShootPhyMisil();
						}
						finalShotSpeed = GetShootSpeed();
					}
					counterBeforeShotingMisil += Time.deltaTime;
				}else{
					if (meshAnimation) {meshAnimation.Stop();}
					weaponState = WeaponState.bazooka_guard;
				}
				counterShootingBazooka += Time.deltaTime;
				break;
			default:
				break;
		}
		// A weapon lowered by more than 1 unit, for example during the 4-unit leave drop, or a
		// tilted camera swaps in the "Weapon_All" clip. A bazooka shoot name while another weapon
		// is held does the same. Every clip name composed here must exist in meshAnimation,
		// because its indexer is read before Play.
		string finalAnimationName = MAIN_CHARACTER_WEAPONS_ANIMATION_PREFIX+actualAnimationName+actionSufix;
		bool weaponOutOfScreen = WeaponPosition.y < weaponBasePositionY-1.0f;
		bool weaponNotZeroPosition = GetCameraInZeroPosition() == false;
		bool weaponIsBazooka = finalAnimationName == "Weapon_BazookaShoot" && GetActualWeapon().weaponType != GenericWeapon.WeaponType.bazooka;
		if (force == true) {
			EnableOrDisableRenderers();
		}else if (weaponOutOfScreen || weaponNotZeroPosition || weaponIsBazooka || justEnabled) {
			justEnabled = false;
			finalAnimationName = MAIN_CHARACTER_WEAPONS_ANIMATION_ALL;
		}
		if (meshAnimation) {
			meshAnimation[finalAnimationName].speed = finalShotSpeed;
			meshAnimation.Play(finalAnimationName);
			meshAnimation.Stop("Weapon_RifleGuard");
		}
	}
	
	private Transform ThirdPersonCharacter;
	private Transform ThirdPersonCharacterModel;
	private Animator thirdPersonAnimator;
	
	private bool alwaysPlayAnimations = false;
	private bool doingAnAttack;
	private bool receivingShoot;
	private int strikeAnimationIndex;
	private bool actorAlwaysVissibleRenderer;
	
	
	private string ANIMATION_ATTACK_1 = "Attack_1";
	private string ANIMATION_ATTACK_2 = "Attack_2";
	private string ANIMATION_ATTACK_3 = "Attack_3";
	private string ANIMATION_RECEIVING_HIT = "ReceiveHit";
	private string ANIMATION_IDLE_NORMAL = "IdleNormal";
	private string ANIMATION_WALKING_FORWARD_NORMAL = "WalkForwardNormal";
	private string ANIMATION_WALKING_BACKWARD_NORMAL = "WalkBackwardNormal";
	private string ANIMATION_WALKING_LEFT_NORMAL = "WalkStrafeLeft";
	private string ANIMATION_WALKING_RIGHT_NORMAL = "WalkStrafeRight";
	private string ANIMATION_RUNNING_FORWARD_NORMAL = "RunForwardNormal";
	private string ANIMATION_PISTOL_ARMED = "PistolArmed";
	private string ANIMATION_RIFLE_ARMED = "RifleArmed";
	private string ANIMATION_BAZOOKA_ARMED = "BazookaArmed";
	private string ANIMATION_FALLING = "Falling";
	
	/// <summary>
	/// Layer 0 drives the lower body with movement clips and layer 1 the upper body with weapon,
	/// hit and attack clips; these names must match Animator state names.
	/// </summary>
	private string downPartAnimationName;
	private string upPartAnimationName;
	private const int DOWN_PART_LAYER = 0;
	private const int UP_PART_LAYER = 1;

	/// <summary>
	/// Passed to Animator.CrossFade as the transition duration and the time offset when the lower
	/// layer changes state.
	/// </summary>
	private float transitionDuration = 0.1f;
	private float normalizedTime = 1.0f;

	/// <summary>
	/// The model is optional. When a "ThirdPersonCharacter" child exists, an event receiver is
	/// added and its Animator is cached. The child rigid bodies are deactivated here and activated
	/// again by UpdateThirdPersonCamera on death.
	/// </summary>
	void LoadThirdPersonCamera() {
		downPartAnimationName = ANIMATION_IDLE_NORMAL;
		upPartAnimationName = ANIMATION_IDLE_NORMAL;
		
		ThirdPersonCharacter = RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(this.transform,"ThirdPersonCharacter");
		if (ThirdPersonCharacter) {
			ThirdPersonCharacterModel = RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(ThirdPersonCharacter,"Model");
			ThirdPersonCharacter.gameObject.AddComponent<RALNEVAN.Basics.AnimatedModelEventReceiver>();
			thirdPersonAnimator = ThirdPersonCharacter.GetComponent<Animator>();
			RALNEVAN.Basics.BasicFunctions.DeactivateChildsRigidBody(ThirdPersonCharacter.transform);
		}
	}
	
	public GameObject genericMisil;
	
	public GameObject genericBullet;
	public GameObject genericGrenade;
	
	
	GameObject WeaponBase_Rifle = null;
	GameObject WeaponBase_BasicGun = null;
	GameObject WeaponBase_ShotGun = null;
	GameObject WeaponBase_MachineGun = null;
	GameObject WeaponBase_Bazooka = null;
	
	GameObject Bullet = null;
	GameObject FlashOne = null;
	GameObject MeshToTexturize = null;

	bool GetWeaponInHands() {return true;}
	bool GetMovingStrafeLeft() {return actualRALNEVANFirstPersonController.LastMovementVector.x < 0.0f;}
	bool GetMovingStrafeRight() {return actualRALNEVANFirstPersonController.LastMovementVector.x > 0.0f;}
	/// <summary>
	/// For AI, forward counts once the agent's horizontal speed is within 0.5 of walking speed,
	/// which is 1.5 with the default of 2. Otherwise the controller's last input decides.
	/// </summary>
	bool GetMovingForward() {
		if (AIEnabled) {
			Vector3 speed = AIAgent.velocity;
			speed.y = 0.0f;
			if (speed.magnitude >= AIWalkingSpeed-0.5f) {
				return true;
			}
		}
		return actualRALNEVANFirstPersonController.LastMovementVector.y > 0.0f;
	}
	bool GetMovingBackward() {return actualRALNEVANFirstPersonController.LastMovementVector.y < 0.0f;}
	/// <summary>
	/// For AI, running counts from a horizontal speed of 3.5 with the default of 4. For the player
	/// it counts at forward input of 0.5 or more, which also counts as moving forward.
	/// </summary>
	bool GetRunning() {
		if (AIEnabled) {
			Vector3 speed = AIAgent.velocity;
			speed.y = 0.0f;
			if (speed.magnitude >= AIRunningSpeed-0.5f) {
				return true;
			}
		}
		return actualRALNEVANFirstPersonController.LastMovementVector.y >= 0.5f;}

	/// <summary>
	/// While dead it disables the agent, the Animator and both controllers on every update and
	/// hands the model to its child rigid bodies. While alive, later checks overwrite earlier ones:
	/// backward beats running and walking, which beat strafing. The upper layer then follows the
	/// weapon type.
	/// </summary>
	void UpdateThirdPersonCamera() {
		if (ThirdPersonCharacter) {			
			if (GetDeadState() == true) {
				if (AIAgent) {AIAgent.enabled = false;}
				thirdPersonAnimator.enabled = false;
				actualRALNEVANFirstPersonController.enabled = false;
				actualCharacterController.enabled = false;
				CharacterRigidBody.gameObject.SetActive(false);
				RALNEVAN.Basics.BasicFunctions.ActivateChildsRigidBody(ThirdPersonCharacter.transform);
			}else{
			
				ThirdPersonCharacter.gameObject.SetActive(true);
			
				downPartAnimationName = ANIMATION_IDLE_NORMAL;
				upPartAnimationName = ANIMATION_IDLE_NORMAL;

				if (GetMovingStrafeLeft()) {SetAnimationNameByLayer(0, ANIMATION_WALKING_LEFT_NORMAL);}
				if (GetMovingStrafeRight()) {SetAnimationNameByLayer(0, ANIMATION_WALKING_RIGHT_NORMAL);}
				if (GetRunning()) {
						SetAnimationNameByLayer(0, ANIMATION_RUNNING_FORWARD_NORMAL);
				}else if (GetMovingForward()) {
						SetAnimationNameByLayer(0, ANIMATION_WALKING_FORWARD_NORMAL);
				}
				if (GetMovingBackward()) {SetAnimationNameByLayer(0, ANIMATION_WALKING_BACKWARD_NORMAL);}
				
				
				switch (GetActualWeapon().weaponType) {
					case GenericWeapon.WeaponType.basicGun: SetAnimationNameByLayer(1, ANIMATION_PISTOL_ARMED); break;
					case GenericWeapon.WeaponType.shotgun: SetAnimationNameByLayer(1, ANIMATION_RIFLE_ARMED); break;
					case GenericWeapon.WeaponType.rifle: SetAnimationNameByLayer(1, ANIMATION_RIFLE_ARMED); break;
					case GenericWeapon.WeaponType.machinegun: SetAnimationNameByLayer(1, ANIMATION_RIFLE_ARMED); break;
					case GenericWeapon.WeaponType.grenadeLauncher: SetAnimationNameByLayer(1, ANIMATION_RIFLE_ARMED); break;
					case GenericWeapon.WeaponType.bazooka: SetAnimationNameByLayer(1, ANIMATION_BAZOOKA_ARMED); break;
					case GenericWeapon.WeaponType.noWeapon: if (GetRunning()) {SetAnimationNameByLayer(1, ANIMATION_RUNNING_FORWARD_NORMAL);}else{SetAnimationNameByLayer(1, ANIMATION_IDLE_NORMAL);} break;
				}
				HandleAnimations();	
			}//end active character
		}
	}
	
	/// <summary>
	/// LateUpdate runs after the Animator has posed the skeleton, so the spine rotation is added on
	/// top of the animated pose.
	/// </summary>
	void LateUpdate() {
		if (ThirdPersonCameraEnabled)
		CheckSpineIK();
	}

	/// <summary>
	/// Player only. The camera pitch, negated, goes on the chosen axis, plus a fix picked by
	/// movement. Backward uses the forward fix, and strafing is checked before running, so strafing
	/// while running uses the lateral fix. Rotate is relative, so it adds to the pose the Animator
	/// set this frame.
	/// </summary>
	void CheckSpineIK() {
		if (GetDeadState()==false && AIEnabled == false) {
			if (MainSpine) {
				switch(MainSpineRotationType) {
					case cMainSpineRotationType.X: MainSpineRotation.x = -actualRALNEVANFirstPersonController.GetMouseLook().CameraRotation.x;break;
					case cMainSpineRotationType.Y: MainSpineRotation.y = -actualRALNEVANFirstPersonController.GetMouseLook().CameraRotation.x;break;
					case cMainSpineRotationType.Z: MainSpineRotation.z = -actualRALNEVANFirstPersonController.GetMouseLook().CameraRotation.x;break;
				}
				Vector3 finalRotation = MainSpineRotation;
				float spineFix = spineFixForForward;
				if (GetWeaponInHands()) {
					if (GetMovingBackward()) {
						spineFix = spineFixForForward;
					}else if(GetMovingStrafeLeft() || GetMovingStrafeRight()) {
						spineFix = spineFixForLateral;
					}else if(GetRunning()) {
						spineFix = spineFixForRunning;
					}
				}
				switch(MainSpineRotationType) {
					case cMainSpineRotationType.X: finalRotation.x += spineFix; break;
					case cMainSpineRotationType.Y: finalRotation.y += spineFix; break;
					case cMainSpineRotationType.Z: finalRotation.z += spineFix; break;
				}
				MainSpine.Rotate(finalRotation);
			}
		}
	}
	
	private void SetAnimationNameByLayer(int layer,string name) {
		if (layer == 0) downPartAnimationName = name;
		if (layer == 1) upPartAnimationName = name;
	}
	
	
	void HandleCulling() {
		if (actorAlwaysVissibleRenderer && ThirdPersonCharacterModel) {
			if (GetDeadState() == true && ThirdPersonCharacterModel.GetComponent<Renderer>().isVisible == false && cullingProtectionCounter > 0) {
				cullingProtectionCounter--;
				thirdPersonAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			}else{
				cullingProtectionCounter = 1;
				thirdPersonAnimator.cullingMode = AnimatorCullingMode.CullCompletely;
			}
		}
	}
	
	/// <summary>
	/// Overrides are applied in priority order: the hit clip on the upper layer, falling while
	/// jumping, attacks, then falling on both layers. The lower layer cross-fades only when it is
	/// not in a transition and not already in the wanted state. receivingShoot clears once the
	/// upper state's normalizedTime passes 0.99, that is, once the hit clip has nearly played
	/// through.
	/// </summary>
	void HandleAnimations() {
		thirdPersonAnimator.applyRootMotion = false;
		thirdPersonAnimator.enabled = GetDeadState() == false;
		HandleCulling();
		
		if (receivingShoot) {
			SetAnimationNameByLayer(1, ANIMATION_RECEIVING_HIT);
		}
		
		if (actualRALNEVANFirstPersonController.IsJumping) {
			SetAnimationNameByLayer(0, ANIMATION_FALLING);
		}
		
		if (doingAnAttack) {
			switch(strikeAnimationIndex) {
				case 0: SetAnimationNameByLayer(1, ANIMATION_ATTACK_1); break;
				case 1: SetAnimationNameByLayer(1, ANIMATION_ATTACK_2); break;
				case 2: SetAnimationNameByLayer(1, ANIMATION_ATTACK_3); break;
			}
		}
		
		if (GetFalling()) {
			SetAnimationNameByLayer(0, ANIMATION_FALLING);
			SetAnimationNameByLayer(1, ANIMATION_FALLING);
		}
		
		thirdPersonAnimator.speed = animationSpeed;
			
		AnimatorStateInfo downStateInfo = thirdPersonAnimator.GetCurrentAnimatorStateInfo(0);
		if (thirdPersonAnimator.IsInTransition(0) == false) {
			if (alwaysPlayAnimations) {
						thirdPersonAnimator.Play(upPartAnimationName, 0);
			}else{
				if (!downStateInfo.IsName(downPartAnimationName)) {
					thirdPersonAnimator.CrossFade(downPartAnimationName, transitionDuration,0,normalizedTime);
				}
			}
		}
		AnimatorStateInfo upStateInfo = thirdPersonAnimator.GetCurrentAnimatorStateInfo(1);
		bool weaponVissibleForPlayer = true;
		if (weaponVissibleForPlayer || alwaysPlayAnimations || doingAnAttack || receivingShoot) {
			if (upStateInfo.normalizedTime > 0.99f) {
				doingAnAttack = false;
				receivingShoot = false;
			}
			thirdPersonAnimator.Play(upPartAnimationName, 1);
		}else{
			if (thirdPersonAnimator.IsInTransition(1) == false) {
				if (!upStateInfo.IsName(upPartAnimationName)) {
					thirdPersonAnimator.CrossFade(upPartAnimationName, transitionDuration,1,normalizedTime);
				}
			}
		}
	}
		
	/// <summary>
	/// Clears the placeholder meshes on the weapon bases, then instantiates each prefab in list
	/// order. The prefab's name is kept, because Instantiate appends "(Clone)". Each weapon is
	/// parented by type and has its local transform reset so it sits at its container's origin. The
	/// three named containers must exist.
	/// </summary>
	void CreateWeapons() {
		WeaponBase_BasicGun.GetComponent<MeshFilter>().sharedMesh = null;
		WeaponBase_ShotGun.GetComponent<MeshFilter>().sharedMesh = null;
		
		WeaponBase_Rifle.GetComponent<SkinnedMeshRenderer>().sharedMesh = null;
		WeaponBase_MachineGun.GetComponent<SkinnedMeshRenderer>().sharedMesh = null;
		WeaponBase_Bazooka.GetComponent<SkinnedMeshRenderer>().sharedMesh = null;
		
		Transform rifleContainer = RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(this.transform,"RifleType_Container");
		Transform machineContainer = RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(this.transform,"MachineGunType_Container");
		Transform bazookaContainer = RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(this.transform,"BazookaType_Container");
		
		for (int i=0; i < weaponPrefabList.Count; ++i) {
			GenericWeapon newWeapon = Instantiate(weaponPrefabList[i]);
			newWeapon.name = weaponPrefabList[i].name;
			switch(newWeapon.weaponType) {
				case GenericWeapon.WeaponType.basicGun: newWeapon.transform.parent = WeaponBase_BasicGun.transform; break;
				case GenericWeapon.WeaponType.shotgun: newWeapon.transform.parent = WeaponBase_ShotGun.transform; break;
				case GenericWeapon.WeaponType.rifle: newWeapon.transform.parent = rifleContainer.transform; break;
				case GenericWeapon.WeaponType.grenadeLauncher: newWeapon.transform.parent = rifleContainer.transform; break;
				case GenericWeapon.WeaponType.noWeapon: newWeapon.transform.parent = rifleContainer.transform; break;
				case GenericWeapon.WeaponType.machinegun: newWeapon.transform.parent = machineContainer.transform; break;
				case GenericWeapon.WeaponType.bazooka: newWeapon.transform.parent = bazookaContainer.transform; break;
			}
			newWeapon.transform.localScale = Vector3.one;
			newWeapon.transform.localPosition = Vector3.zero;
			newWeapon.transform.localRotation = Quaternion.identity;
			weaponList.Add(newWeapon);
		}
	}
	
	void HandleSpotlight() {
		// Toggles with the E key or the SpotLight button; this check is not limited to the player.
		if (Input.GetKeyDown(KeyCode.E) || RALNEVAN.SpecialInput.RALNEVANCrossPlatformInputManager.GetButtonUp("SpotLight") ) {
			SetSpotLightState(spotlight.enabled == false);
		}
		
	}
	
	public void SetSpotLightState(bool sps) {
		spotlight.enabled = sps;
	}
	
	bool bulletTimeEnabled = false;
	Light spotlight = null;
	private float bulletTimePower = 100.0f;
	float timeBeforeReloadingBulletTime = 9.0f;
	
	/// <summary>
	/// Player only. When active, the time scale is halved, and power drains at 50 per scaled
	/// second, so a full 100 lasts 2 scaled seconds, or 4 real seconds. After 9 seconds unused it
	/// refills at 20 per second, which takes 5 s from empty. fixedDeltaTime is scaled along with
	/// the time scale, 0.02 times 0.5 = 0.01, so physics keeps pace. Any other update restores a
	/// time scale of 1.
	/// </summary>
	void HandleBulletTime() {
		if (AIEnabled == false) {
			if (Input.GetKeyDown(KeyCode.Q) || RALNEVAN.SpecialInput.RALNEVANCrossPlatformInputManager.GetButtonUp("BulletTime")) {
				bulletTimeEnabled = bulletTimeEnabled == false;
			}
		
			float newTimeScale = 1.0f;
			
			if (bulletTimePower <= 0.0f) {
				bulletTimePower = 0.0f;
				bulletTimeEnabled = false;
			}
			if (GetDeadState() == true) {bulletTimeEnabled = false;}
			
			if (bulletTimeEnabled) {
				newTimeScale = 0.5f;
				bulletTimePower -= 50*Time.deltaTime;
				timeBeforeReloadingBulletTime = 9.0f;
			}else{
				if (timeBeforeReloadingBulletTime <= 0.0f) {
					timeBeforeReloadingBulletTime = 0.0f;
					bulletTimePower += 20*Time.deltaTime;
					if (bulletTimePower > 100.0f) {bulletTimePower = 100.0f;}
				}
				timeBeforeReloadingBulletTime -= Time.deltaTime; 
			}
			Time.timeScale = newTimeScale;
			Time.fixedDeltaTime = 0.02F * newTimeScale;
		}
	}
	
	public bool GetBulletTimeEnabled() {return bulletTimeEnabled;}
	public float GetBulletTimePower() {return bulletTimePower;}
	
	/// <summary>
	/// When the selected weapon was empty before the reload, and so lowered, it is re-raised
	/// through takeWeapon.
	/// </summary>
	public void ReloadAllWeapons() {
		BasicFunctions.ShowBasicMessage("ALL WEAPONS REALOADED!",2.0f);
		bool needAmmo = GetWeNeedAmmo();
		for (int i=0; i < weaponList.Count; ++i) {
			weaponList[i].Reload();
		}
		if (needAmmo) {
			GoToActualGuardAnimation();
			weaponState = WeaponState.takeWeapon;
		}
	}
	
	/// <summary>
	/// Only weapons of the rifle type are refilled; grenade launchers, shotguns and the others have
	/// their own methods below.
	/// </summary>
	public void ReloadAKTypeWeapons() {
		BasicFunctions.ShowBasicMessage("RIFLE TYPE REALOADED!",2.0f);
		for (int i=0; i < weaponList.Count; ++i) {
			if (weaponList[i].weaponType == GenericWeapon.WeaponType.rifle) {
				weaponList[i].Reload();
			}
		}
	}

	public void ReloadGrenadeLauncherTypeWeapons() {
		BasicFunctions.ShowBasicMessage("GRENADE LAUNCHER TYPE REALOADED!",2.0f);
		for (int i=0; i < weaponList.Count; ++i) {
			if (weaponList[i].weaponType == GenericWeapon.WeaponType.grenadeLauncher) {
				weaponList[i].Reload();
			}
		}
	}
	
	public void ReloadBasicGunTypeWeapons() {
		BasicFunctions.ShowBasicMessage("BASIC GUN TYPE REALOADED!",2.0f);
		for (int i=0; i < weaponList.Count; ++i) {
			if (weaponList[i].weaponType == GenericWeapon.WeaponType.basicGun) {
				weaponList[i].Reload();
			}
		}
	}
	
	public void ReloadShotGunTypeWeapons() {
		BasicFunctions.ShowBasicMessage("SHOTGUN TYPE REALOADED!",2.0f);
		for (int i=0; i < weaponList.Count; ++i) {
			if (weaponList[i].weaponType == GenericWeapon.WeaponType.shotgun) {
				weaponList[i].Reload();
			}
		}
	}
	
	public void ReloadMachineGunTypeWeapons() {
		BasicFunctions.ShowBasicMessage("MACHINEGUN TYPE REALOADED!",2.0f);
		for (int i=0; i < weaponList.Count; ++i) {
			if (weaponList[i].weaponType == GenericWeapon.WeaponType.machinegun) {
				weaponList[i].Reload();
			}
		}
	}
	
	public void ReloadBazookaTypeWeapons() {
		BasicFunctions.ShowBasicMessage("BAZOOKA TYPE REALOADED!",2.0f);
		for (int i=0; i < weaponList.Count; ++i) {
			if (weaponList[i].weaponType == GenericWeapon.WeaponType.bazooka) {
				weaponList[i].Reload();
			}
		}
	}
	
	/// <summary>
	/// Calls ReloadOne on every bazooka-type weapon instead of refilling them.
	/// </summary>
	public void AddANewMisilToBazookaTypeWeapons() {
		BasicFunctions.ShowBasicMessage("NEW MISIL REALOADED!",2.0f);
		for (int i=0; i < weaponList.Count; ++i) {
			if (weaponList[i].weaponType == GenericWeapon.WeaponType.bazooka) {
				weaponList[i].ReloadOne();
			}
		}
	}
	
	string GetSelectedWeaponName() {
		return weaponList[selectedWeapon].weaponName;
	}
	
	/// <summary>
	/// On a change, the state is forced to takeWeapon and updated at once so the renderers match
	/// immediately. The bullet count is set even when the weapon is unchanged, and the index is not
	/// range-checked.
	/// </summary>
	public void SetSelectedWeapon(int weapon,int actualBullets) {
		if (weapon != selectedWeapon) {
			selectedWeapon = weapon;
			weaponState = WeaponState.takeWeapon;
			UpdateWeaponStates(true);
		}
		weaponList[selectedWeapon].ActualBullets = actualBullets;
	}
	
	public int GetSelectedWeapon() {
		return selectedWeapon;
	}
	
	bool GetWeNeedAmmo() {
		return weaponList[selectedWeapon].GetWeNeedAmmo();
	}


	/// <summary>
	/// After each shot an empty weapon can trigger an automatic switch and the "YOU NEED AMMO!"
	/// message.
	/// </summary>
	void DecreaseActualWeaponActualBullets(string zone) {
		weaponList[selectedWeapon].DecreaseActualWeaponActualBullets("DecreaseActualWeaponActualBullets in "+zone);
		TestIfWeHaveAmmoToShowTheMessage();
	}
	
	public int selectedWeapon = 0;

	public bool GetActualWeaponIsAWeapon() { return weaponList[selectedWeapon].weaponType != GenericWeapon.WeaponType.noWeapon ; }

	public int GetActualWeaponActualBullets(){return weaponList[selectedWeapon].ActualBullets;}
	public int GetActualWeaponBulletsPerShoot(){return weaponList[selectedWeapon].BulletsPerShoot;}
	public int GetActualWeaponMaxBullets(){return weaponList[selectedWeapon].MaxBullets;}
	float GetActualWeaponDamage(){return weaponList[selectedWeapon].Damage;}
	public bool GetActualWeaponRecoilEnabled(){return weaponList[selectedWeapon].RecoilEnabled;}

	public float GetActualWeaponRecoilSpeed(){return weaponList[selectedWeapon].RecoilSpeed;}
	public Transform GetActualWeaponLaunchZone(){return weaponList[selectedWeapon].LaunchZone;}
	float GetSelectedWeaponFov(){return weaponList[selectedWeapon].aimFOV;}
	GenericWeapon GetActualWeapon(){return weaponList[selectedWeapon];}
	
	public float GetActualWeaponDispersion() {return weaponList[selectedWeapon].Dispersion;}
	float GetMinTimeBetweenShoots() {return weaponList[selectedWeapon].ShootMinTime;}
	float GetShootSpeed() {return weaponList[selectedWeapon].ShootSpeed;}
	
	/// <summary>
	/// Steps forward, with wraparound, for up to twice the list length until a weapon with ammo is
	/// found; 9999 ends the loop. Example with three weapons: from an empty index 0 past an empty
	/// index 1 it stops at 2. When none has ammo, the previous index is restored. Either way the
	/// weapon is lowered and raised again.
	/// </summary>
	public void TryToChangeWeapon(){
		int previousSelectedWeapon = selectedWeapon;
		int safety = 0;
		while(safety < 2*weaponList.Count) {
			safety++;
			selectedWeapon++;
			if (selectedWeapon > weaponList.Count-1) {
				selectedWeapon = 0;
			}
			if (GetWeNeedAmmo()==false) {
				safety = 9999;
			}
		}

		if (GetWeNeedAmmo()==true) {
			selectedWeapon = previousSelectedWeapon;
		}
		haveToGoToGuardState = true;
		weaponState = WeaponState.leaveWeapon;
	}

	void TestIfWeHaveAmmoToShowTheMessage() {
		if (GetWeNeedAmmo()) {
			TryToChangeWeapon();
			BasicFunctions.ShowBasicMessage("YOU NEED AMMO!",2.0f);
		}
	}

	private bool misilHasToBeShooted = true;
	private List<GameObject> misilList = new List<GameObject>();
	
	/// <summary>
	/// Pre-creates an inactive pool of GenericPhyMisil.MAX_MISIL_NUMBER missiles under "_MISILS",
	/// each told which character created it.
	/// </summary>
	void CreatePhyMisils() {
		for (int i=0; i < GenericPhyMisil.MAX_MISIL_NUMBER; ++i) {
			GameObject newPhyMisil = Instantiate(genericMisil);
			newPhyMisil.transform.parent = misilsContainer.transform;
			newPhyMisil.transform.gameObject.SetActive(false);
			newPhyMisil.name = genericMisil.name;
			newPhyMisil.GetComponent<GenericPhyMisil>().creator = this.transform;
			misilList.Add(newPhyMisil);
		}
	}

	/// <summary>
	/// Uses the first missile whose GetIsWorking is false. When every missile is busy, none is
	/// thrown, but the shot sound and the ammo decrement still happen. The missile starts 0.5 units
	/// in front of the launch zone and faces its forward.
	/// </summary>
	void ShootPhyMisil() {
		lastTimeShootCounter = 2.0f;
		
		PlayWeaponShootSound();
		GameObject freeMisil = null;
		
		for (int i=0; i < misilList.Count; ++i) {
			if (misilList[i].GetComponent<GenericPhyMisil>().GetIsWorking() == false) {
				freeMisil = misilList[i];
				break;
			}
		}
		if (freeMisil != null) {
			ShowLight(0.25f);
			freeMisil.SetActive(true);
			freeMisil.GetComponent<GenericPhyMisil>().ThrowMisil(this,GetActualWeapon(),GetActualWeaponLaunchZone().transform.position+0.5f*GetActualWeaponLaunchZone().transform.forward,GetActualWeaponLaunchZone().transform.rotation,GetActualWeaponLaunchZone().transform.forward);
		}

		DecreaseActualWeaponActualBullets("ShootPhyMisil");
	}
	
	List<GenericPhyBullet> phyBulletList = new List<GenericPhyBullet>();
	List<GenericPhyGrenade> phyGrenadeList = new List<GenericPhyGrenade>();
	
	/// <summary>
	/// Nine grenades are created inactive and reused in a ring by ShootNewPhyGrenade.
	/// </summary>
	void CreatePhyGrenades() {
		GameObject newContainer = RALNEVAN.Basics.BasicFunctions.CreateContainerIfNotExists("_PHY_GRENADES");

		for (int i=0; i < 9; ++i) {
			GenericPhyGrenade newPhyGrenade = Instantiate(genericGrenade).GetComponent<GenericPhyGrenade>();
			newPhyGrenade.name = genericGrenade.name;
			newPhyGrenade.transform.parent = newContainer.transform;
			newPhyGrenade.gameObject.SetActive(false);
			newPhyGrenade.creator = this.transform;
			phyGrenadeList.Add(newPhyGrenade);
		}
	}
	
	int actualPhyGrenadeIndex = 0;
	
	/// <summary>
	/// Takes grenades in ring order, whether or not they are still in flight. Example: with the
	/// index at 8 and two grenades per shot, slots 8 and 0 fire and the index ends at 1.
	/// </summary>
	void ShootNewPhyGrenade(MainCharacter shooter,int numberOfGrenadesOfTheShoot,string zone) {
		for (int i=0; i < numberOfGrenadesOfTheShoot; ++i) {
			GenericPhyGrenade auxPGrenade = phyGrenadeList[actualPhyGrenadeIndex];
			if (auxPGrenade != null && auxPGrenade.gameObject != null) {
				auxPGrenade.gameObject.SetActive(true);
				auxPGrenade.LaunchGrenade(this, GetActualWeapon());
			}else{
				Debug.Log("NOTE -> phy grenade already destroyed -> actualPhyGrenadeIndex: "+actualPhyGrenadeIndex);
			}
			actualPhyGrenadeIndex++;
			if (actualPhyGrenadeIndex >= phyGrenadeList.Count) {actualPhyGrenadeIndex = 0;}
		}
	}
	
	void CreatePhyBullets() {
		GameObject newContainer = RALNEVAN.Basics.BasicFunctions.CreateContainerIfNotExists("_PHY_BULLETS");

		// Forty bullets form a ring that ShootSimpleBullets walks through, reusing the oldest slot
		// once it wraps.
		for (int i=0; i < 40; ++i) {
			GenericPhyBullet newPhyBullet = Instantiate(genericBullet).GetComponent<GenericPhyBullet>();
			newPhyBullet.name = genericBullet.name;
			newPhyBullet.transform.parent = newContainer.transform;
			newPhyBullet.gameObject.SetActive(false);
			newPhyBullet.creator = this.transform;
			phyBulletList.Add(newPhyBullet);
		}
	}
	
	int actualPhyBulletIndex = 0;
	
	/// <summary>
	/// Surfaces carrying DecalAndParticleType only get AddParticle. Other surfaces get a spark and
	/// a decal. Each handler is optional.
	/// </summary>
	public void CatchBulletHit(RaycastHit hit) {
		if (hit.collider.gameObject.GetComponent<DecalAndParticleType>() != null) {
			if (ParticleHandler.Singleton) {
				ParticleHandler.Singleton.AddParticle(hit);		
			}
			return;
		}else{
			if (ParticleHandler.Singleton) {
				ParticleHandler.Singleton.NewSpark(hit.point,hit.normal);
			}
			if (DecalHandler.Singleton) {
				DecalHandler.Singleton.AddDecal(hit);		
			}
		}
	}
	
	/// <summary>
	/// Fires BulletsPerShoot grenades but calls the ammo decrement once per trigger pull.
	/// </summary>
	void ShootGrenade(string zone) {
		lastTimeShootCounter = 2.0f;
		counterBetweenShoots = 0;
		int numberOfBulletsOfTheShoot = GetActualWeaponBulletsPerShoot();
		PlayWeaponShootSound();
		ShowLight(0.05f);
		
		ShootNewPhyGrenade(this,numberOfBulletsOfTheShoot,zone);
		
		DecreaseActualWeaponActualBullets("ShootGrenade");
	}
	
	/// <summary>
	/// Each trigger pull takes BulletsPerShoot consecutive ring slots, for example 8 pellets use
	/// slots 38, 39, 0, 1 and onward from index 38. Each bullet gets the weapon's dispersion and
	/// the launch zone's rotation.
	/// </summary>
	void ShootSimpleBullets(string zone) {
		lastTimeShootCounter = 2.0f;
		counterBetweenShoots = 0;
		int numberOfBulletsOfTheShoot = GetActualWeaponBulletsPerShoot();
		PlayWeaponShootSound();
		ShowLight(0.05f);
		
			
		for (int i=0; i < numberOfBulletsOfTheShoot; ++i) {
			GenericPhyBullet auxBullet = phyBulletList[actualPhyBulletIndex];
			if (auxBullet != null && auxBullet.gameObject != null) {
				auxBullet.gameObject.SetActive(true);
				auxBullet.ShootBullet(this, GetActualWeapon(),4.0f,GetActualWeaponDispersion(),GetActualWeaponLaunchZone().rotation);
			}else{
				Debug.Log("NOTE -> phy bullet already destroyed -> actualPhyBulletIndex: "+actualPhyBulletIndex);
			}
			
			actualPhyBulletIndex++;
			if (actualPhyBulletIndex >= phyBulletList.Count) {actualPhyBulletIndex = 0;}	
		}
		
		DecreaseActualWeaponActualBullets("ShootSimpleBullets in "+zone);
	}
	/// <summary>
	/// Every character joins the shared list; only the player takes the Singleton. Load is
	/// idempotent, so code that called it earlier does not repeat the setup.
	/// </summary>
	void Start() {
		MainCharacterList.Add(this);
		if (AIEnabled == false) {
			Singleton = this;
		}
		Load();
	}

	/// <summary>
	/// A destroyed character leaves the shared list, and the singleton only if it holds it.
	/// </summary>
	void OnDestroy() {
		if (Singleton == this) {Singleton = null;}
		MainCharacterList.Remove(this);
	}
	
	/// <summary>
	/// Cleared on the first Load call so that any later call returns at once.
	/// </summary>
	bool needsToBeLoaded = true;


	public float timeBeforeAutoReloadSceneOnDead = 4.0f;

	void OnCollisionEnter(Collision col) {
	}
	
	/// <summary>
	/// An AI character deactivates its first-person camera object and disables any NavMeshObstacle.
	/// It then adds a NavMeshAgent at runtime with the configured stopping distance and base
	/// offset.
	/// </summary>
	void LoadAI() {
		if (AIEnabled) {
			FirstPersonCamera.gameObject.SetActive(false);
			if (this.GetComponent<UnityEngine.AI.NavMeshObstacle>()) {
				this.GetComponent<UnityEngine.AI.NavMeshObstacle>().enabled = false;
			}
			AIAgent = (UnityEngine.AI.NavMeshAgent)this.gameObject.AddComponent(typeof(UnityEngine.AI.NavMeshAgent));
			AIAgent.stoppingDistance = AIStoppingDistance;
			AIAgent.baseOffset = AIBaseOffset;
		}
	}
	
	/// <summary>
	/// Skipped while the agent is inactive, which UpdateThirdPersonCamera causes on death. A
	/// partner targets the nearest active, living enemy. An enemy targets the nearest active,
	/// living non-enemy, which includes the player, but only within 9999 units. A character never
	/// picks itself, since its own type fails its filter.
	/// </summary>
	void UpdateAI() {
		if (AIEnabled) {

			if (GetDeadState()) {AIMode = cAIMode.quiet;}

			if (AIAgent.isActiveAndEnabled) {
				actualAITarget = null;
				switch(AIType) {
					case GenericMainCharacter.cAIType.noAI: break;
					case GenericMainCharacter.cAIType.partner: {
						float minDistance = 999999;
						for (int i=0; i < MainCharacterList.Count; ++i) {
							if (MainCharacterList[i].gameObject.activeSelf) {
								if (MainCharacterList[i].GetDeadState()==false) {
									if (MainCharacterList[i].AIType == GenericMainCharacter.cAIType.enemy) {
										float auxDist = Vector3.Distance(this.transform.position,MainCharacterList[i].transform.position);
										if (auxDist < minDistance) {
											minDistance = auxDist;
											actualAITarget = MainCharacterList[i].transform;
										}
									}
								}
							}
						}
						break;
					}
					case GenericMainCharacter.cAIType.enemy: {
						float minDistance = 9999;
						for (int i=0; i < MainCharacterList.Count; ++i) {
							if (MainCharacterList[i].gameObject.activeSelf) {
								if (MainCharacterList[i].GetDeadState()==false) {
									if (MainCharacterList[i].AIType != GenericMainCharacter.cAIType.enemy) {
										float auxDist = Vector3.Distance(this.transform.position,MainCharacterList[i].transform.position);
										if (auxDist < minDistance) {
											minDistance = auxDist;
											actualAITarget = MainCharacterList[i].transform;
										}
									}
								}
							}
						}
						break;
					}
				}
				
				if (actualAITarget) {
					// The target's height is replaced by this character's, so distances and the
					// look rotation stay horizontal.
					Vector3 targetPosition = actualAITarget.position;
					targetPosition.y = this.transform.position.y;
					float distance = Vector3.Distance(targetPosition,this.transform.position);
					if (distance < AIDistanceToDetectUs) {
						AIMode = cAIMode.attacking;
					}
					if (life <= AILifeToBecomeScared) {AIMode = cAIMode.scared;}
					switch(AIMode) {
						case cAIMode.quiet: break;
						case cAIMode.scared:
							// Flees toward a point 100 units from the target on the line through
							// this character. Example: a target 8 units away gives a point 92
							// units beyond the character. The agent turns itself here.
							Vector3 direction = (this.transform.position-targetPosition).normalized;
							AIAgent.speed = AIRunningSpeed;
							AIAgent.SetDestination(targetPosition+100*direction);
							AIAgent.updateRotation = true;
							AIAgent.Resume();
							break;
						case cAIMode.attacking:
							// Shots are requested through forceShootThisFrame; UpdateExtended
							// calls UpdateAI before UpdateWeaponStates, so the request is consumed
							// in the same update.
							if (distance < AIDistanceToShootUs) {
								float angle = Vector3.Angle(this.transform.forward,this.transform.position-targetPosition);
								if (angle > targetAngles.x && angle < targetAngles.y) {forceShootThisFrame = true;}
							}

							if (distance >= AIDistanceToRun) {
								AIAgent.speed = AIRunningSpeed;
							}else if (distance-0.5f >= AIStoppingDistance) {
								AIAgent.speed = AIWalkingSpeed;
							}else{
								AIAgent.speed = 0.0f;
								AIAgent.velocity = Vector3.zero;
								AIAgent.ResetPath();
							}
							AIAgent.SetDestination(targetPosition);
							// Agent rotation is turned off so the character keeps facing the
							// target through the Slerp below, even while moving.
							AIAgent.updateRotation = false;
							AIAgent.Resume();
							Quaternion actualRotation = Quaternion.LookRotation(targetPosition-this.transform.position);
							this.transform.rotation = Quaternion.Slerp(this.transform.rotation, actualRotation, AIRotationSpeed * Time.deltaTime);
							break;
					}	
				}else{
					// Losing the target stops the agent once, on the change to quiet, instead of
					// on every update.
					if (AIMode != cAIMode.quiet) {
						AIMode = cAIMode.quiet;
						AIAgent.speed = 0.0f;
						AIAgent.velocity = Vector3.zero;
						AIAgent.ResetPath();
					}
				}
			}
		}
	}

	/// <summary>
	/// Input settings are copied even while paused. Pause or shop mode sets the time scale to 0 and
	/// skips everything else, and HandleBulletTime restores it afterwards. The order matters: the
	/// AI requests shots before the weapon state runs, UpdateDead changes the offsets before
	/// UpdateCameraAndOthers applies them, and timers tick after the shots have set them.
	/// </summary>
	protected override void UpdateExtended() {
		UpdateInputVariables();

		if (GenericSceneConfiguration.PAUSE_MODE || GenericSceneConfiguration.SHOP_MODE) {
			Time.timeScale = 0;
		}else{


			UpdateAI();


			HandleCursor();


			HandleSpotlight();
			HandleBulletTime();
			
			HandleWeaponSelection();
				
			HandleWeaponAim();
			UpdateWeaponStates(false);
			
			HandleMainMeshMovement();
			
		
			UpdateLights();
			
			TestIfPostProcessAreAsignedToCamera();
			
			UpdateDead();

			UpdateCameraAndOthers();
			UpdateMainMeshLocalPosition();
						
			UpdateThirdPersonCamera();
			
			UpdateTimers();
			
			//Protections
			UpdateProtections();
				
			//Debug
			UpdateDebug();
		}
	}

	//Singleton compatible multiples

	public static MainCharacter Singleton = null;
	/// <summary>
	/// Static, so all instances share it; Start adds each character and OnDestroy removes it, and
	/// UpdateAI scans it for targets.
	/// </summary>
	public static List<MainCharacter> MainCharacterList = new List<MainCharacter>(); //Contiene TODOS los personajes de la escena

	/// <summary>
	/// The order matters. The base pose is stored first. The missile container must exist before
	/// the missile pool. The named children must be found before anything uses them. The weapons
	/// must exist before anything indexes weaponList. The third-person lookup must come before
	/// DisableAllShadows, which checks for it.
	/// </summary>
	public void Load() {
		if (needsToBeLoaded == false) {return;}
		needsToBeLoaded = false;

		basePosition = this.transform.position;
		baseRotation = this.transform.rotation;

		CreateContainers();

		FindSomeImportantObjects();
		
		CreateCameraAndOthersSpline();
		CreateWeapons();
		CreatePhyMisils();
		CreatePhyGrenades();
		CreatePhyBullets();
		
		LoadThirdPersonCamera();
		
		DisableAllShadows(this.transform);
		
		LoadMainMeshMovementHandle();

		LoadProtections();

		LoadAI();
		UpdateInputVariables();
	}
}


}
