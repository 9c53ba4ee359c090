/*
 * Settings popup for the player name and two input sensitivities kept in PlayerPrefs. Sliders hold
 * each value divided by its max. Yes writes the values back and updates the network player name
 * and the input manager; No discards changes.
 */
using UnityEngine;


public class OptionsPopup : PopupBase 
{	
	#region singleton
	private static OptionsPopup Instance;
	#endregion singleton

	
	private DefaultDelegate YesCallback;
	private DefaultDelegate CancelCallback;

	
	public UILabel	labelPseudo;
	public UISlider translationSlider;
	public UILabel translationValue;
	public UISlider rotationSlider;
	public UILabel rotationValue;
	public float maxTranslationValue = 2.0f;
	public float maxRotationValue = 2.0f;
		
	#region singleton
	public static OptionsPopup GetInstance() {
		if (Instance == null) {
			GameObject GO = NGUITools.AddChild(NGUIPopupRoot.go, (GameObject)Resources.Load ("Popup/OptionsPopup"));
			Instance = GO.GetComponent<OptionsPopup>();
		}
		
		return Instance;
	}
	#endregion singleton
	
	public void ShowPopup(string _message, DefaultDelegate _yesCallback, DefaultDelegate _cancelCallback)
	{
		YesCallback = _yesCallback;
		CancelCallback = _cancelCallback;		
		ShowPopup(_message);		
			
		// on récupère la valeur de la sensibilité
		float sensiTranslate = PlayerPrefs.GetFloat ("SensibiliteTranslation", 1.0f);
		// Stored values map onto the 0 to 1 slider by dividing by the max: the default 1.0 with
		// max 2.0 gives 0.5.
		translationSlider.sliderValue = sensiTranslate / maxTranslationValue;
		
		float sensiRotation = PlayerPrefs.GetFloat ("SensibiliteRotation", 1.0f);
		rotationSlider.sliderValue = sensiRotation / maxRotationValue;
		
		labelPseudo.text = PlayerPrefs.GetString ("Pseudo", "Your pseudo");
	}
	
	
	private void Yes()
	{
		PlayerPrefs.SetString ("Pseudo", labelPseudo.text);
		
		PlayerPrefs.SetFloat("SensibiliteTranslation", translationSlider.sliderValue * maxTranslationValue);
		PlayerPrefs.SetFloat("SensibiliteRotation", rotationSlider.sliderValue * maxRotationValue);
		
		// PlayerPrefs.Save flushes the preferences to storage at once instead of waiting for a
		// normal quit.
		PlayerPrefs.Save();
		PhotonNetwork.playerName = labelPseudo.text;
		DB_InputManager.Instance.UpdateSensibility();
		HidePopup();
		if (YesCallback != null) YesCallback();
	}
	
	private void No()
	{
		// Nothing is written, and the next ShowPopup reloads the stored values, so slider moves
		// made before cancelling are lost.
		HidePopup();
		if (CancelCallback != null) CancelCallback();
	}
	
	private void UpdateTranslation()
	{
		// The lower bound keeps the stored value at 0.1 or more: with max 2.0 the slider cannot go
		// below 0.05. The label shows one decimal, so slider 0.75 reads 1.5.
		translationSlider.sliderValue = Mathf.Clamp(translationSlider.sliderValue, 0.1f / maxTranslationValue, 1.0f);
		translationValue.text = (translationSlider.sliderValue * maxTranslationValue).ToString("0.0");
	}
	
	private void UpdateRotation()
	{
		rotationSlider.sliderValue = Mathf.Clamp(rotationSlider.sliderValue, 0.1f / maxRotationValue, 1.0f);
		rotationValue.text = (rotationSlider.sliderValue * maxRotationValue).ToString("0.0");
	}
	

}
