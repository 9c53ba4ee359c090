/*
 * Keeps a capped, network-synchronised set of shot lines and picks the material each new line
 * uses. AddLine spawns a ShootLine over Photon and sends it a buffered RPC with the current
 * material index, which then moves on cyclically. Each ShootLine adds and removes itself through
 * AddShootLineToList and RemoveShootLineFromList, so `lines` holds the lines initialised on this
 * client. Once the list grows past maxLineNumber, the oldest line is destroyed.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class LineDrawer : MonoBehaviour 
{
	public int maxLineNumber = 10;
	public float lineSize = 1;

	public List<Material> linesMaterials = new List<Material>();
	public List<ShootLine> lines = new List<ShootLine>();

	public static LineDrawer Instance;
	private int materialIndex = 0;

	/// <summary>
	/// Creates the drawer from the Resources prefab the first time it is needed; Instance is
	/// assigned nowhere else in this class.
	/// </summary>
	public static LineDrawer GetInstance()
	{
		if(Instance == null)
		{
			GameObject go = Instantiate(Resources.Load("LineDrawer/Prefabs/LineDrawer")) as GameObject;
			Instance = go.GetComponent<LineDrawer>();
		}

		return Instance;
	}

	public void AddLine(Vector3 _start, Vector3 _end, NavMeshAgent_Player.Posture _posture)
	{
		ShootLine line = CreateShootLine();
		line.GetComponent<PhotonView>().RPC("InitLineRPC",PhotonTargets.AllBuffered, _start, _end, materialIndex, lineSize, _posture);
		IncrementMaterialIndex();
		
		// Only lines whose InitLine has already run are counted here, and removal takes index 0,
		// the oldest registered line.
		if(lines.Count > maxLineNumber)
		{
			DestroyShootLine(0);
		}
	}
	
	public Material GetMaterialAt(int _index)
	{
		// An index past the end falls back to the first material; with three materials, index 5
		// returns linesMaterials[0].
		if(linesMaterials.Count > _index)
		{
			return linesMaterials[_index];
		}
		else
		{
			return linesMaterials[0];
		}
	}

	public Material GetMaterialFromName(string _name)
	{
		// Returns null when no material has that name.
		return linesMaterials.Where(m => m.name == _name).FirstOrDefault();
	}

	private ShootLine CreateShootLine()
	{
		GameObject go = PhotonNetwork.Instantiate("LineDrawer/Prefabs/ShootLine", Vector3.zero, Quaternion.identity, 0);
		ShootLine line = go.GetComponent<ShootLine>();

		return line;
	}

	private void IncrementMaterialIndex()
	{
		// Cycles through the materials: with three of them the index goes 0, 1, 2, 0.
		materialIndex = materialIndex + 1;
		if(materialIndex >= linesMaterials.Count)
		{
			materialIndex = 0;
		}
	}

	public void AddShootLineToList(ShootLine newLine)
	{
		lines.Add(newLine);
	}

	public void RemoveShootLineFromList(ShootLine _line)
	{
		lines.Remove(_line);
	}

	private void DestroyShootLine(int _index)
	{
		lines[_index].DestroyShootline();
	}

	public void ClearLastLine()
	{
		if(lines.Count > 0)
		{
			DestroyShootLine(lines.Count - 1);
		}
	}

	// Used to delete all lines
	public void ResetAll()
	{
		// i never leaves 0 because the decrement and increment cancel; each DestroyShootLine
		// removes the line at index 0 from `lines`, so the loop ends when the list is empty.
		for (int i = 0; i < lines.Count; i--,i++) 
		{
			DestroyShootLine(i);
		}
		materialIndex = 0;
	}

	public void SetActualMaterialIndex(int _index)
	{
		// Clamps into range: with four materials, 7 becomes 3 and -2 becomes 0.
		if(_index >= linesMaterials.Count)
		{
			_index = linesMaterials.Count - 1;
		}
		else if(_index < 0)
		{
			_index = 0;
		}

		materialIndex = _index;
	}

	public int GetActualMaterialIndex()
	{
		return materialIndex;
	}
}
