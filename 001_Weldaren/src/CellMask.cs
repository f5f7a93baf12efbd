/*
 * Board cell that adds nothing to CellBase; its lifecycle hooks and Update are empty.
 */
using UnityEngine;

public class CellMask : CellBase
{
    public CellMask()
    {
    }

    public override void Awake()
    {
        base.Awake();
    }

    public override void onIssue()
    {
    }

    public override void onRetrieve()
    {
    }

    public void Update()
    {
    }
}
