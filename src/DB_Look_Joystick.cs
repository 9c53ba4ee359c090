/*
 * Turns finger drags inside a screen zone into a per-frame camera look vector and counts quick
 * successive taps. touchZone is entered as screen fractions and converted to pixels in Start. Each
 * activated frame clears the vector, ignores touches over GUI or outside the zone, and lets a new
 * touch start or extend a tap sequence.
 */
using UnityEngine;


public class DB_Look_Joystick : MonoBehaviour
{
	bool activated;

	public Vector2 mouvementDoigt;
	public Rect touchZone;
	public Vector2 sensibility;

	public int touchCount;
	float tapTimeWindow;
	public float deltaMultiTap = 0.15f;
	
	private int fingerId = -1;
	
	void Start()
	{
		// For example, (0.5, 0, 0.5, 1) on a 1920x1080 screen becomes x 960, width 960, height
		// 1080, which is the right half.
		touchZone = new Rect(Screen.width * touchZone.xMin,Screen.height * touchZone.yMin,Screen.width * touchZone.width,Screen.height * touchZone.height);
		Activate();
	}

	public void Activate(){
		activated = true;
	}


	public void Desactivate(){
		activated = false;
		mouvementDoigt = Vector2.zero;
		touchCount = 0;
	}

	
	void Update()
	{
		if(activated)
		{
			if(tapTimeWindow > 0)
			{
				tapTimeWindow -= Time.deltaTime;
			}

			// Cleared every frame so the vector reads zero without a qualifying touch; when
			// several touches qualify, the last one in the array wins.
			mouvementDoigt = Vector2.zero;
			
			for (int i=0 ; i<Input.touches.Length ; i++ )
			{
				if(!MarchageGUI.Instance.IsThereGUIAtScreenPos(Input.touches[i].position))
				{
					if (Input.touches[i].phase == TouchPhase.Began || Input.touches[i].phase == TouchPhase.Moved)
					{
						if (touchZone.Contains(Input.touches[i].position))
						{	
							float deltaX = 0;
							float deltaY = 0;
							if(Input.touches[i].deltaTime > 0)
							{
								deltaX = Input.touches[i].deltaPosition.x;
								deltaY = Input.touches[i].deltaPosition.y;
							}
							
							//We update the gesture vector
							mouvementDoigt.x = deltaX * sensibility.x;
							mouvementDoigt.y = deltaY * sensibility.y;
							
							//And we lock the finger
							if(Input.touches[i].phase == TouchPhase.Began)
							{
								NewTouch(Input.touches[i]);
							}
						}
					}
				}
			}
		}
	}
	
	public void NewTouch(Touch _touch)
	{
		fingerId = _touch.fingerId;

		// With the 0.15 s window, two Began touches 0.1 s apart give touchCount 2.
		if(tapTimeWindow > 0)
		{
			touchCount ++;
		}
		else
		{
			touchCount = 1;
			tapTimeWindow = deltaMultiTap;
		}
	}

	/// <summary>
	/// True once two or more taps are counted; passing reset clears the count so the same double
	/// tap is not reported twice.
	/// </summary>
	public bool IsDoubleTap(bool reset)
	{
		if(touchCount >= 2)
		{
			if(reset)
			{
				touchCount = 0;
			}

			return true;
		}

		return false;
	}
}
