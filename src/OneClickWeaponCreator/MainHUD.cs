/*
 * Drives the in-game HUD. In Awake it locates named scene and child objects, hides the optional
 * panels, and pushes the saved mouse sensitivity into the sliders and the first-person controller.
 * Each frame, Update handles pause, reload and menu input and fades the mission texts by their
 * timers. When a MainCharacter singleton exists, it also refreshes the life and bullet texts, the
 * damage overlay, the crosshair, the bullet-time indicator, the blinking messages and the
 * automatic reload after death. Other scripts reach it through Singleton to show messages, mission
 * texts, scores and strikes.
 */
namespace RALNEVAN.OneClickWeaponCreator{
using UnityEngine;
using UnityEngine.UI;
using RALNEVAN.Basics;
using RALNEVAN.Characters.FirstPerson;
using RALNEVAN.SpecialInput;


public class MainHUD : MonoBehaviour{
	/// <summary>
	/// Assigned in Awake, so the last HUD to wake is the one every caller reaches.
	/// </summary>
	public static MainHUD Singleton = null;

	bool crosshairAllowed = true;
	/// <summary>
	/// Write-only; Update combines it with the aim state to decide whether the crosshair shows.
	/// </summary>
	public bool CrosshairAllowed{ set{ crosshairAllowed = value; } }

	#region LOADED
	GenericCrosshair MainCrosshair;
	Fadeable StrokeBG;
	Fadeable BlackBG;
	[HideInInspector]
	public Fadeable WaveBG;
	Text LifeText;
	Text BulletText;
	Text BasicMessage;
	Text SecondaryMessage;
	/// <summary>
	/// The counters hold seconds left to display; the blink accumulators cycle from 0 to 0.5 s.
	/// </summary>
	float basicMessageCounter;
	float basicMessageBlink;
	float secondaryMessageCounter;
	float secondaryMessageBlink;
	
	Fadeable BulletTimeIdentifier;
	
	GameObject OptionsMenu;
	[HideInInspector]
	public GameObject PlayerButtons;
	[HideInInspector]
	public GameObject CarButtons;
	[HideInInspector]
	public GameObject AirButtons;
	[HideInInspector]
	public Slider XSensitibitySlider;
	[HideInInspector]
	public Slider YSensitibitySlider;
	
	#endregion

