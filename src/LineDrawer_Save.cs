/*
 * Serializable snapshot of a line drawer's shoot lines: the constructor copies each line into a
 * ShootLine_Save, and Load replays them onto the line drawer instance in stored order.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LineDrawer_Save
{
    public List<ShootLine_Save> shootLines;

    /// <summary>
    /// An empty constructor is needed by XML serializers, which create the object before setting
    /// its fields.
    /// </summary>
    public LineDrawer_Save()
    {

    }

    public LineDrawer_Save(LineDrawer _lineDrawer)
    {
        shootLines = new List<ShootLine_Save>();

        for(int i = 0; i < _lineDrawer.lines.Count; i++)
        {
            shootLines.Add(new ShootLine_Save(_lineDrawer.lines[i]));
        }
    }

    public void Load()
    {
        LineDrawer _lineDrawer = LineDrawer.GetInstance();

        for(int i = 0; i < shootLines.Count; i++)
        {
            ShootLine_Save _shootLineSave = shootLines[i];

            _lineDrawer.AddLine(_shootLineSave.start, _shootLineSave.end, _shootLineSave.posture);
        }
    }
}
