/*
 * Plays a menu's Show and Hide iTween animations and reports, through four delegate callbacks,
 * when a transition starts and ends. Awake collects the tweens on this object and its children and
 * splits them by tweenName. ShowMenu and HideMenu reset two shared counters and play every tween.
 * The ShowAnimation and HideAnimation Started and Ended methods each add one and fire their
 * callback once the count reaches the tween count. InitMenu snaps the Hide tweens instantly so the
 * menu starts hidden, and the object is deactivated when hiding completes.
 */
using UnityEngine;
using System.Linq;

public class Menu : MonoBehaviour
{
	iTweenEvent[] animationsShow = new iTweenEvent[0];
	iTweenEvent[] animationsHide = new iTweenEvent[0];

	public delegate void AnimationCallback();
	public AnimationCallback OnShowAnimationEnded;
	public AnimationCallback OnShowAnimationStarted;
	public AnimationCallback OnHideAnimationEnded;
	public AnimationCallback OnHideAnimationStarted;

	private int animationsStarted = 0;
	private int animationsEnded = 0;

	void Awake()
	{
		var Animations = new System.Collections.Generic.List<iTweenEvent>();
		iTweenEvent[] Childs = GetComponentsInChildren<iTweenEvent>( true );
		iTweenEvent[] MyAnimations = GetComponents<iTweenEvent>();

		Animations.AddRange( Childs );
		// GetComponentsInChildren already holds the object's own tweens: each is listed once.
		Animations.AddRange( MyAnimations.Except( Childs ) );

		// GetComponentsInChildren with true includes this object's own tweens, so an empty result
		// means there are none at all, and both arrays stay empty.
		if ( Childs.Length > 0 )
		{
			animationsShow = Animations.Where( f => f.tweenName == "Show" ).ToArray();
			animationsHide = Animations.Where( f => f.tweenName == "Hide" ).ToArray();
		}
	}

	void Start()
	{
		InitMenu();
	}

	public void InitMenu( )
	{
		if ( animationsHide.Length > 0 )
		{
			for ( int i = 0; i < animationsHide.Length; i++ )
			{
				// -1 marks a key that was absent, so after Play the key is removed instead of
				// restored.
				float time = -1;
				if( animationsHide[i].Values.ContainsKey( "time" ) )
				{
					time =(float)animationsHide[i].Values["time"];
					animationsHide[i].Values["time"] = 0;
				}
				else
				{
					animationsHide[i].Values.Add( "time" , 0 );
				}

				float delay = -1;
				if (animationsHide[i].Values.ContainsKey( "delay" ) )
				{
					delay = (float)animationsHide[i].Values["delay"];
					animationsHide[i].Values["delay"] = 0;
				}
				else
				{
					animationsHide[i].Values.Add( "delay", 0 );
				
				}
				// Playing with time and delay at 0 applies the hidden state at once. The authored
				// values are put back right after.
				animationsHide[i].Play();

				if ( time == -1 )
					animationsHide[i].Values.Remove( "time" );
				else
					animationsHide[i].Values["time"] = time;

				if( delay == -1 )
					animationsHide[i].Values.Remove("delay");
				else 
					animationsHide[i].Values["delay"] = delay;
			}
		}
		else
		{
			// With no Hide tweens, this one call counts 1 against a length of 0, so
			// OnHideAnimationEnded fires and the object is deactivated.
			HideAnimationEnded();
		}
	}

	public void ShowMenu()
	{
		gameObject.SetActive(true);

		// Both counters are reset per transition, so each callback fires once per transition.
		animationsStarted = 0;
		animationsEnded = 0;

		for ( int i = 0; i < animationsShow.Length; i++ )
		{
			iTweenEvent.GetEvent( animationsShow[i].gameObject, "Show" ).Play();
		}

		if ( animationsShow.Length == 0 )
		{
			if ( OnShowAnimationStarted != null )
				OnShowAnimationStarted();

			if ( OnShowAnimationEnded!= null )
				OnShowAnimationEnded();
		}
	}

	public void HideMenu()
	{
		animationsStarted = 0;
		animationsEnded = 0;

		for ( int i = 0; i < animationsHide.Length; i++ )
		{
			iTweenEvent.GetEvent( animationsHide[i].gameObject, "Hide" ).Play();
		}

		if (animationsHide.Length == 0 )
		{
			if ( OnHideAnimationStarted != null )
				OnHideAnimationStarted();

			if ( OnHideAnimationEnded != null )
				OnHideAnimationEnded();

			gameObject.SetActive( false );
		}
	}
	


	

	// ----- SHOW
	void ShowAnimationStarted()
	{
		animationsStarted++;
		if ( animationsStarted >= animationsShow.Length )
			if( OnShowAnimationStarted != null)
				OnShowAnimationStarted();
	}
	void ShowAnimationEnded()
	{
		animationsEnded++;
		// With 3 Show tweens, OnShowAnimationEnded fires on the third report. The first two only
		// raise the count to 1 and 2.
		if ( animationsEnded >= animationsShow.Length )
			if ( OnShowAnimationEnded!= null )
				OnShowAnimationEnded();
	}

	// ----- HIDE
	void HideAnimationStarted()
	{
		animationsStarted++;
		if ( animationsStarted >= animationsHide.Length )
			if ( OnHideAnimationStarted != null )
				OnHideAnimationStarted();
	}
	void HideAnimationEnded()
	{
		animationsEnded++;
		// Deactivation waits for the last Hide tween to report, so the menu stays visible while
		// any tween is still running.
		if ( animationsEnded >= animationsHide.Length )
		{
			if ( OnHideAnimationEnded != null )
				OnHideAnimationEnded();

			gameObject.SetActive( false );
		}
	}

	public iTweenEvent[] GetShowAnimations()
	{
		// Returns the array itself, so a caller that changes an element changes this menu's list.
		return animationsShow;
	}

	public iTweenEvent[] GetHideAnimations()
	{
		return animationsHide;
	}
}