	void Awake(){
		Singleton = this;
		// Must run before the sliders and controller below read ConfigSaver.Singleton.parameters.
		ConfigSaver.LoadIfNotExists();
		#region LOADED
		// These required objects are looked up without null checks, so a missing one throws here;
		// GameObject.Find only returns active objects.
		MainCrosshair = GameObject.Find("MainCrosshair").GetComponent<GenericCrosshair>();
		StrokeBG = GameObject.Find("StrokeBG").GetComponent<Fadeable>();
		// The strike overlay starts fully transparent; NewStrike and death raise it later.
		StrokeBG.fading = 0f;
		// WaveBG is optional. Its Image is enabled before the object is hidden, so a later
		// SetActive(true) shows it straight away.
		if( GameObject.Find("WaveBG") ){
			WaveBG = GameObject.Find("WaveBG").GetComponent<Fadeable>();
			WaveBG.GetComponent<Image>().enabled = true;
			WaveBG.gameObject.SetActive(false);
		}
		BlackBG = GameObject.Find("BlackBG").GetComponent<Fadeable>();
		LifeText = GameObject.Find("LifeText").GetComponent<Text>();
		BulletText = GameObject.Find("BulletText").GetComponent<Text>();
		BulletTimeIdentifier = BasicFunctions.GetTransformInChildsByName(transform, "BulletTimeIdentifier").GetComponent<Fadeable>();
		BasicMessage = BasicFunctions.GetTransformInChildsByName(transform, "BasicMessage").GetComponent<Text>();
		BasicMessage.enabled = false;
		if( BasicFunctions.GetTransformInChildsByName(transform, "SecondaryMessage") ){
			SecondaryMessage = BasicFunctions.GetTransformInChildsByName(transform, "SecondaryMessage").GetComponent<Text>();
			SecondaryMessage.enabled = false;
		}
		// OptionsMenu must be active in the scene to be found; it is then hidden, and
		// HandleOptions shows it according to PAUSE_MODE.
		OptionsMenu = GameObject.Find("OptionsMenu");
		if( OptionsMenu ){
			OptionsMenu.GetComponent<Canvas>().enabled = true;
			OptionsMenu.gameObject.SetActive(false);
		}
		PlayerButtons = BasicFunctions.GetGameObjectInChildsByName(transform, "PlayerButtons");
		CarButtons = BasicFunctions.GetGameObjectInChildsByName(transform, "CarButtons");
		AirButtons = BasicFunctions.GetGameObjectInChildsByName(transform, "AirButtons");
		// Only the car and air button sets start hidden; PlayerButtons keeps its scene state.
		if( CarButtons )
			CarButtons.SetActive(false);
		if( AirButtons )
			AirButtons.SetActive(false);
		if( BasicFunctions.GetTransformInChildsByName(transform, "XSensitibitySlider") ){
			XSensitibitySlider = BasicFunctions.GetTransformInChildsByName(transform, "XSensitibitySlider").GetComponent<Slider>();
			XSensitibitySlider.value = ConfigSaver.Singleton.parameters.actualXSensitibity;
		}
		
		if( BasicFunctions.GetTransformInChildsByName(transform, "YSensitibitySlider") ){
			YSensitibitySlider = BasicFunctions.GetTransformInChildsByName(transform, "YSensitibitySlider").GetComponent<Slider>();
			YSensitibitySlider.value = ConfigSaver.Singleton.parameters.actualYSensitibity;
		}
		
		// The saved sensitivity reaches the controller even when no slider exists.
		RALNEVANFirstPersonController.XSENSITIBITY = ConfigSaver.Singleton.parameters.actualXSensitibity;
		RALNEVANFirstPersonController.YSENSITIBITY = ConfigSaver.Singleton.parameters.actualYSensitibity;
		
		LoadMissionTexts();
		LoadScoreTexts();
		
		#endregion
	}
	
	#region LOAD_SCORES
	bool scoreHUDExists;
	Text ScoreText;
	void LoadScoreTexts(){
		// The score HUD is optional and keyed on ScoreText; once ScoreText exists, ScoresContainer
		// is assumed to exist too.
		if( !BasicFunctions.GetTransformInChildsByName(transform, "ScoreText") )
			return;
		ScoreText = BasicFunctions.GetTransformInChildsByName(transform, "ScoreText").GetComponent<Text>();
				
		scoreHUDExists = true;
		
		Transform container = BasicFunctions.GetTransformInChildsByName(transform, "ScoresContainer");
		container.localPosition = Vector3.zero;
	}
	
	void UpdateScoreTexts(){
		if( scoreHUDExists ){
		}
	}
	
	/// <summary>
	/// Without a ScoreText this does nothing.
	/// </summary>
	public void SetScoreText(string t){
		if( ScoreText )
			ScoreText.text = t;
	}
	#endregion
	
