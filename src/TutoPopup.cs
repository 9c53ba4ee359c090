/*
 * Tutorial slideshow that steps through listTextures with Next and Previous buttons. When closed,
 * it calls a quit callback with a stored parameter.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TutoPopup : PopupBase 
{	
	#region singleton
	private static TutoPopup Instance;
	#endregion singleton

	//Tuto Images
	
	public string paramsTextures = "------- Textures ------";
	public List<Texture> listTextures;
	private int actualTextureIndex = -1;
	public UITexture	textureComponent;	
	
	public string paramsNGUI = "------- Composants NGUI ------";
	public GameObject btnNext;
	public GameObject btnPrevious;
	
	PopupBase.ReponseDelegate quitCallback;
	object quitParameter;

		
	#region singleton
	public static TutoPopup GetInstance() {
		if (Instance == null) {
			GameObject GO = NGUITools.AddChild(NGUIPopupRoot.go, (GameObject)Resources.Load ("Popup/TutoPopup"));
			Instance = GO.GetComponent<TutoPopup>();
		}
		
		return Instance;
	}
	#endregion singleton
	
	public void ShowPopup(string _message, PopupBase.ReponseDelegate _quitCallback, object _quitParameter)
	{	
		quitCallback = _quitCallback;
		quitParameter = _quitParameter;
		
		// Shown before the base show, so the first image and the button states are in place when
		// the popup appears.
		ShowTexture(0);
		
		base.ShowPopup(_message);
		
	}
	
	void ShowTexture(int _id)
	{
		// Negative indexes clamp to 0 and indexes past the end are ignored, so Previous on the
		// first image and Next on the last leave the image unchanged.
		_id = _id < 0 ? 0 : _id;
		// An empty list leaves the texture, the index and the buttons untouched.
		if(_id < listTextures.Count)
		{	
			actualTextureIndex = _id;
			textureComponent.mainTexture = listTextures[_id];		
			
			
			// With three textures, index 2 hides Next and index 0 hides Previous; a single texture
			// hides both.
			if(actualTextureIndex == (listTextures.Count - 1))
			{
				btnNext.SetActive(false);
			}else{
				btnNext.SetActive(true);			
			}
			
			if(actualTextureIndex == 0)
			{
				btnPrevious.SetActive(false);			
			}else{
				btnPrevious.SetActive(true);			
			}
		}
	}

	
	
	void NextTexture()
	{
		ShowTexture(actualTextureIndex + 1);
	}
	
	void PreviousTexture()
	{
		ShowTexture(actualTextureIndex - 1);
	}
	
	private void Quit()
	{
		HidePopup();
		if(quitCallback != null)
			quitCallback(quitParameter);
	}
	
}
