/*
 * Destroys the GameObject carrying this component two seconds after it starts.
 */
using UnityEngine;

public class Destroy_Me : MonoBehaviour
{

    void Start()
    {
        Destroy(this.gameObject, 2f);
    }

}