	#region LOAD_MISSIONS
	bool missionHUDExists;
	Text MissionDescriptionText;
	RawImage MissionDescriptionBG;
	Image MissionStartingButton;
	Text MissionMinimalInformationText;
	Text MisisionSpecificInformationText;
	float MissionDescriptionTextTimer;
	float MissionMinimalInformationTextTimer;
	float MisisionSpecificInformationTextTimer;
	void LoadMissionTexts(){
		// All five mission elements must exist, otherwise missionHUDExists stays false and
		// UpdateMissionTexts skips its work; each element must also carry a NormalMaterial.
		if( !BasicFunctions.GetTransformInChildsByName(transform, "MissionDescriptionText") )
			return;
		if( !BasicFunctions.GetTransformInChildsByName(transform, "MissionDescriptionBG") )
			return;
		if( !BasicFunctions.GetTransformInChildsByName(transform, "MissionStartingButton") )
			return;
		if( !BasicFunctions.GetTransformInChildsByName(transform, "MissionMinimalInformationText") )
			return;
		if( !BasicFunctions.GetTransformInChildsByName(transform, "MisisionSpecificInformationText") )
			return;
		// Every mission element starts invisible (Fading 0) and inactive until its timer is set.
		MissionDescriptionText = BasicFunctions.GetTransformInChildsByName(transform, "MissionDescriptionText").GetComponent<Text>();
		MissionDescriptionText.GetComponent<NormalMaterial>().Fading = 0f;
		MissionDescriptionText.gameObject.SetActive(false);
		
		MissionDescriptionBG = BasicFunctions.GetTransformInChildsByName(transform, "MissionDescriptionBG").GetComponent<RawImage>();
		MissionDescriptionBG.GetComponent<NormalMaterial>().Fading = 0f;
		MissionDescriptionBG.gameObject.SetActive(false);
		
		MissionStartingButton = BasicFunctions.GetTransformInChildsByName(transform, "MissionStartingButton").GetComponent<Image>();
		MissionStartingButton.GetComponent<NormalMaterial>().Fading = 0f;
		MissionStartingButton.gameObject.SetActive(false);
		
		MissionMinimalInformationText = BasicFunctions.GetTransformInChildsByName(transform, "MissionMinimalInformationText").GetComponent<Text>();
		MissionMinimalInformationText.GetComponent<NormalMaterial>().Fading = 0f;
		MissionMinimalInformationText.gameObject.SetActive(false);
		
		MisisionSpecificInformationText = BasicFunctions.GetTransformInChildsByName(transform, "MisisionSpecificInformationText").GetComponent<Text>();
		MisisionSpecificInformationText.GetComponent<NormalMaterial>().Fading = 0f;
		MisisionSpecificInformationText.gameObject.SetActive(false);
		
		missionHUDExists = true;
		
		Transform container = BasicFunctions.GetTransformInChildsByName(transform, "MissionsContainer");
		container.localPosition = Vector3.zero;
	}
	
	/// <summary>
	/// Each element fades in while its timer is positive and out otherwise, by 4 × deltaTime per
	/// frame, and stays active only while Fading &gt; 0. The description timer also drives the
	/// background and the starting button. For example, a time of 3 shows the description for about
	/// 3 s and then fades it out. Timers keep falling below zero; only their sign matters.
	/// </summary>
	void UpdateMissionTexts(){
		if( missionHUDExists ){
			MissionDescriptionText.GetComponent<NormalMaterial>().SetFadingByState((MissionDescriptionTextTimer > 0f), 4f * Time.deltaTime);
			MissionDescriptionBG.GetComponent<NormalMaterial>().SetFadingByState((MissionDescriptionTextTimer > 0f), 4f * Time.deltaTime);
			MissionStartingButton.GetComponent<NormalMaterial>().SetFadingByState((MissionDescriptionTextTimer > 0f), 4f * Time.deltaTime);
			
			MissionDescriptionText.gameObject.SetActive(MissionDescriptionText.GetComponent<NormalMaterial>().Fading > 0f);
			MissionDescriptionBG.gameObject.SetActive(MissionDescriptionBG.GetComponent<NormalMaterial>().Fading > 0f);
			MissionStartingButton.gameObject.SetActive(MissionStartingButton.GetComponent<NormalMaterial>().Fading > 0f);
			
			MissionMinimalInformationText.GetComponent<NormalMaterial>().SetFadingByState((MissionMinimalInformationTextTimer > 0f), 4f * Time.deltaTime);
			MissionMinimalInformationText.gameObject.SetActive(MissionMinimalInformationText.GetComponent<NormalMaterial>().Fading > 0f);
			
			MisisionSpecificInformationText.GetComponent<NormalMaterial>().SetFadingByState((MisisionSpecificInformationTextTimer > 0f), 4f * Time.deltaTime);
			MisisionSpecificInformationText.gameObject.SetActive(MisisionSpecificInformationText.GetComponent<NormalMaterial>().Fading > 0f);
			
			MissionDescriptionTextTimer -= Time.deltaTime;
			MissionMinimalInformationTextTimer -= Time.deltaTime;
			MisisionSpecificInformationTextTimer -= Time.deltaTime;
		}
	}
	
