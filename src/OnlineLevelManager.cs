/*
 * Drives an IMGUI map shop screen. It loads map data through GameData, then connects to the shop
 * and then fetches the inventory, each step started by the success callback of the step before,
 * and it draws the map grid once the inventory arrives. A Reachable or Free map is downloaded as
 * an asset bundle, and then Loader is asked to load its scene. A Buy map goes through a yes/no
 * popup to a purchase. Any failure in the load chain replaces the grid with a Refresh button that
 * restarts the chain. While one of the three popups is shown, guiUsable is cleared and clicks are
 * ignored.
 */
using UnityEngine;

public class OnlineLevelManager : MonoBehaviour
{
    GameData Data;
    AssetBundleDownloader AssetDownloader;
    OnlineTextureManager TexturesManager;
    YesNoPopup YesNoValidation;
    SimplePopup Popup;
    ValidationPopup ValidPopup;

    /// <summary>
    /// Set by any failure in the load chain; OnGUI then shows Refresh instead of the grid, and
    /// Refresh clears it.
    /// </summary>
    bool getError = false;
    string errorMessage = "";

    /// <summary>
    /// Becomes true only when the shop inventory arrives, the last step of the load chain.
    /// </summary>
    bool dataLoaded = false;
    /// <summary>
    /// While set, OnGUI rewrites the progress popup every frame instead of drawing the grid;
    /// cleared by Refresh and on download failure.
    /// </summary>
    bool mapDownloading = false;
    OnlineLevelData downloadingMap = null;

    Vector2 scrollBarPosition = Vector2.zero;


    public string paramsGUI = "------- GUI -------";
    /// <summary>
    /// False while any of the three watched popups is shown; every click handler checks it.
    /// </summary>
    bool guiUsable = true;

    public GUIStyle guiFond1 = new GUIStyle();
    public GUIStyle guiFond2 = new GUIStyle();
    /// <summary>
    /// Holds fractions of the screen, not pixels: x and width are scaled by Screen.width, and y and
    /// height by Screen.height.
    /// </summary>
    public Rect tailleFond2 = new Rect();

    /// <summary>
    /// Maps per grid line; DrawMenuList divides by it, and zero makes its integer line count throw.
    /// </summary>
    public int nbrElementLigne = 3;
    public GUIStyle guiFondTexte = new GUIStyle();
    public GUIStyle guiLocked = new GUIStyle();
    public GUIStyle guiPrix = new GUIStyle();
    public GUIStyle guiBtnRetour = new GUIStyle();
    public GUIStyle styleNew = new GUIStyle();
    public GUIStyle guiBtnRefresh = new GUIStyle();

    // Use this for initialization
    void Awake()
    {
        Data = GameData.GetInstance();
        AssetDownloader = AssetBundleDownloader.GetInstance();
        TexturesManager = OnlineTextureManager.GetInstance();
        YesNoValidation = YesNoPopup.GetInstance();
        Popup = SimplePopup.GetInstance();
        ValidPopup = ValidationPopup.GetInstance();

        // Without the loader's boolean parameter the splash screen is activated with Refresh as
        // its callback; otherwise loading starts at once.
        if (!Loader.GetInstance().GetBoolParameter())
            SplashScreen.GetInstance().Active(Refresh);
        else
            Refresh();
    }

    /// <summary>
    /// Handlers are attached only while enabled, so results that arrive while disabled are not
    /// seen.
    /// </summary>
    void OnEnable()
    {
        InitEvents();
        InitDownloaderEvents();
        InitPopup();
    }

    void OnDisable()
    {
        ResetEvents();
        ResetDownloaderEvents();
        ResetPopup();
    }

    /// <summary>
    /// Starts the chain of XML, then shop connection, then inventory. Clearing the flags first
    /// hides both the grid and the Refresh button until the chain ends.
    /// </summary>
    void Refresh()
    {
        getError = false;
        dataLoaded = false;
        downloadingMap = null;
        mapDownloading = false;

        Data.LoadXML();
    }

    void LogLoadingError(string _message)
    {
        DB_Debug.AddLogError(_message);

        getError = true;
    }

