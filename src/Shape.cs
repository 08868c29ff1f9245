/*
 * Declares two enums and a Shape component whose init counts Block components on itself and all
 * descendants into blockCount.
 */
using UnityEngine;

public enum ButtonTypes
{
    NotDefined,
    Previous,
    Next
}

public enum AnimationType
{
    ROTATE,
    UP_DOWN,
    STILL
}

public class Shape : MonoBehaviour
{
    [HideInInspector] public int blockCount;

    public virtual void init()
    {
        this.blockCount = 0;        
        blockCount = transform.GetComponentsInChildren<Block>().Length;
    }

    // Update is called once per frame
    void Update()
    {
       
    }
}