	/// <summary>
	/// These Show methods set the text and timer without checking missionHUDExists, so they require
	/// the mission HUD to have loaded.
	/// </summary>
	public void ShowMissionDescriptionText(string text, float time){
		MissionDescriptionText.text = text;
		MissionDescriptionTextTimer = time;
	}
	public void ShowMissionMinimalInformationText(string text, float time){
		MissionMinimalInformationText.text = text;
		MissionMinimalInformationTextTimer = time;
	}
	public void ShowMisisionSpecificInformationText(string text, float time){
		MisisionSpecificInformationText.text = text;
		MisisionSpecificInformationTextTimer = time;
	}
	#endregion
	
	/// <summary>
	/// Seconds left before the scene reloads after death. Update resets it every frame to the
	/// character's own value unless the character is dead with auto reload on.
	/// </summary>
	float timeBeforeAutoReloadSceneOnDead = 24f;
	
	/// <summary>
	/// Escape or Pause first sets PAUSE_MODE. Pressing it again while paused goes to the menu and
	/// clears pause and shop, rather than resuming.
	/// </summary>
	void HandleOptions(){
		if( Input.GetKeyDown(KeyCode.Escape) || 
			RALNEVANCrossPlatformInputManager.GetButtonUp("Pause") 
		){
			if( GenericSceneConfiguration.PAUSE_MODE ){
				if( SceneConnector.Singleton ){
					SceneConnector.Singleton.GoToMenu();
				}else{
					Debug.Log("NOTE: There is no SceneConnector");
				}
				GenericSceneConfiguration.PAUSE_MODE = false;
				GenericSceneConfiguration.SHOP_MODE = false;
			}else{
				GenericSceneConfiguration.PAUSE_MODE = true;
			}
		}
		
		if( OptionsMenu )
			OptionsMenu.gameObject.SetActive(GenericSceneConfiguration.PAUSE_MODE);

		// Reload goes through SceneConnector, with its fade and level index, when one exists;
		// otherwise the active scene is reloaded directly.
		if( Input.GetKeyDown(KeyCode.R) || 
			RALNEVANCrossPlatformInputManager.GetButtonUp("ReloadScene")
		){
			if( SceneConnector.Singleton ){
				SceneConnector.Singleton.GoToActualLevel();
			}else{
				SceneConnector.JustReloadActualScene();
			}
		}

		// Return or ContinueToGame resumes only while paused, clearing shop mode too.
		if( GenericSceneConfiguration.PAUSE_MODE && 
			( Input.GetKeyDown(KeyCode.Return) ||
			RALNEVANCrossPlatformInputManager.GetButtonUp("ContinueToGame")
			) )
		{ 
			Debug.Log("ContinueToGame");
			GenericSceneConfiguration.PAUSE_MODE = false;
			GenericSceneConfiguration.SHOP_MODE = false;
		}
		
		if( GenericSceneConfiguration.PAUSE_MODE && 
			RALNEVANCrossPlatformInputManager.GetButtonUp("BackToMenu") )
		{
			Debug.Log("BackToMenu");
			GenericSceneConfiguration.PAUSE_MODE = false;
			GenericSceneConfiguration.SHOP_MODE = false;
			if( SceneConnector.Singleton ){
				SceneConnector.Singleton.GoToMenu();
			}else{
				Debug.Log("NOTE: There is no SceneConnector");
			}
		}
		
		// Syncing sensitivity only happens while a character is present.
		if( !MainCharacter.Singleton )
			return;
		
		// Slider values are copied into the config every frame. The config is saved only when they
		// differ from the controller statics, which are then updated, so each change is written
		// once.
		if( XSensitibitySlider )
			ConfigSaver.Singleton.parameters.actualXSensitibity = XSensitibitySlider.value;
		if( YSensitibitySlider )
			ConfigSaver.Singleton.parameters.actualYSensitibity = YSensitibitySlider.value;
		if( 
		    RALNEVANFirstPersonController.XSENSITIBITY != ConfigSaver.Singleton.parameters.actualXSensitibity ||
		    RALNEVANFirstPersonController.YSENSITIBITY != ConfigSaver.Singleton.parameters.actualYSensitibity
		){
			RALNEVANFirstPersonController.XSENSITIBITY = ConfigSaver.Singleton.parameters.actualXSensitibity;
			RALNEVANFirstPersonController.YSENSITIBITY = ConfigSaver.Singleton.parameters.actualYSensitibity;
			ConfigSaver.Singleton.SaveConfig();
		}
	}
	