    //---------------------------------------
    //---  Initialization
    //---------------------------------------
    void InitEvents()
    {
        Data.XMLLoadedCallback += XMLLoadSuccess;
        Data.XMLFailLoadingCallback += XMLLoadFail;

        Data.shopConnectionSuccessedCallback += ShopConnectionSuccess;
        Data.shopConnectionFailedCallback += ShopConnectionFail;

        Data.getInventorySuccessedCallback += ShopGetInventorySuccess;
        Data.getInventoryFailedCallback += ShopGetInventoryFail;

        Data.purchaseSuccessedCallback += ShopPurchaseMapSuccess;
        Data.purchaseFailedCallback += ShopPurchaseMapFail;
    }

    void ResetEvents()
    {
        Data.XMLLoadedCallback -= XMLLoadSuccess;
        Data.XMLFailLoadingCallback -= XMLLoadFail;

        Data.shopConnectionSuccessedCallback -= ShopConnectionSuccess;
        Data.shopConnectionFailedCallback -= ShopConnectionFail;

        Data.getInventorySuccessedCallback -= ShopGetInventorySuccess;
        Data.getInventoryFailedCallback -= ShopGetInventoryFail;

        Data.purchaseSuccessedCallback -= ShopPurchaseMapSuccess;
        Data.purchaseFailedCallback -= ShopPurchaseMapFail;
    }

    /// <summary>
    /// Map textures start downloading as soon as the XML lists the maps, alongside the shop
    /// connection.
    /// </summary>
    void XMLLoadSuccess()
    {
        Data.InitShopConnection();
        InitMapTextures();
        DB_Debug.AddLogError("Loading datas, please wait...");

    }

    void XMLLoadFail(string _error)
    {
        LogLoadingError(_error);
    }

    void ShopConnectionSuccess()
    {
        Data.GetShopInventory();
    }

    void ShopConnectionFail(string _error)
    {
        LogLoadingError("Can't connect to the shop. \n\n Error : " + _error);
    }

    void ShopGetInventorySuccess()
    {
        DB_Debug.AddLog("Shop get inventory");
        dataLoaded = true;
    }

    void ShopGetInventoryFail(string _error)
    {
        LogLoadingError("Can't access purchase datas. \n\n Error : " + _error);
    }

    void ShopPurchaseMapSuccess(OnlineLevelData _map)
    {
        Popup.HidePopup();

        ValidPopup.ShowPopup("Congratulation! \n\n You successfully buy the map " + _map.Name + "!");
    }

    void ShopPurchaseMapFail(string _error)
    {
        Popup.HidePopup();
        ValidPopup.ShowPopup("Can't buy the map. \n\n Error : " + _error);
    }

    void InitDownloaderEvents()
    {
        AssetDownloader.failEvent += DownloadLevelFail;
        AssetDownloader.successEvent += DownloadLevelSuccess;
    }

    void ResetDownloaderEvents()
    {
        AssetDownloader.failEvent -= DownloadLevelFail;
        AssetDownloader.successEvent -= DownloadLevelSuccess;
    }

    void StartDownloadMap(OnlineLevelData _Level)
    {
        DB_Debug.AddLog("Downloading map " + _Level.Name + " URL : " + _Level.URLMap);

        mapDownloading = true;
        downloadingMap = _Level;
        Popup.ShowPopup("Downloading map " + downloadingMap.Name);

        AssetDownloader.LoadMap(_Level.URLMap, _Level.Version);
    }

    /// <summary>
    /// mapDownloading is not cleared here, so OnGUI keeps drawing the progress popup afterwards.
    /// </summary>
    void DownloadLevelSuccess()
    {
        Popup.ShowPopup("Map : " + downloadingMap.Name + " loaded!");

        StartMap(downloadingMap.Scene);
    }

    void DownloadLevelFail(string _error)
    {
        mapDownloading = false;
        Popup.HidePopup();
        ValidPopup.ShowPopup("Can't download the map " + downloadingMap.Name + " version : " + downloadingMap.Version + ". \n\n Error : " + _error);
    }


    void InitPopup()
    {
        YesNoValidation.PopupShown += PopupAppear;
        YesNoValidation.PopupHiden += PopupDisappear;
        Popup.PopupShown += PopupAppear;
        Popup.PopupHiden += PopupDisappear;
        ValidPopup.PopupShown += PopupAppear;
        ValidPopup.PopupHiden += PopupDisappear;
    }

