/*
 * Builds the scene's runtime objects and starts them in dependency order. Awake sets Photon's
 * offline mode, then instantiates the camera rig, the walking character, the tactic player and the
 * manager prefab (which contains the GUI) from Resources at named spawn points. Start then passes
 * these objects to one another: the manager gets the character and tactic player, the character
 * gets its view camera, and the GUI gets the master-client flag.
 */
using UnityEngine;

public class MarchageInit : MonoBehaviour {

    /// <summary>
    /// Must be set before any Photon use, which is why Awake sets it first; true runs Photon
    /// without a server.
    /// </summary>
    public bool offline = true;

    private NavMeshAgent_Player _navMesh;
    private MarchageManager _manager;
    private MarchageGUI _gui;
    private Tactic_Player _tacticPlayer;
    private GameObject CamParent;
    private Camera vueJoueur;

    /// Les méthodes fonctionne dans cet ordre :
    ///     Awake(Perso Marchage, Tactic Player, Marchage Manager) -> Start(Manager) -> Start(Perso Marchage)
    ///     -> Start(Gui) -> Start (Tactic Player)

    private void Awake()
    {
        PhotonNetwork.offlineMode = offline;

        // The character is created first because InitMarchageManager passes the CamParent built
        // here to DB_InputManager.
        InitPersoMarchage();
        InitTacticPlayer();
        InitMarchageManager();
    }

    private void Start()
    {
        // Important d'avoir Init manager avant le init du PersoMarchage car ce dernier appel le manager
        _manager.Init(_navMesh, _tacticPlayer);
        _navMesh.Init(vueJoueur);
        // The GUI is initialized after the manager, since Init(bool) reads
        // MarchageManager.Instance and its tactic player.
        _gui.Init(PhotonNetwork.isMasterClient);
        _navMesh.GetComponent<NetworkedPlayer>().Init();
    }

    private void InitPersoMarchage()
    {
        GameObject spawnPoint = GameObject.Find("StartPosition_PersoMarchage");
        CamParent = Instantiate(Resources.Load("Prefabs/Marchage/Camera/CamParent"),
            spawnPoint.transform.position, spawnPoint.transform.rotation) as GameObject;
        CamParent.name = "CamParent";
        // The 90/90 rotation is applied on top of the spawn point's rotation.
        CamParent.transform.Rotate(new Vector3(90, 90, 0));

        vueJoueur = CamParent.transform.FindChild("VueJoueur").camera;

        GameObject persoMarchage = Instantiate(Resources.Load("Prefabs/Marchage/Camera/PersoMarchage"),
            spawnPoint.transform.position, spawnPoint.transform.rotation) as GameObject;
        persoMarchage.name = "PersoMarchage";
        _navMesh = persoMarchage.GetComponent<NavMeshAgent_Player>();
    }

    private void InitMarchageManager()
    {
        GameObject manager = Instantiate(Resources.Load("Prefabs/Marchage/Camera/MarchageManager")) as GameObject;
        manager.name = "MarchageManager";
        _manager = manager.GetComponent<MarchageManager>();
        // The GUI lives inside the manager prefab, so its own Awake has already run by the time
        // Start calls Init on it.
        _gui = manager.GetComponentInChildren<MarchageGUI>();
        _manager.GetComponent<DB_InputManager>().Init(CamParent);
    }

    private void InitTacticPlayer()
    {
        GameObject spawnPoint = GameObject.Find("StartPosition_TacticPlayer");

        GameObject tacticPlayer = Instantiate(Resources.Load("Prefabs/Marchage/Camera/TacticPlayer"),
            spawnPoint.transform.position, spawnPoint.transform.rotation) as GameObject;
        tacticPlayer.name = "TacticPlayer";
        _tacticPlayer = tacticPlayer.GetComponent<Tactic_Player>();
    }

    private void InitChat()
    {
        ChatSync.GetInstance().gameObject.SetActive(true);
    }
}
