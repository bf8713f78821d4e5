using UnityEngine;

public partial class GameBillboard : MonoBehaviour
{
    // Distance the sprite is drawn nearer the camera than its parent, set on the prefab.
    public float fDrawOffset;

    void Start()
    {

    }

    void LateUpdate()
    {
        Vector3 uspos = transform.parent.position;
        // Direction is taken from the camera to the parent, not to this object.
        Vector3 directionVector = uspos - Camera.main.transform.position;

        //pos move
        if (fDrawOffset != 0.0f)
        {
            // A nonzero offset pulls the sprite toward the camera along that line.
            uspos -= directionVector.normalized * fDrawOffset;
            transform.position = uspos;
        }
        // Flattening y keeps the sprite upright, turning it only around the vertical axis.
        directionVector.y = 0.0f;

        // Skipped when the camera is straight above or below, where LookRotation has no direction.
        if (directionVector.normalized != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(directionVector.normalized);
        }
    }

    internal void UpdatePos()
    {
        
    }
}
