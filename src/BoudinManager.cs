using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The field's cover labels (BoudinLabel). Each label registers itself when it wakes and leaves
/// when destroyed, so the list matches what is on the field for every player.
/// </summary>
public class BoudinManager
{
    private List<BoudinLabel> boudinLabels = new List<BoudinLabel>();

    public void BoudinAdded(BoudinLabel _boudin)
    {
        boudinLabels.Add(_boudin);
    }

    public void BoudinDeleted(BoudinLabel _boudin)
    {
        boudinLabels.Remove(_boudin);
    }

    public List<BoudinLabel> GetBoudinLabels()
    {
        return boudinLabels;
    }

    public void ShowLabels()
    {
        for (int i = 0; i < boudinLabels.Count; i++)
        {
            boudinLabels[i].ShowLabel();
        }
    }

    public void HideLabels()
    {
        for (int i = 0; i < boudinLabels.Count; i++)
        {
            boudinLabels[i].HideLabel();
        }
    }

    public BoudinLabel GenererBoudinLabel(Vector3 _position, Quaternion _rotation)
    {
        GameObject go = PhotonNetwork.Instantiate("Prefabs/Marchage/Elements/BoudinLabel", _position, _rotation, 0);
        return go.GetComponent<BoudinLabel>();
    }

    /// <summary>
    /// One empty label on each cover: each topmost object of the Couvert layer, so a cover made of
    /// several parts gets only one.
    /// </summary>
    public void GenererStartBoudinLabels()
    {
        int couvert = LayerMask.NameToLayer("Couvert");

        foreach (Transform t in Object.FindObjectsOfType(typeof(Transform)))
        {
            if (t.gameObject.layer == couvert && (t.parent == null || t.parent.gameObject.layer != couvert))
            {
                GenererBoudinLabel(t.position, t.rotation);
            }
        }
    }

    /// <summary>
    /// Works on a copy: each label leaves the list when it is destroyed.
    /// </summary>
    public void ClearBoudinLabels()
    {
        foreach (BoudinLabel boudin in boudinLabels.ToArray())
        {
            boudin.Delete();
        }
    }
}
