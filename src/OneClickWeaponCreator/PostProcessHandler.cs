/*
 * Applies the scene's post-processing choices to camera components found by type name. On the
 * first frame a GenericSceneConfiguration exists, each named filter is enabled or disabled once
 * from the configuration's flags. From then on, every frame, the Blur component is enabled only
 * while the game is paused. The camera used is WeAreTheMainCamera.RealCamera when set, else
 * Camera.main.
 */
namespace RALNEVAN.OneClickWeaponCreator{
using UnityEngine;

using RALNEVAN.Basics;

public class PostProcessHandler : MonoBehaviour{
	public static PostProcessHandler Singleton = null;
	
	/// <summary>
	/// Private and never set back to true, so the configured filters are applied once per instance.
	/// </summary>
	bool loadConfiguredFilters = true;
	
	// Use this for initialization
	void Start () {
		Singleton = this;
	}
	
	/// <summary>
	/// GetComponent(string) looks up the component by type name; with no camera or no such
	/// component, nothing changes.
	/// </summary>
	void EnableFilterByName(bool enableYes, string filterName){
		Camera c = Camera.main;
		if( WeAreTheMainCamera.RealCamera ) // GETTING THE REAL CAMERA
			c = WeAreTheMainCamera.RealCamera;
		if( !c )
			return;
		
		if( c && c.GetComponent(filterName) )
			(c.GetComponent(filterName) as MonoBehaviour).enabled = enableYes;
	}
	
	void Update () {
		// FindObjectOfType runs every frame, and nothing happens until a configuration object
		// exists.
		GenericSceneConfiguration tempGenericSceneConfiguration = FindObjectOfType(typeof(GenericSceneConfiguration)) as GenericSceneConfiguration;
		if( tempGenericSceneConfiguration ){
			if( loadConfiguredFilters ){
				loadConfiguredFilters = false;
				
				EnableFilterByName(tempGenericSceneConfiguration.DOFEnabled, "DepthOfField");
				EnableFilterByName(tempGenericSceneConfiguration.EdgeDetect, "EdgeDetection");
				EnableFilterByName(tempGenericSceneConfiguration.SSAO, "ScreenSpaceAmbientOcclusion");
				EnableFilterByName(tempGenericSceneConfiguration.SepiaTone, "SepiaTone");
				EnableFilterByName(tempGenericSceneConfiguration.FastBloom, "BloomOptimized");
				EnableFilterByName(tempGenericSceneConfiguration.NoiseAndGrain, "NoiseAndGrain");
				EnableFilterByName(tempGenericSceneConfiguration.GrayScale, "Grayscale");

				// Blur is switched on here, but the PAUSE_MODE check below overrides it within the
				// same frame.
				EnableFilterByName(true, "Blur");
			}

			Camera c = Camera.main;
			if( WeAreTheMainCamera.RealCamera ) // GETTING THE REAL CAMERA
				c = WeAreTheMainCamera.RealCamera;
			if( !c )
				return;
			if( c && c.GetComponent("Blur") ){
				(c.GetComponent("Blur") as MonoBehaviour).enabled = GenericSceneConfiguration.PAUSE_MODE;
			}
		}
	}
}
}
