/*
 * Draws a two-point line from an offset origin along the origin's forward direction. The line
 * stops at the first collider on the chosen layers within porteeMax, or runs to full range if
 * nothing is hit. Update recomputes both points every frame, but only while activated.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class SightLine : MonoBehaviour {

    public LayerMask layer;
    public Transform origine;
    public Vector3 offset;
    public float porteeMax = 100.0f;
    
    LineRenderer lineRenderer;
    bool activated;

    // Use this for initialization
    void Awake () {
        // Must run before Activate, which enables this cached LineRenderer.
        lineRenderer = transform.GetComponent<LineRenderer>();
        this.Activate();
    }
	
    // Update is called once per frame
    void Update () {
        if(this.activated)
            this.UpdateLineRenderer();
    }
    
    void UpdateLineRenderer(){
        //définition du point de départ
        Vector3 startPoint = origine.position + this.offset;

        //Calcul du point d'arrivé avec le RayCast
        Vector3 direction = origine.forward;
        RaycastHit hit;
        // Full range is the default, e.g. start (0,0,0), forward (0,0,1) and range 100 give
        // (0,0,100).
        Vector3 endPoint = startPoint + direction * this.porteeMax;
        if(Physics.Raycast(startPoint, direction, out hit, this.porteeMax, this.layer)){
            endPoint = hit.point;
        }

        this.lineRenderer.SetPosition(0, startPoint);
        this.lineRenderer.SetPosition(1, endPoint);
    }

    public void Activate(){
        this.activated = true;
        this.lineRenderer.enabled = true;
    }

    public void Deactivate(){
        this.activated = false;
        this.lineRenderer.enabled = false;
    }
}
