/*
 * Records a BoudinLabel's position, rotation and text; Load recreates the label through the boudin
 * manager at the same pose, then restores the text.
 */
using System;
using UnityEngine;

public class BoudinLabels_Save
{
	public Vector3 position;
	public Quaternion rotation;
	public String label;
	
	public BoudinLabels_Save(){	}
	
	public BoudinLabels_Save(BoudinLabel _boudinLabel)
	{
		InitBoudinLabel(_boudinLabel);
	}
	
	/// <summary>
	/// Protected so that a subclass constructor can fill the same three fields.
	/// </summary>
	protected void InitBoudinLabel(BoudinLabel _boudinLabel)
	{
		position = _boudinLabel.transform.position;
		rotation = _boudinLabel.transform.rotation;
		label = _boudinLabel.GetLabel();		
	}
	
	public virtual void Load()
	{
		BoudinLabel bl = MarchageManager.Instance.GetBoudinManager().GenererBoudinLabel(position, rotation);
		bl.SetLabel(label);
	}
	
}
