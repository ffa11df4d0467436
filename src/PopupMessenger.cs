/*
 * A MonoBehaviour whose Start and Update methods are empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupMessenger : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
