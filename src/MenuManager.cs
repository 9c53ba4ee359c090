using UnityEngine;

/// <summary>
/// This Menu Manager is use to manage screen transition 
/// </summary>
public class MenuManager : MonoBehaviour
{
	public static MenuManager Instance;
	private bool showingMenu = false;
	public Menu[] menus;
	private Menu actualMenu;
	private Menu waitingMenu;
	public string mainMenuName;
	private bool focusPopup;

	private SimplePopup simplePopup;
	private ValidationPopup validationPopup;
	private YesNoPopup choicePopup;

	/// <summary>
	/// Inits the popup and the relationship.
	/// </summary>
	private void InitPopup()
	{
		simplePopup = SimplePopup.GetInstance();
		validationPopup = ValidationPopup.GetInstance();
		choicePopup = YesNoPopup.GetInstance();

		simplePopup.PopupShown += SetFocusOnPopup;
		simplePopup.PopupHiden += SetFocusOnMenu;

		validationPopup.PopupShown += SetFocusOnPopup;
		validationPopup.PopupHiden += SetFocusOnMenu;

		choicePopup.PopupShown += SetFocusOnPopup;
		choicePopup.PopupHiden += SetFocusOnMenu;
	}

	/// <summary>
	/// Function use to manage the focus.
	/// </summary>
	private void SetFocusOnPopup()
	{
		focusPopup = true;
	}

	/// <summary>
	/// Function use to manage the focus.
	/// </summary>
	private void SetFocusOnMenu()
	{
		focusPopup = false;
	}


	void Awake()
	{
		Instance = this;
		InitMenus();
	}

	/// <summary>
	/// Init menus inside MenuManager instance.
	/// </summary>
	void InitMenus()
	{
		// Menus are collected at Awake; menus added later are not wired to the transition
		// callbacks.
		menus = GetComponentsInChildren<Menu>();
		for ( int i = 0; i < menus.Length; i++ )
		{
			Menu _menu = menus[i];
			_menu.OnHideAnimationEnded += OnActualMenuIsHidden;
			_menu.OnShowAnimationEnded += OnMenuActive;
		}
	}

	void Start()
	{
		InitPopup();
		// The short delay lets the Menu components run their Start and snap themselves hidden
		// before the main menu is shown.
		Invoke( "ShowMainMenu" , 0.1f );
	}
	/// <summary>
	/// Show the main menu.
	/// </summary>
	public void ShowMainMenu(  )
	{
		ShowMenuAction( mainMenuName );
	}

	/// <summary>
	/// Gets the menu by name on the gameObject. 
	/// </summary>
	/// <returns>
	/// The menu by name.
	/// </returns>
	/// <param name='name'>
	/// Name.
	/// </param>
	public Menu GetMenuByName( string name )
	{
		Menu _menu = null;
		for ( int i = 0; i < menus.Length; i++ )
		{
			if ( menus[i].name == name )
			{
				_menu = menus[i];
				break;
			}
		}
		return _menu;
	}


	/// <summary>
	/// Shows the menu action.
	/// </summary>
	/// <param name='menuName'>
	/// Menu name.
	/// </param>
	public void ShowMenuAction( string menuName )
	{
		Menu _menu = GetMenuByName( menuName );
		if ( _menu != null )
		{
			ShowMenuAction( _menu );
		}
		else
		{
			DB_Debug.AddLog( "Could not find menu!" );
		}
	}

	/// <summary>
	/// Hide the old menu and display a new one.
	/// </summary>
	/// <param name='menu'>
	/// Menu.
	/// </param>
	private void ShowMenuAction( Menu menu )
	{

		// While a transition is running, further requests are dropped rather than queued;
		// OnMenuActive clears the flag.
		if ( showingMenu == false )
		{
			showingMenu = true;
			if ( actualMenu != null )
			{
				// The target is held until the current menu reports its hide animation ended.
				waitingMenu = menu;
				actualMenu.HideMenu();
				
			}
			else
			{
				ShowMenu( menu );
			}
		}
	}

	/// <summary>
	/// Executes when the actual menu is hiden.
	/// </summary>
	void OnActualMenuIsHidden()
	{
		// A Menu that hides itself in InitMenu raises this before any menu is current, so this
		// guard skips it.
		if ( actualMenu != null )
		{
			actualMenu.gameObject.SetActive( false );
			ShowMenu( waitingMenu );
			waitingMenu = null;
		}
	}

	/// <summary>
	/// Shows the menu.
	/// </summary>
	/// <param name='menu'>
	/// Menu.
	/// </param>
	void ShowMenu( Menu menu )
	{
		actualMenu = menu;
		actualMenu.gameObject.SetActive( true );
		menu.ShowMenu();
	}


	/// <summary>
	/// Executes when a menu is display
	/// </summary>
	void OnMenuActive()
	{
		showingMenu = false;
		actualMenu.SendMessage( "WhenMenuShown", SendMessageOptions.DontRequireReceiver );
	}

	/// <summary>
	/// Gets the actual menu.
	/// </summary>
	/// <returns>
	/// The actual menu.
	/// </returns>
	public Menu GetActualMenu()
	{
		return actualMenu;
	}

	/// <summary>
	/// Check if the actual menu is the main menu.
	/// </summary>
	/// <returns>
	/// <c>true</c>, if the actual menu is the main menu, <c>false</c> otherwise.
	/// </returns>
	public bool IsActualMenuTheMainMenu()
	{
		// Throws if called before the first menu has been shown, since actualMenu is still null.
		if ( actualMenu.name == mainMenuName )
			return true;

		return false;
	}

}
