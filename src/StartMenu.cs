/*
 * Runs a start menu seen through this object's camera. Each frame it raycasts from the mouse into
 * the "Menu" layer and swaps between the hover and normal cursor textures. On a Fire1 press it
 * raycasts again: the object named StartPSP hides the menu and calls
 * MarchageManager.Instance.ActiveFPSMode, and any other Menu hit opens a web page.
 */
using UnityEngine;

public class StartMenu : MonoBehaviour {
    
    Camera CameraStartMenu;
    bool activated;
    
    public Texture2D visuelNormalCurseur;
    public Vector2 offsetNormalCurseur;
    public Texture2D visuelSurvolCurseur;
    public Vector2 offsetSurvolCurseur;
    public string paramsCurseurNormal = "------- Normal -------";
    public string paramsCurseurSurvol = "------- Survol -------";
    
	void Awake () {
        // Requires a Camera on this GameObject; without one, Update fails on the first raycast.
        CameraStartMenu = transform.camera;
	}
    
    public void ActiveStartMenu()
    {
        this.activated = true;

        this.CameraStartMenu.enabled = true;

        gameObject.SetActive(true);
    }
    
    public void DesactiveStartMenu()
    {
        this.activated = false;

        this.CameraStartMenu.enabled = false;
        
        // An inactive GameObject gets no Update, so cursor swapping and clicks stop until
        // ActiveStartMenu is called from elsewhere.
        gameObject.SetActive(false);
    }
    
	void Update () {
        this.MajVisuelCurseur();
        this.ActionCurseur();
	}

    void MajVisuelCurseur()
    {
        //Permet de savoir si le curseur est sur un objet
        Ray posSurClique = this.CameraStartMenu.ScreenPointToRay(Input.mousePosition);
        // Shifting 1 by the layer index builds a one-bit mask, e.g. layer 8 gives 256.
        int layerMask = 1 << LayerMask.NameToLayer("Menu");
        RaycastHit infosTmpToucher;

        if (Physics.Raycast(posSurClique, out infosTmpToucher, 1000, layerMask))
        {
            this.ShowCursorSelection();
        }
        else
        {
            this.ShowBasicCursor();
        }
    }

    void ActionCurseur()
    {
        //Permet de vérifier si le mouse a été cliqué
        if (Input.GetButtonDown("Fire1"))
        {
            //Permet de savoir si le curseur est sur un objet, puis d'agir
            Ray posSurClique = this.CameraStartMenu.ScreenPointToRay(Input.mousePosition);
            int layerMask = 1 << LayerMask.NameToLayer("Menu");
            RaycastHit infosTmpToucher;

            if (Physics.Raycast(posSurClique, out infosTmpToucher, 1000, layerMask))
            {
                // Matching uses the exact GameObject name, so renaming that object sends its
                // clicks to the web link instead.
                if (infosTmpToucher.transform.name == "StartPSP")
                {
                    // The menu's camera is disabled before the other mode is switched on.
                    this.DesactiveStartMenu();
                    MarchageManager.Instance.ActiveFPSMode();
                }
                else
                {
                    this.LaunchURLXFPaintball();
                }
            }
        }
    }

    void ShowCursorSelection()
    {
        Cursor.SetCursor(this.visuelSurvolCurseur, this.offsetSurvolCurseur, CursorMode.Auto);
    }

    void ShowBasicCursor()
    {
        Cursor.SetCursor(this.visuelNormalCurseur, this.offsetNormalCurseur, CursorMode.Auto);
    }

    void LaunchURLXFPaintball()
    {
        Application.OpenURL("http://itunes.apple.com/app/xfpaintball-hd/id516397900?mt=8&uo=4");
    }
}
