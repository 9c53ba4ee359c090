/*
 * Manages save profiles as subfolders of a SaveGames folder under the persistent data path, and
 * routes save, load and delete calls for the selected profile to an XML serializer rooted at that
 * folder. GetInstance lazily instantiates the manager from a Resources prefab. Awake builds the
 * path and serializer, then scans existing profile folders and creates one named after the current
 * map if it is absent. The selected index, set by SelectProfile and 0 until then, picks the folder
 * that every save, load and delete uses.
 */
using UnityEngine;
using System.Collections.Generic;

public class SaveProfileManager : MonoBehaviour
{
    /// <summary>
    /// Assigned only in GetInstance, not in Awake.
    /// </summary>
    private static SaveProfileManager Instance;

    private string mainDataPath;

    private XMLObjectSerializer saveManager;

    private List<string> Profiles;

    /// <summary>
    /// Index into Profiles of the selected profile.
    /// </summary>
    private int actualProfile;


    public static SaveProfileManager GetInstance()
    {
        if (Instance == null)
        {
            // Needs a prefab named SaveProfileManager under a Resources folder, carrying this
            // component.
            GameObject obj = Instantiate(Resources.Load("SaveProfileManager")) as GameObject;
            Instance = obj.GetComponent<SaveProfileManager>();
        }

        return Instance;
    }

    public void Awake()
    {
        mainDataPath = Application.persistentDataPath + "/SaveGames";

        DB_Debug.AddLog("Save profile persisant data path : " + mainDataPath);

        saveManager = new XMLObjectSerializer(mainDataPath);

        // LoadProfiles reads mainDataPath, so it must run after the path is set.
        LoadProfiles();
    }

    #region Profile
    public void CreateProfile(string _profileName)
    {
        // Duplicate names are rejected with an error log, and a name is added to the list only
        // after its folder is created without error.
        if (!Profiles.Contains(_profileName))
        {
            string path = mainDataPath + "/" + _profileName;

            try
            {
                System.IO.Directory.CreateDirectory(path);
                Profiles.Add(_profileName);
            }
            catch (System.Exception e)
            {
                DB_Debug.AddLogError("Impossible de créer le répertoire de profile : " + path + " \nError : " + e.Message);
            }
        }
        else
        {
            DB_Debug.AddLogError("This profile already exist : " + _profileName);
        }
    }

    private void LoadProfiles()
    {
        Profiles = new List<string>();

        try
        {
            if (!System.IO.Directory.Exists(mainDataPath))
            {
                System.IO.Directory.CreateDirectory(mainDataPath);
            }

            string[] directories = System.IO.Directory.GetDirectories(mainDataPath);

            for (int i = 0; i < directories.Length; i++)
            {
                // Each subfolder name becomes a profile name.
                Profiles.Add(GetFileNameOnPath(directories[i]));
            }

            // Ensures a profile named after the loaded map exists; if it is missing, CreateProfile
            // makes its folder and adds it to the list.
            if (!Profiles.Contains(Loader.GetInstance().GetActualMapName()))
            {
                CreateProfile(Loader.GetInstance().GetActualMapName() );
            }

        }
        catch (System.Exception e)
        {
            DB_Debug.AddLogError("Impossible de récupérer les profiles : " + mainDataPath + " \nError : " + e.Message);
        }

    }

    private string GetFileNameOnPath(string _globalPath)
    {
        // Splits on both separators so the last segment is returned either way; for example,
        // C:\Data/SaveGames\Map1 splits on backslash to Map1, and splitting on slash keeps Map1.
        string[] splitPath = _globalPath.Split('\\');
        string[] splitName = splitPath[splitPath.Length - 1].Split('/');

        return splitName[splitName.Length - 1];
    }

    #endregion

    #region Profile

    public List<string> GetProfiles()
    {
        return Profiles;
    }

    public List<string> SelectProfile(string _profileName)
    {
        // IndexOf gives -1 for a name that is not in the list.
        return SelectProfile(Profiles.IndexOf(_profileName));
    }

    public List<string> SelectProfile(int _profileId)
    {
        actualProfile = _profileId;

        return GetActualProfileSaveGameList();
    }

    public List<string> GetActualProfileSaveGameList()
    {
        List<string> profileSaveGames = new List<string>();

        // A failure listing this folder is logged, and the list returned is empty.
        string actualProfilePath = mainDataPath + "/" + Profiles[actualProfile];

        try
        {
            // Only files directly inside the profile folder are listed, returned as bare file
            // names.
            string[] savesPath = System.IO.Directory.GetFiles(actualProfilePath);

            for (int i = 0; i < savesPath.Length; i++)
            {
                profileSaveGames.Add(GetFileNameOnPath(savesPath[i]));
            }
        }
        catch (System.Exception e)
        {
            DB_Debug.AddLogError("Impossible de récupérer les sauvegardes : " + actualProfilePath + " \nError : " + e.Message);
        }

        return profileSaveGames;
    }

    #endregion

    #region SaveLoadGame

    public void SaveGame(string _fileName, object _datas)
    {
        DB_Debug.AddLog(Profiles[actualProfile] + "/" + _fileName);

        // The path is relative to SaveGames, because the serializer prefixes its own parent
        // folder.
        saveManager.Save(Profiles[actualProfile] + "/" + _fileName, _datas);
    }

    public T LoadGame<T>(string _fileName)
    {
        return saveManager.Load<T>(Profiles[actualProfile] + "/" + _fileName);
    }

    public void DeleteSaveGame(string _fileName)
    {
        saveManager.DeleteXML(Profiles[actualProfile] + "/" + _fileName);
    }

    #endregion
}
