/*
 * Deactivates its game object on Start because isBound is always true.
 */
using UnityEngine;

public class BindFBEntranceIcon : MonoBehaviour 
{
    void Start()
    {
        bool isBound = true;
        this.gameObject.SetActive(!isBound);
    }
}
