/*
 * Base save record for a dropped scene element. The constructor copies the element's pose and
 * label, and Load spawns a plain label element through the tactic player; subclasses such as
 * Bot_Save override Load.
 */
using System;
using UnityEngine;

public class DropElement_Save
{
	public Vector3 position;
	public Quaternion rotation;
	public String label;
	
	public DropElement_Save(){	}
	
	public DropElement_Save(DropElement _dropElement)
	{
		InitDropElement(_dropElement);
	}
	
	protected void InitDropElement(DropElement _dropElement)
	{
		position = _dropElement.transform.position;
		rotation = _dropElement.transform.rotation;
		label = _dropElement.GetLabel();		
	}
	
	public virtual void Load()
	{
		DropElement de = MarchageManager.Instance.GetTacticPlayer().GenerateLabel(position, rotation);
		de.SetLabel(label);
	}
	
	
}
