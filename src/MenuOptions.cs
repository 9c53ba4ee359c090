using UnityEngine;

/// <summary>
/// We can change the pseudo and the sensibility.
/// </summary>
public class MenuOptions : MonoBehaviour
{
    /// <summary>
    /// Assign from Editor : the "UILabel" field which will display the nickname.
    /// </summary>
    public UILabel nickname;

    /// <summary>
    /// Assign from Editor : the "UISlider" dedicated to the translation sensitivity choosing.
    /// </summary>
    public UISlider translationSlider;
    
	/// <summary>
	/// Assign from Editor : "UILabel" field displaying the translation sensitivity.
	/// </summary>
	public UILabel translationValue;

	/// <summary>
	/// Assign from Editor : "UISlider" dedicated to the rotation sensitivity choosing.
	/// </summary>
    public UISlider rotationSlider;

	/// <summary>
	/// Assign from Editor : "UILabel" field displaying the rotation sensitivity.
	/// </summary>
	public UILabel rotationValue;

	/// <summary>
	/// Max value (as shown in editor) the sensibility of the translation can get.
	/// </summary>
	public float maxTranslationValue = 2.0f;

	/// <summary>
	/// Max value (as shown in editor) the sensibility of the rotation can get.
	/// </summary>
	public float maxRotationValue = 2.0f;

    /// <summary>
    /// Used to return to the main menu, stil using the previous preferences.
    /// </summary>
    public void BtnBack()
    {
        MenuManager.Instance.ShowMainMenu();
    }

    /// <summary>
    /// Loads the actual presets.
    /// </summary>
    private void PresetValues()
    {
		float _translation = PlayerPrefs.GetFloat( "SensibiliteTranslation", 1 );
        // Stored values are absolute sensitivities; the slider takes a 0..1 fraction. For example,
        // 1 with a max of 2 gives 0.5.
        translationSlider.sliderValue = _translation / maxTranslationValue;

		float _rotation = PlayerPrefs.GetFloat( "SensibiliteRotation", 1 );
		rotationSlider.sliderValue = _rotation / maxRotationValue;
        nickname.text = PlayerPrefs.GetString("Pseudo", "XFWalker");
    }

    /// <summary>
    /// Save the preferences when we're done with them.
    /// </summary>
    private void SaveOptions()
    {
		PlayerPrefs.SetString( "Pseudo", nickname.text );
        // Turns the slider fraction back into a sensitivity; for example 0.75 with a max of 2
        // stores 1.5.
        PlayerPrefs.SetFloat( "SensibiliteTranslation", translationSlider.sliderValue * maxTranslationValue );
		PlayerPrefs.SetFloat( "SensibiliteRotation", rotationSlider.sliderValue * maxRotationValue );
		PlayerPrefs.Save();

        // Apply the new nickname
        PhotonNetwork.playerName = nickname.text;

        MenuManager.Instance.ShowMainMenu();
    }

    /// <summary>
    /// Limit and display the correct value for the translation sensibility.
    /// </summary>
    private void UpdateTranslation()
    {
		// The lower bound keeps the sensitivity at least 0.1; with a max of 2 that is a slider
		// value of 0.05.
		translationSlider.sliderValue = Mathf.Clamp(translationSlider.sliderValue, 0.1f / maxTranslationValue, 1);
		translationValue.text = ( translationSlider.sliderValue * maxTranslationValue ).ToString("0.0");
    }

    /// <summary>
    /// Limit and display the correct value for the rotation sensibility.
    /// </summary>
    private void UpdateRotation()
    {
        rotationSlider.sliderValue = Mathf.Clamp(rotationSlider.sliderValue, 0.1f / maxRotationValue, 1);
		rotationValue.text = ( rotationSlider.sliderValue * maxRotationValue ).ToString("0.0");
    }
}
