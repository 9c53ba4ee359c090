/*
 * Loads a requested scene in two steps, keeping the loader object alive across scene changes. It
 * first loads the intermediate scene named by sceneTempName, then loads the target asynchronously
 * while a label in that scene shows the progress as a percentage. Each LoadMap overload resets the
 * int, string and bool parameters, sets the ones it receives and starts this chain, so the target
 * scene can read them through the getters. When the target finishes, loadingDone becomes true and
 * the optional callback runs.
 */
using UnityEngine;
using System.Collections;

public class Loader : MonoBehaviour
{
	public delegate void SimpleDelegate();
	/// <summary>
	/// Invoked at the end of each completed load. It is never cleared here, so it fires again on
	/// later loads until it is replaced.
	/// </summary>
	public SimpleDelegate WhenSceneLoadedCallback;

	/// <summary>
	/// Set lazily by GetInstance, so later calls reuse the same loader.
	/// </summary>
	private	static	Loader		Instance 				= null;

	/// <summary>
	/// Holds the operation in progress: first the intermediate scene, then the target.
	/// </summary>
	private AsyncOperation 		async					= null;
	private string 				sceneToLoad				= null;
	public string				sceneTempName			= "SceneLoader";

	private bool				loadingDone				= false;

	//parameter
	private int 				intParameter;
	private bool				boolParameter;
	private string				stringParameter;

	private UILabel				lblAvancement			= null;

	//---------------------------------------
	//INIT
	//---------------------------------------
	static public Loader GetInstance()
	{
		// The first call instantiates the prefab from Resources and takes its Loader component.
		if(Instance == null)
		{
			GameObject loader = GameObject.Instantiate(Resources.Load("Prefabs/Generic/Loader")) as GameObject;
			Instance = loader.GetComponent<Loader>();
		}
		return Instance;
	}

	private void Awake() 
	{
		// Keeps this object, and the coroutines it runs, alive when the intermediate scene and
		// then the target replace the current scene.
		DontDestroyOnLoad(gameObject);
	}

	//---------------------------------------
	//LOAD
	//---------------------------------------
	private void StartLoadingMap(string _mapName)
	{
		//set name of the map
		sceneToLoad = _mapName;
		loadingDone = false;
		//start temp scene
		StartCoroutine(LoadTempScene());
	}

	public void LoadMap(string _mapName)
	{
		// Parameters that an overload does not take fall back to 0, null and false rather than
		// keeping their values from an earlier load.
		ResetParams();
		//start loading new level
		StartLoadingMap(_mapName);
	}

	public void LoadMap(string _mapName, int _intParameter)
	{
		ResetParams();
		//get parameter
		intParameter 	= _intParameter;
		//start loading new level
		StartLoadingMap(_mapName);
	}

	public void LoadMap(string _mapName, string _stringParameter)
	{
		ResetParams();
		//get parameter
		stringParameter = _stringParameter;
		//start loading new level
		StartLoadingMap(_mapName);
	}

	public void LoadMap(string _mapName, bool _boolParameter)
	{
		ResetParams();
		//get parameter
		boolParameter 	= _boolParameter;
		//start loading new level
		StartLoadingMap(_mapName);
	}

	public void LoadMap(string _mapName, int _intParameter, bool _boolParameter)
	{
		ResetParams();
		//get parameter
		intParameter 	= _intParameter; 
		boolParameter 	= _boolParameter;
		//start loading new level
		StartLoadingMap(_mapName);
	}

	public void LoadMap(string _mapName, int _intParameter, string _stringParameter)
	{
		ResetParams();
		//get parameter
		intParameter 	= _intParameter;
		stringParameter = _stringParameter;
		//start loading new level
		StartLoadingMap(_mapName);
	}

	public void LoadMap(string _mapName, string _stringParameter, bool _boolParameter)
	{
		ResetParams();
		//get parameter
		stringParameter = _stringParameter;
		boolParameter 	= _boolParameter;
		//start loading new level
		StartLoadingMap(_mapName);
	}

	public void LoadMap(string _mapName, int _intParameter, string _stringParameter, bool _boolParameter)
	{
		ResetParams();
		//get parameter
		intParameter 	= _intParameter; 
		stringParameter = _stringParameter;
		boolParameter 	= _boolParameter;

		//start loading new level
		StartLoadingMap(_mapName);
	}

	private void ResetParams()
	{
		intParameter 	= 0;
		stringParameter = null;
		boolParameter 	= false;
	}

	private IEnumerator LoadTempScene()
	{
		async = Application.LoadLevelAsync(sceneTempName);

		while (!async.isDone)
			yield return new WaitForSeconds(0.1f);

		// This runs only after the intermediate scene has fully loaded, which must contain an
		// object with this name.
		lblAvancement = GameObject.Find("lbl_Avancement").GetComponent<UILabel>();

		//start scene coroutine
		StartCoroutine(LoadNextScene());
	}

	private IEnumerator LoadNextScene()
	{
		async = Application.LoadLevelAsync(sceneToLoad);

		while (!async.isDone) 
		{
			if(lblAvancement != null)
			{
				// For example, a progress of 0.456 gives 45.6, which the "0" format rounds and
				// shows as "46%".
				lblAvancement.text = (async.progress * 100).ToString("0") + "%";
			}
			
			yield return new WaitForSeconds(0.1f);
		}

		// The label belonged to the intermediate scene, which the target has now replaced.
		lblAvancement = null;

		// Cleared again when the next load starts.
		loadingDone = true;

		if( WhenSceneLoadedCallback != null )
			WhenSceneLoadedCallback();
	}

	public bool IsLoadingDone()
	{
		return loadingDone;
	}

	//---------------------------------------
	//GETTER
	//---------------------------------------
	public string GetSceneToLoad()
	{
		return this.sceneToLoad;
	}

	public int GetIntParameter()
	{
		return this.intParameter;
	}

	public string GetStringParameter()
	{
		return this.stringParameter;
	}

	public bool GetBoolParameter()
	{
		return this.boolParameter;
	}

	public string GetActualMapName()
	{
		string mapName 	= Application.loadedLevelName;
		// If Unity reports no name for the loaded level, the last requested scene name is
		// returned.
		if(mapName == null || mapName.Equals(string.Empty))
		{
			mapName = sceneToLoad;
		}
		return mapName;
	}
}
