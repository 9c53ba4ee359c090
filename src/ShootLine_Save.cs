/*
 * Serializable copy of one shoot line's start point, end point and posture, which
 * LineDrawer_Save.Load passes back to AddLine.
 */
using UnityEngine;

[System.Serializable]
public class ShootLine_Save
{
    public Vector3 start;
    public Vector3 end;
    public NavMeshAgent_Player.Posture posture;

    public ShootLine_Save()
    {

    }

    public ShootLine_Save(ShootLine _shootLine)
    {
        start = _shootLine.Start;
        end = _shootLine.End;
        posture = _shootLine.Posture;
    }
}
