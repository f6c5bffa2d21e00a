/*
 * Logs a debug message every frame while any key or mouse button is held.
 */
using UnityEngine;

public class Main_Menu_Load : MonoBehaviour
{
    void Update()
    {
        if (Input.anyKey)
        {
            Debug.Log("A key or mouse click has been detected");
        }
    }
}
