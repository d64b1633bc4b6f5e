/*
 * A persistent scene loader that survives scene loads. GoToLevelByIndex only queues a build index;
 * Update fades LoadingBG up to full, calls SceneManager.LoadScene, and then fades the background
 * back out. On Start it queues actualLevel, initially 1, which is also the index GoToMenu uses.
 */
namespace RALNEVAN.OneClickWeaponCreator{
using UnityEngine;
using UnityEngine.SceneManagement;
using RALNEVAN.Basics;

public class SceneConnector : MonoBehaviour{
	public static SceneConnector Singleton = null;
	
	int actualLevel = 1;
	
	bool levelToLoad;
	GameObject SceneConnectorCamera; // USE IT IF YOU NEED
	Fadeable LoadingBG;
	
	void Start(){
		DontDestroyOnLoad(transform.gameObject);
		Singleton = this;
		SceneConnectorCamera = GameObject.Find("SceneConnectorCamera");
		if( SceneConnectorCamera ) // USING IT
			SceneConnectorCamera.gameObject.SetActive(false);
		LoadingBG = GameObject.Find("LoadingBG").GetComponent<Fadeable>();
		// Loading begins as soon as the connector starts.
		GoToLevelByIndex(actualLevel);
	}
	
	public void GoToMenu(){
		GoToLevelByIndex(1);
	}

	public void GoToActualLevel(){
		GoToLevelByIndex(actualLevel);
	}

	/// <summary>
	/// Static, and it skips the fade and the tracked index entirely.
	/// </summary>
	public static void JustReloadActualScene(){
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}
	
	/// <summary>
	/// A second call before the fade completes just replaces the target index. LoadingBG is
	/// activated here so Update can start fading it.
	/// </summary>
	public void GoToLevelByIndex(int levelIndex){
		if( PostProcessHandler.Singleton )
			PostProcessHandler.Singleton.gameObject.SetActive(true);
		levelToLoad = true;
		actualLevel = levelIndex;
		LoadingBG.gameObject.SetActive(true);
	}

	void Update(){
		LoadingBG.speed = 2f;
		// The background stays active only while it has any opacity.
		LoadingBG.gameObject.SetActive(LoadingBG.GetFading() > 0f);
		if( levelToLoad ){
			LoadingBG.IncrementFading();
			if( LoadingBG.fading >= 1f ){
				SceneManager.LoadScene(actualLevel);
				levelToLoad = false;
			}
		}else{
			LoadingBG.DecrementFading();
			// Index 1 or below counts as the menu, so pause and shop mode are cleared every frame
			// while no load is pending.
			if( actualLevel <= 1 ){
				GenericSceneConfiguration.PAUSE_MODE = false;
				GenericSceneConfiguration.SHOP_MODE = false;
			}
		}
	}
}
}