    void ResetPopup()
    {
        YesNoValidation.PopupShown -= PopupAppear;
        YesNoValidation.PopupHiden -= PopupDisappear;
        Popup.PopupShown -= PopupAppear;
        Popup.PopupHiden -= PopupDisappear;
        ValidPopup.PopupShown -= PopupAppear;
        ValidPopup.PopupHiden -= PopupDisappear;
    }

    void PopupAppear()
    {
        guiUsable = false;
    }

    void PopupDisappear()
    {
        guiUsable = true;
    }

    /// <summary>
    /// Registers every map's texture under its Name, the key GetTexture uses in the grid.
    /// </summary>
    void InitMapTextures()
    {
        for (int i = 0; i < Data.onlineMaps.Count; i++)
        {
            TexturesManager.RegisterAndDownload(Data.onlineMaps[i].Name, Data.onlineMaps[i].URLTexture);
        }
    }



    //--------------------------------------------
    //-------- Update / Ongui --------------------
    //--------------------------------------------
    bool IsGUIUsable()
    {
        return guiUsable;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            Quit();
    }

    void OnGUI()
    {
        GUI.Label(new Rect(0, 0, Screen.width, Screen.height), "", guiFond1);
        GUI.Label(new Rect(Screen.width * tailleFond2.x, Screen.height * tailleFond2.y, Screen.width * tailleFond2.width, Screen.height * tailleFond2.height), "", guiFond2);

        // States are drawn in priority order: an error hides the grid even after the data loaded,
        // and a download in progress hides it too.
        if (getError)
        {
            if (GUI.Button(new Rect(Screen.width * 0.3f, Screen.height * 0.65f, Screen.width * 0.15f, Screen.width * 0.15f / 4), "Refresh", guiBtnRefresh))
            {
                if (IsGUIUsable())
                {
                    Refresh();
                }
            }
        }
        else if (mapDownloading)
        {
            // Downloader progress is shown rounded to a whole percent, for example 42.6 as 43%.
            Popup.ShowPopup("Loading online content... \n\n " + downloadingMap.Name + " \n\n " + AssetDownloader.GetAvancement().ToString("0") + "%");
        }
        else if (dataLoaded)
        {
            DrawMenuList();
        }

        // The quit button is drawn in every state and centred: its width is 20% of the screen,
        // starting at half the screen minus half that width.
        if (GUI.Button(new Rect(Screen.width / 2 - Screen.width * 0.2f / 2, Screen.height * 0.935f, Screen.width * 0.2f, Screen.width * 0.05f), "", guiBtnRetour))
        {
            if (IsGUIUsable())
            {
                YesNoValidation.ShowPopup("Do you really want to quit?", QuitPopup, this);
            }
        }
    }

