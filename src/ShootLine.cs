/*
 * Draws one shot line on every client that runs its buffered InitLineRPC. The RPC looks up the
 * material by index through LineDrawer. InitLine then sets the two LineRenderer points and the
 * width, places a posture marker at the start, briefly shows a small sphere there on the owning
 * client, and registers the line with LineDrawer. DestroyShootline removes that registration and
 * destroys the networked object.
 */
using UnityEngine;
using System.Collections;

public class ShootLine : MonoBehaviour 
{
	private NavMeshAgent_Player.Posture posture;
		
	private Vector3 start;
	private Vector3 end;

	private GameObject ShootPosition;
	private LineRenderer lineRenderer;
	private GameObject tempSphere;

	private PhotonView photonView;

	public NavMeshAgent_Player.Posture Posture
	{
		get {return posture;}
	}
	
	public Vector3 Start
	{
		get { return start;}
	}
	public Vector3 End
	{
		get { return end;}
	}

	/// <summary>
	/// Caches the renderer and PhotonView that InitLine uses, so InitLine must not run before
	/// Awake.
	/// </summary>
	void Awake()
	{
		lineRenderer = transform.GetComponent<LineRenderer>();
		lineRenderer.castShadows = false;
		lineRenderer.receiveShadows = false;

		photonView = GetComponent<PhotonView>();
	}

	#region RPC METHODS

	[RPC]
	private void InitLineRPC(object[] _params)
	{
		// Parameter order: start, end, material index, width, then posture sent as an int.
		Material mat = LineDrawer.GetInstance().GetMaterialAt((int)_params[2]);
		InitLine( (Vector3) _params[0],  (Vector3) _params[1], mat, (float)_params[3], (NavMeshAgent_Player.Posture)(int) _params[4]);
	}
	
	#endregion
	
	public void InitLine(Vector3 _start, Vector3 _end, Material _material, float _size, NavMeshAgent_Player.Posture _posture)
	{
		start = _start;
		end = _end;
		
		lineRenderer.material = _material;
		lineRenderer.SetPosition(0, _start);
		lineRenderer.SetPosition(1, _end);
		lineRenderer.SetWidth(_size, _size);
		
		posture = _posture;

		// Only the owning client gets the temporary sphere.
		if(photonView.isMine)
		{
			CreateTempSphere( _start);
		}
		CreatePositionImage(_start, _posture);
		// Relies on LineDrawer.Instance being set; InitLineRPC ensures this by calling GetInstance
		// first.
		LineDrawer.Instance.AddShootLineToList(this);
	}

	private void 
	CreateTempSphere(Vector3 _position)
	{
		tempSphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		tempSphere.transform.position = _position;
		// The sphere is 0.01 units wide, shares the line's material and is destroyed after one
		// second by DestroyElement.
		tempSphere.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		
		tempSphere.renderer.material = lineRenderer.material;
		StartCoroutine(DestroyElement(tempSphere));
	}
	
	private IEnumerator DestroyElement(GameObject _element)
	{
		yield return new WaitForSeconds(1);
		Destroy(_element);
	}

	private void
	CreatePositionImage(Vector3 _position, NavMeshAgent_Player.Posture _posture)
	{
		ShootPosition = Instantiate(
			Resources.Load("LineDrawer/Prefabs/ShootPosition"),
			_position,
			Quaternion.identity
			) as GameObject;
		ShootPosition.transform.Rotate(new Vector3(0, -90, 0));
		// Parenting the marker to the line makes it go away together with the line's GameObject.
		ShootPosition.transform.parent = transform;
		// The marker material is loaded by the posture's enum name from
		// LineDrawer/Materials/Postures.
		ShootPosition.renderer.material = (Material)Resources.Load("LineDrawer/Materials/Postures/" + _posture.ToString(), typeof(Material));
	}

	public void DestroyShootline()
	{
		// Handles a line destroyed before its one-second sphere timer has run.
		if(tempSphere != null)
		{
			Destroy(tempSphere);
		}

		// Unregistering before the network destroy keeps LineDrawer's list free of a destroyed
		// line.
		LineDrawer.Instance.RemoveShootLineFromList(this);
		PhotonNetwork.Destroy(this.gameObject);
	}
}
