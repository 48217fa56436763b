using UnityEngine;

/// <summary>
/// Passes mouse events from a slot collider to the conveyor's Placeable so clicks on a slot act
/// like clicks on the conveyor.
/// </summary>
public class ConveyorSlotEventForwarder : MonoBehaviour
{

    public Placeable ParentConveyor;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    void OnMouseOver() {

        ParentConveyor.OnMouseOver();
    }

    void OnMouseUpAsButton() {

        ParentConveyor.OnMouseUpAsButton();
    }
}
