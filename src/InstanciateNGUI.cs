/*
 * Each release of the Space key adds a DraggableItem prefab under the object named UIGrid and asks
 * its UIGrid to lay out its children again.
 */
using UnityEngine;

public class InstanciateNGUI : MonoBehaviour {

    GameObject UIGrid;

    void Awake()
    {
        UIGrid = GameObject.Find("UIGrid");
    }
    // Update is called once per frame
	void Update () {
	
        if (Input.GetKeyUp(KeyCode.Space))
        {
            NGUITools.AddChild(UIGrid, Resources.Load("Prefabs/NGUI/DraggableItem") as GameObject);
            UIGrid.GetComponent<UIGrid>().repositionNow = true;
        }
    }
}