    /// <summary>
    /// Lays out the maps in a scrolled group inside the second background, at 90% of its size. Each
    /// cell is the group width divided by nbrElementLigne, the button takes 95% of a cell, and
    /// lines are 75% of a cell apart. With a 900-pixel group and 3 per line, cells are 300 wide and
    /// posX reaches 900 after the third map; that passes 810, so the next map starts a new line.
    /// </summary>
    void DrawMenuList()
    {
        float largeurGroup = tailleFond2.width * Screen.width * 0.9f;
        float hauteurGroup = tailleFond2.height * Screen.height * 0.9f;

        GUI.BeginGroup(new Rect(tailleFond2.x * Screen.width + tailleFond2.width * Screen.width * 0.05f,
                                tailleFond2.y * Screen.height + tailleFond2.height * Screen.height * 0.06f,
                                largeurGroup, hauteurGroup));

        float tailleIlot = largeurGroup / nbrElementLigne;
        // Integer division: 7 maps at 3 per line give 7 / 3 + 1 = 3 lines of scroll height.
        int ligne = Data.onlineMaps.Count / nbrElementLigne + 1;

        scrollBarPosition = GUI.BeginScrollView(new Rect(0, 0, largeurGroup, hauteurGroup * 0.98f), scrollBarPosition, new Rect(0, 0, largeurGroup * 0.9f, tailleIlot * 0.75f * ligne), false, false);

        float posX = 0;
        float posY = 0;
        for (int i = 0; i < Data.onlineMaps.Count; i++)
        {
            OnlineLevelData _Level = Data.onlineMaps[i];
            GUIStyle texture = new GUIStyle();

            texture.normal.background = TexturesManager.GetTexture(_Level.Name);


            // Price and Coming soon captions are drawn only after the map's own texture has
            // replaced the waiting texture, compared by texture name.
            bool showItem = false;
            if (texture.normal.background.name != TexturesManager.waitingTexture.name)
            {
                showItem = true;
            }

            // Reachable and Free maps download on click and Buy maps ask to be bought; Coming maps
            // are drawn greyed and take no clicks.
            if (_Level.State == OnlineLevelData.LevelDataState.Reachable || _Level.State == OnlineLevelData.LevelDataState.Free)
            {
                if (GUI.Button(new Rect(posX, posY, tailleIlot * 0.95f, tailleIlot * 0.7f), "", texture))
                {
                    if (IsGUIUsable())
                    {
                        StartDownloadMap(_Level);
                    }
                }
            }
            else if (_Level.State == OnlineLevelData.LevelDataState.Buy)
            {
                if (GUI.Button(new Rect(posX, posY, tailleIlot * 0.95f, tailleIlot * 0.7f), "", texture))
                {
                    if (IsGUIUsable())
                    {
                        WantToBuyMap(_Level);
                    }
                }

                if (showItem)
                {
                    float widthDisplayText = tailleIlot * 0.8f;
                    float heightDisplayText = tailleIlot * 0.2f;

                    GUI.BeginGroup(new Rect(posX + tailleIlot * 0.07f, posY + tailleIlot * 0.01f, widthDisplayText, heightDisplayText));
                    GUI.Label(new Rect(0, 0, widthDisplayText, heightDisplayText), "", guiFondTexte);
                    GUI.Label(new Rect(0, 0, widthDisplayText, heightDisplayText), "Buy for " + _Level.Price, guiPrix);
                    GUI.EndGroup();
                }

            }
            else if (_Level.State == OnlineLevelData.LevelDataState.Coming)
            {
                // GUI.color tints every later IMGUI call, so it goes back to white right after
                // this one label.
                GUI.color = Color.grey;
                GUI.Label(new Rect(posX, posY, tailleIlot * 0.95f, tailleIlot * 0.7f), "", texture);
                GUI.color = Color.white;

                if (showItem)
                {
                    float widthDisplayText = tailleIlot * 0.8f;
                    float heightDisplayText = tailleIlot * 0.2f;

                    GUI.BeginGroup(new Rect(posX + tailleIlot * 0.07f, posY + tailleIlot * 0.01f, widthDisplayText, heightDisplayText));
                    GUI.Label(new Rect(0, 0, widthDisplayText, heightDisplayText), "", guiFondTexte);
                    GUI.Label(new Rect(0, 0, widthDisplayText, heightDisplayText), "Coming soon", guiPrix);
                    GUI.EndGroup();
                }
            }

            posX += tailleIlot;
            if (posX > largeurGroup * 0.9f)
            {
                posX = 0;
                posY += tailleIlot * 0.75f;
            }

        }

        GUI.EndScrollView();

        GUI.EndGroup();
    }

    void WantToBuyMap(OnlineLevelData _map)
    {
        // The map rides through the popup as its parameter and comes back to
        // WantToBuyMapValidation as object.
        YesNoValidation.ShowPopup("Do you want to buy " + _map.Name + " ? \n\n You will be redirected to the store.", WantToBuyMapValidation, _map);
    }

    void WantToBuyMapValidation(object _map)
    {
        DB_Debug.AddLog("WantToBuyMapValidation");

        // The purchase success or failure handler hides this waiting popup.
        Popup.ShowPopup("Waiting for payment validation...");

        OnlineLevelData map = _map as OnlineLevelData;

        Data.BuyMap(map);
    }

    /// <summary>
    /// Takes an object parameter it ignores, the same shape as the popup callbacks in this file.
    /// </summary>
    public void RestoreTransactions(object _param)
    {
        Data.RestoreTransactions();
    }

    void StartMap(string _name)
    {
        Loader.GetInstance().LoadMap(_name);
    }

    void Quit()
    {
        Application.Quit();
    }

    void QuitPopup(object o)
    {
        Quit();
    }

}
