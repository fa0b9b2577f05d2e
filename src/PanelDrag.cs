using UnityEngine;
using UnityEngine.EventSystems;

public class PanelDrag : MonoBehaviour{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Only logs a message when the collider is clicked.
    /// </summary>
    void OnMouseDown()
    {
        Debug.Log("here");
    }
}
