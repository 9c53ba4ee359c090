using UnityEngine;

/// <summary>
/// Marks the walker's sight view: the object under the first-person camera's "Sight" child that
/// NavMeshAgent_Player shows in the tactic view and hides when walking.
/// </summary>
public class Sight : MonoBehaviour {
}