	/// <summary>
	/// Puts the overlay at full strength; Update then fades it down while the character is alive,
	/// giving a flash.
	/// </summary>
	public void NewStrike(){
		StrokeBG.fading = 1f;
	}
	
	public void ShowBasicMessage(string text, float time){
		basicMessageCounter = time;
		BasicMessage.text = text;
	}
	
	/// <summary>
	/// SecondaryMessage is optional in Awake, so this requires it to exist.
	/// </summary>
	public void ShowSecondaryMessage(string text, float time){
		secondaryMessageCounter = time;
		SecondaryMessage.text = text;
	}

	/// <summary>
	/// A message is visible only in the second half of each 0.5 s blink cycle while its counter is
	/// positive; a time of 2 gives about four flashes. The counter is clamped to 0 before
	/// subtracting, so it settles at −deltaTime instead of drifting further negative.
	/// </summary>
	void UpdateMessages(){
		BasicMessage.enabled = ( basicMessageCounter > 0f && basicMessageBlink > 0.25f );
		basicMessageBlink += Time.deltaTime;
		if( basicMessageBlink > 0.5f )
			basicMessageBlink = 0f;
		if( basicMessageCounter <= 0f )
			basicMessageCounter = 0f;
		basicMessageCounter -= Time.deltaTime;
		
		// The secondary counters still advance when the text object is absent.
		if( SecondaryMessage )
			SecondaryMessage.enabled = ( secondaryMessageCounter > 0f && secondaryMessageBlink > 0.25f );
		secondaryMessageBlink += Time.deltaTime;
		if( secondaryMessageBlink > 0.5f )
			secondaryMessageBlink = 0f;
		if( secondaryMessageCounter <= 0f )
			secondaryMessageCounter = 0f;
		secondaryMessageCounter -= Time.deltaTime;
	}
	
	void Update(){
	
		HandleOptions();
		
		UpdateMissionTexts();
		UpdateScoreTexts();
		
		if( MainCharacter.Singleton ){ 
			// The overlay fades up at speed 2 while the character is dead and fades down
			// otherwise.
			StrokeBG.speed = 2f;
			if( MainCharacter.Singleton.GetDeadState() )
				StrokeBG.IncrementFading();
			else
				StrokeBG.DecrementFading();
			BlackBG.fading = 0.7f;
			
			
			// Life is truncated toward zero for display, so 99.8 shows as 99.
			LifeText.text = ((int)MainCharacter.Singleton.GetLife()).ToString();
			BulletText.text = MainCharacter.Singleton.GetActualWeaponActualBullets().ToString() 
				+ "/" + MainCharacter.Singleton.GetActualWeaponMaxBullets().ToString();
			
			UpdateMessages();
			
			// The crosshair hides while aiming in first person and otherwise follows
			// crosshairAllowed.
			bool master = true;
			if( MainCharacter.Singleton && MainCharacter.Singleton.AimEnabled 
				&& !MainCharacter.Singleton.ThirdPersonCameraEnabled 
			)
				master = false;
			
			MainCrosshair.gameObject.SetActive(master && crosshairAllowed);
			
			// Bullet-time power is scaled from 0–100 to 0–1 for the indicator; 50 gives 0.5.
			float p = MainCharacter.Singleton.GetBulletTimePower() / 100f;
			BulletTimeIdentifier.SetFading(p);
			
			// While the character is dead with auto reload on, the countdown runs and reloads the
			// active scene directly once it reaches 0 or below. It keeps counting down, and
			// reloading, until the scene actually changes.
			if( MainCharacter.Singleton.autoReloadSceneOnDead && MainCharacter.Singleton.GetDeadState() ){
				if( timeBeforeAutoReloadSceneOnDead <= 0f )
					SceneConnector.JustReloadActualScene();
				timeBeforeAutoReloadSceneOnDead -= Time.deltaTime;
			}else{
				timeBeforeAutoReloadSceneOnDead = MainCharacter.Singleton.timeBeforeAutoReloadSceneOnDead;
			}
		}
	}
}
}
