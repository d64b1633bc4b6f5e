/*
 * Keeps several character objects in a list, with only one active at a time. Start loads each one
 * and hides all but the first; an empty list disables the handler itself. The C key or the
 * ChangeMainCharacter button cycles to the next character, but only while the current one is
 * active and the MainCharacter singleton is alive. Every frame, the active character's weapon,
 * bullets and life are copied onto the others, so a swap keeps that state.
 */
namespace RALNEVAN.OneClickWeaponCreator{
using System.Collections.Generic;
using UnityEngine;
using RALNEVAN.SpecialInput;

public class MainCharactersHandler : MonoBehaviour{
	public List<MainCharacter> MainCharactersList = new List<MainCharacter>();
	int actualIndex;

	void Start(){
		// With no characters, deactivating the object stops Update, which would otherwise index
		// into an empty list.
		if( MainCharactersList.Count <= 0 ){
			this.gameObject.SetActive(false);
		}else{
			for( int i = 0; i < MainCharactersList.Count; i++ ){
				MainCharactersList[i].Load();
				if( i > 0 )
					MainCharactersList[i].gameObject.SetActive(false);
			}
		}
	}

	void Update(){
		if( !MainCharacter.Singleton )
			return;
		if( MainCharactersList[actualIndex].gameObject.activeSelf == true &&
		    !MainCharacter.Singleton.GetDeadState() )
		{
			if( RALNEVANCrossPlatformInputManager.GetButtonUp("ChangeMainCharacter") || Input.GetKeyDown(KeyCode.C) ){
				// Every character, including the current one, gets the current pose and is then
				// hidden, so the next one appears exactly where the old one stood.
				for( int i = 0; i < MainCharactersList.Count; i++ ){
					MainCharactersList[i].transform.position = MainCharactersList[actualIndex].transform.position;
					MainCharactersList[i].transform.rotation = MainCharactersList[actualIndex].transform.rotation;
					MainCharactersList[i].transform.localPosition = MainCharactersList[actualIndex].transform.localPosition;
					MainCharactersList[i].transform.localRotation = MainCharactersList[actualIndex].transform.localRotation;
					MainCharactersList[i].gameObject.SetActive(false);
				}
				// The index wraps around: with 3 characters, index 2 becomes 3 and is reset to 0.
				actualIndex++;
				if( actualIndex >= MainCharactersList.Count )
					actualIndex = 0;
				MainCharactersList[actualIndex].ChangeCharacter();
				MainCharactersList[actualIndex].gameObject.SetActive(true);
			}
		}
		
		// This runs every frame, whether or not a swap happened, so the inactive characters always
		// mirror the active one.
		for( int i = 0; i < MainCharactersList.Count; i++ ){
			if( i != actualIndex ){
				MainCharactersList[i].SetSelectedWeapon( MainCharactersList[actualIndex].GetSelectedWeapon(), MainCharactersList[actualIndex].GetActualWeaponActualBullets() );
				MainCharactersList[i].SetLife(MainCharactersList[actualIndex].GetLife());
			}
		}
	}
}
}
